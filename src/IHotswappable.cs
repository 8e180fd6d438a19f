/// <summary>
/// Implemented by hot-swappable types, which receive the old T instance.
/// </summary>
public interface IHotswappable<T>
{
	void Hotswap(T oldT);
}
