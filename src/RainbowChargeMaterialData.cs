/// <summary>
/// Pairs a skinned mesh renderer with its original and instanced materials.
/// </summary>
public struct RainbowChargeMaterialData
{
	public UnityEngine.SkinnedMeshRenderer SkinnedMeshRenderer;
	public UnityEngine.Material OriginalMaterial;
	public UnityEngine.Material InstancedMaterial;
}
