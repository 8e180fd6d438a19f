/// <summary>
/// Three route modes numbered 0 to 2; Random is the default value.
/// </summary>
public enum CreatureRouteConfig
{
	Random,
	AllSame,
	Even
}
