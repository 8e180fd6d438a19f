/// <summary>
/// Null test that honours the engine's destroyed-object check.
/// </summary>
public static class iUtil
{
	public static bool IsNotNull(UnityEngine.Object obj)
	{
		return obj != null;
	}
}
