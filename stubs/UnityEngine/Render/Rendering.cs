// Stand-in for the Unity engine (UnityEngine.Rendering: ShadowCastingMode, LightProbeUsage): the values a renderer holds.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
}
