/*
 * Switches a scenery object between its original, possibly animated child meshes and a static copy
 * merged into one mesh per material. Awake picks the first child whose name lacks _Effects as the
 * source root, caches that root's active MeshFilters, and shows the originals.
 * ShowAnimatedMesh(false) builds the merged copy under a new child whose name ends in _rtcmb
 * unless one is already active, then toggles which of the two roots is active. Clean destroys the
 * merged meshes and their root, both before each rebuild and when the component is destroyed.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class SceneryMeshCombiner : MonoBehaviour 
{
	private bool hasWarned;
	private MeshFilter[] meshFilters;
	private GameObject combineRoot;
	private GameObject animRoot;
	private List<MeshFilter> combineMeshes = new List<MeshFilter>();

	void Awake()
	{
		Transform importedMeshRoot = null;
		for(int childIndex = 0; childIndex < transform.childCount; ++childIndex)
		{
			Transform child = transform.GetChild(childIndex);
			if(!child.name.Contains("_Effects"))
			{
				importedMeshRoot = child;
				animRoot = importedMeshRoot.gameObject;
				break;
			}
		}

		// Filters are cached only once, here, and every later Combine reuses them. Inactive
		// children at this point are excluded.
		meshFilters = importedMeshRoot.GetComponentsInChildren<MeshFilter>(false);

		if(meshFilters != null)
		{
			for(int i = 0; i < meshFilters.Length; i++)
			{
				// Runtime mesh combining reads vertex data, so the mesh must be readable. This
				// check logs only the first unreadable mesh and does not stop later combining.
				if(meshFilters[i].sharedMesh != null && meshFilters[i].sharedMesh.isReadable == false)
				{
					Log.Error(this, string.Format("Error: ({0}) Scenery meshes must be readable. Enable read/write in the .ma model settings.", gameObject.name));
					break;
				}
			}
		}

		ShowAnimatedMesh(true);
	}

	public void ShowAnimatedMesh(bool showAnim)
	{
		if(!showAnim)
		{
			// The merged root is inactive whenever the animated meshes are shown, so each switch
			// back to static rebuilds from the current poses.
			if(combineRoot == null || !combineRoot.activeSelf)
			{
				Combine();
			}
		}

		if(combineRoot != null)
		{
			combineRoot.SetActive(!showAnim);
		}

		if(animRoot != null)
		{
			animRoot.SetActive(showAnim);
		}
	}

	void Combine()
	{
		Clean();

		combineRoot = new GameObject();
		combineRoot.name = gameObject.name + "_rtcmb";
		combineRoot.transform.parent = transform;
		combineRoot.layer = LayerMask.NameToLayer("World");

		if (meshFilters.Length > 0)
		{	
			Dictionary<Material, List<CombineInstance>> combineLookup = new Dictionary<Material, List<CombineInstance>>();
			
			for(int i = 0; i < meshFilters.Length; ++i)
			{
				MeshRenderer renderer = meshFilters[i].GetComponent<MeshRenderer>();
				if(renderer != null && meshFilters[i].sharedMesh != null)
				{
					// When the submesh count and material count differ, every submesh uses the
					// first material. The warning is logged at most once per component.
					bool didFind = (meshFilters[i].sharedMesh.subMeshCount == renderer.sharedMaterials.Length);
					if( !didFind && !hasWarned )
					{
						hasWarned = true;
						Log.Warning(typeof(SceneryMeshCombiner), string.Format("{0} has unpaired sub materials in mesh filter {1}", name, meshFilters[i].name));
					}

					for(int y = 0; y < meshFilters[i].sharedMesh.subMeshCount; ++y)
					{
						Material material = null;
						if( didFind )
						{
							material = renderer.sharedMaterials[y];
						}
						else
						{
							material = renderer.sharedMaterials[0];
						}
						
						if (material != null) 
						{
							if(!combineLookup.ContainsKey(material))
							{
								combineLookup.Add(material, new List<CombineInstance>());
							}
	
							CombineInstance ci = new CombineInstance();
							// Each part's world matrix is baked into the merged vertices.
							ci.transform = renderer.transform.localToWorldMatrix;
							ci.subMeshIndex = y;
							ci.mesh = meshFilters[i].sharedMesh;
							combineLookup[material].Add(ci);
						}
					}
				}
			}
			
			// Creates one GameObject and one mesh per distinct material, each merged from every
			// submesh drawn with that material.
			foreach(KeyValuePair<Material, List<CombineInstance>> item in combineLookup)
			{
				Mesh combineMesh = new Mesh();
				combineMesh.CombineMeshes(item.Value.ToArray());
				combineMesh.name = item.Key.name;

				GameObject combineSubObject = new GameObject();
				combineSubObject.transform.SetParent(combineRoot.transform);
				combineSubObject.layer = combineRoot.layer;

				MeshRenderer renderer = combineSubObject.AddComponent<MeshRenderer>();
				renderer.material = item.Key;
				renderer.lightProbeUsage = LightProbeUsage.Off;
				MeshFilter filter = combineSubObject.AddComponent<MeshFilter>();

				combineMeshes.Add(filter);

				filter.sharedMesh = combineMesh;
				combineSubObject.name = item.Key.name;
				combineMesh.name = combineSubObject.name + "_mesh";
			}
		}
	}

	void Clean()
	{
		// Meshes created with new Mesh are not freed when their GameObject is destroyed, so they
		// are cleared and destroyed explicitly first.
		for (int i = 0; i < combineMeshes.Count; i++)
		{
			if (combineMeshes[i].sharedMesh != null)
			{
				combineMeshes[i].sharedMesh.Clear();
				GameObject.Destroy(combineMeshes[i].sharedMesh);
				combineMeshes[i].sharedMesh = null;
			}
		}

		combineMeshes.Clear();

		if (combineRoot != null)
		{
			GameObject.Destroy(combineRoot);
			combineRoot = null;
		}
	}

	void OnDestroy()
	{
		Clean();
	}
}
