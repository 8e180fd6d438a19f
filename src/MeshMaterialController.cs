/*
 * Swaps the materials on every mesh and skinned-mesh renderer under this object for orthographic,
 * dialog or external variants. Awake clones each inspector material once, and the Find helpers
 * match a renderer's current material name against those clones by substring. OnDestroy destroys
 * the clones.
 */
using UnityEngine;

public class MeshMaterialController : MonoBehaviour {

  /// <summary>
  /// Template assets; Awake works on clones so that SetColor calls never change the assets
  /// themselves.
  /// </summary>
  public Material [] OrthographicMaterials;
  private Material[] _orthographicMaterials = null;
  public Material [] DialogSceneMaterials;
  private Material[] _dialogSceneMaterials = null;
  private const string OVERRIDE_MATERIAL_PROPERTY = "_OverrideAmbientColor";

  public void Awake()
  {
    // Empty slots stay null in the copies. Both inspector arrays must be assigned, because their
    // Length is read here.
    _orthographicMaterials = new Material[OrthographicMaterials.Length];
    for(int i = 0; i < OrthographicMaterials.Length; i++)
    {
      if(OrthographicMaterials[i] != null)
      {
        _orthographicMaterials[i] = Instantiate(OrthographicMaterials[i]);
      }
    }
    _dialogSceneMaterials = new Material[DialogSceneMaterials.Length];
    for(int i = 0; i < DialogSceneMaterials.Length; i++)
    {
      if(DialogSceneMaterials[i] != null)
      {
        _dialogSceneMaterials[i] = Instantiate(DialogSceneMaterials[i]);
      }
    }
  
  }
  
  public void AssignOrthographicMaterial()
  {
    // Only sharedMaterial, the first material slot, is replaced; a renderer with no match keeps
    // its current material.
    MeshRenderer[] mRendArr = this.GetComponentsInChildren<MeshRenderer>();
    for(int i = 0; i < mRendArr.Length; i++)
    {
      Material newMat = FindOrthographicMaterial(mRendArr[i].sharedMaterial.name);
      if(newMat != null)
      {
        mRendArr[i].sharedMaterial = newMat;
      }
    }
    SkinnedMeshRenderer[] sRendArr = this.GetComponentsInChildren<SkinnedMeshRenderer>();
    for(int i = 0; i < sRendArr.Length; i++)
    {
      Material newMat = FindOrthographicMaterial(sRendArr[i].sharedMaterial.name);
      if(newMat != null)
      {
        sRendArr[i].sharedMaterial = newMat;
      }
    }
  }

    public void AssignDialogMaterials(Color ambientColor)
    {
      
      MeshRenderer[] mRendArr = this.GetComponentsInChildren<MeshRenderer>();
      for(int i = 0; i < mRendArr.Length; i++)
      {
        // One clone can serve many renderers, so SetColor changes the ambient color for all of
        // them at once.
        Material newMat = FindDialogMaterial(mRendArr[i].sharedMaterial.name);
        if(newMat != null)
        {
          newMat.SetColor(OVERRIDE_MATERIAL_PROPERTY, ambientColor);
          mRendArr[i].sharedMaterial = newMat;
        }
      }
      SkinnedMeshRenderer[] sRendArr = this.GetComponentsInChildren<SkinnedMeshRenderer>();
      for(int i = 0; i < sRendArr.Length; i++)
      {
        Material newMat = FindDialogMaterial(sRendArr[i].sharedMaterial.name);
        if(newMat != null)
        {
          newMat.SetColor(OVERRIDE_MATERIAL_PROPERTY, ambientColor);
          sRendArr[i].sharedMaterial = newMat;
        }
      }
    }

  /**
   * This is used specifically for overriding the item material with an outline or highlighted version.
   * It will keepTexture for the object if the incoming material has no texture applied.
   */
  public void AssignExternalMat(Material mat, bool keepTexture = false)
  {
    // mat is assigned directly without cloning. With keepTexture, each renderer's texture is
    // written into this single material before assignment, so every renderer ends up showing the
    // texture written last.
    MeshRenderer[] mRendArr = this.GetComponentsInChildren<MeshRenderer>();
    for(int i = 0; i < mRendArr.Length; i++)
    {
      if (keepTexture)
      {
        Texture mainTexture = mRendArr[i].sharedMaterial.GetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY);
        if (mainTexture != null)
          mat.SetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY, mainTexture);
      }
      mRendArr[i].sharedMaterial = mat;
    }
    SkinnedMeshRenderer[] sRendArr = this.GetComponentsInChildren<SkinnedMeshRenderer>();
    for(int i = 0; i < sRendArr.Length; i++)
    {
      if (keepTexture)
      {
        Texture mainTexture = sRendArr[i].sharedMaterial.GetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY);
        if (mainTexture != null)
          mat.SetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY, mainTexture);
      }

      sRendArr[i].sharedMaterial = mat;
    }
  }
  
  private Material FindOrthographicMaterial(string materialName)
  {
    Material ret = null;
    
    if(_orthographicMaterials != null)
    {
      for(int i = 0; i < _orthographicMaterials.Length; i++)
      {
        // Instantiate names clones "<name>(Clone)", so a renderer using "Wood" matches
        // "Wood_orth(Clone)" here. After a swap, the renderer's material name is the clone name,
        // so a later search for "Wood_orth(Clone)_orth" or "Wood_orth(Clone)_dialog" finds
        // nothing. The first match in the array wins, so a name like "DarkWood_orth" also matches
        // a search for "Wood".
        if(_orthographicMaterials[i] != null && _orthographicMaterials[i].name.Contains((materialName + "_orth")))
        {
          ret = _orthographicMaterials[i];
          break;
        }
      }
    }
    if(ret == null)
    {
      Log.Debug(this,"Material swapping skipped. Orthographic material not found matching " + materialName);
    }
    return ret;
  }

  private Material FindDialogMaterial(string materialName)
  {
    Material ret = null;
    
    if(_dialogSceneMaterials != null)
    {
      for(int i = 0; i < _dialogSceneMaterials.Length; i++)
      {
        // Uses the same substring rule as FindOrthographicMaterial, with the "_dialog" suffix.
        if(_dialogSceneMaterials[i] != null && _dialogSceneMaterials[i].name.Contains((materialName + "_dialog")))
        {
          ret = _dialogSceneMaterials[i];
          break;
        }
      }
    }
    if(ret == null)
    {
      Log.Debug(this,"Material swapping skipped. Dialog material not found matching " + materialName);
    }
    return ret;
  }

  public void OnDestroy()
  {
    // Destroys only the clones made in Awake; the inspector assets are left untouched.
    if(_orthographicMaterials != null)
    {
      for(int i=0; i < _orthographicMaterials.Length; i++)
      {
        Destroy(_orthographicMaterials[i]);
      }
    }
    if(_dialogSceneMaterials != null)
    {
      for(int i=0; i < _dialogSceneMaterials.Length; i++)
      {
        Destroy(_dialogSceneMaterials[i]);
      }
    }
  }
}
