/// <summary>
/// Common safari effect kinds: dust, leaves, flash, bursts, splashes, mist, fire, swirls in both
/// directions, snow, pine needles and glow. Values follow declaration order.
/// </summary>
public enum SafariCommonEffectType
{
	CommonDust3Dlite,
	CommonDust3D,
	CommonDust2D,
	CommonLeafBurst,
	CommonLeafFall,
	CommonFlash,
	CommonRockBurst,
	CommonHayBits,
	CommonSplash,
    CommonMist,
    CommonRipple,
    CommonGroundRumble,
    CommonFire,
    CommonStarBurst,
    CommonSandBurst,
    CommonReflection,
    CommonSwirlCW,
    CommonSwirlCCW,
    CommonLargeSplash,
    CommonSnowBits,
    CommonSnowBitsLite,
    CommonPineNeedle,
    CommonGlow
}
