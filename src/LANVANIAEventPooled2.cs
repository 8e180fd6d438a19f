/// <summary>
/// Event with two arguments for objects that are pooled and reused. Unlike the other arities it
/// has no Dispose, as no pooled object disposes one.
/// </summary>
public class LANVANIAEventPooled<T1, T2> : LANVANIAEvent<T1, T2>
{
}
