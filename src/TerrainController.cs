using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints a park's ground: each scenery's TerrainPointController is passed to the terrain materials
/// as a point and radius (_TerrainPoint0.._TerrainPoint7), and _ParkComplete goes to 1 once the
/// park is finished. Added to the park by SafariManager.
/// </summary>
public class TerrainController : MonoBehaviour
{
    const int MAX_POINTS = 8;
    const float ENDING_TIME = 3f;

    private TerrainPointController[] _points = new TerrainPointController[MAX_POINTS];
    private List<Material> _materials = new List<Material>();
    private float _complete;
    private int _updaters;

    /// <summary>
    /// Collects the terrain materials and applies the points; a park without a "Terrain" object
    /// paints nothing.
    /// </summary>
    public void InitializeTerrainMaterials()
    {
        _materials.Clear();
        GameObject terrain = Util.FindChildRecursive(gameObject, "Terrain");
        if (terrain != null)
        {
            foreach (Renderer r in terrain.GetComponentsInChildren<Renderer>())
            {
                _materials.Add(r.material);
            }
        }
        applyMaterials();
    }

    public void AssignPoint(TerrainPointController point, int sceneryIndex)
    {
        if (sceneryIndex >= 0 && sceneryIndex < MAX_POINTS)
        {
            _points[sceneryIndex] = point;
            applyMaterials();
        }
        else
        {
            Log.Warning(this, "No terrain slot for scenery " + sceneryIndex);
        }
    }

    public void SetToParkComplete()
    {
        _complete = 1f;
        applyMaterials();
    }

    public void PlayEndingAnimation()
    {
        LeanTween.value(gameObject, (float v) =>
        {
            _complete = v;
            applyMaterials();
        }, 0f, 1f, ENDING_TIME);
    }

    /// <summary>
    /// While a scenery animates its growth the materials follow it every frame; the calls nest.
    /// </summary>
    public void StartUpdatingMaterials()
    {
        _updaters++;
    }

    public void StopUpdatingMaterials()
    {
        _updaters = Mathf.Max(0, _updaters - 1);
        applyMaterials();
    }

    void Update()
    {
        if (_updaters > 0)
        {
            applyMaterials();
        }
    }

    private void applyMaterials()
    {
        foreach (Material material in _materials)
        {
            for (int i = 0; i < MAX_POINTS; i++)
            {
                Vector4 point = Vector4.zero;
                if (_points[i] != null)
                {
                    Vector3 pos = _points[i].transform.position;
                    point = new Vector4(pos.x, pos.y, pos.z, _points[i].Radius * _points[i].Growth);
                }
                material.SetVector("_TerrainPoint" + i, point);
            }
            material.SetFloat("_ParkComplete", _complete);
        }
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
