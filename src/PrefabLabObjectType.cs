/// <summary>
/// Prefab object classifications; Root is the default value 0.
/// </summary>
public enum PrefabLabObjectType
{
	Root,
	SkinnedMesh,
	NotSpecified ,
	Old

}
