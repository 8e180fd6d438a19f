/// <summary>
/// A board animal's model. Shown in a map scene it swaps to the world material
/// (BoardMeshMaterials.SetMaterialForMapScenes).
/// </summary>
public class BoardAnimal : BoardMeshMaterials
{
}
