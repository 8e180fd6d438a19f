/// <summary>
/// The break effect of a game piece shown in menus.
/// </summary>
public class BlockBreakEffectController : EffectController
{
}
