/// <summary>
/// Four attribution events numbered 0 to 3; Signup is the default value.
/// </summary>
public enum AttributionEventType
{
	Signup,
	Signup_2,
	Social,
	Sale
}
