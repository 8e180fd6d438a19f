/*
 * Switches every child renderer between a normal and a frozen material, making a private copy of
 * each asset on first use and destroying the copies on destroy. The frozen copy's tint is animated
 * with LeanTween by scaling its original _Color, and the last target value is kept for callers.
 */
using UnityEngine;

public class RivalMeshMaterials : MonoBehaviour
{
	public Material HareMaterial;

	/// <summary>
	/// Lazily made copy of HareMaterial, so changes never touch the asset.
	/// </summary>
	private Material _hareMaterial;

	public Material HareFrozenMaterial;

	/// <summary>
	/// Read from the frozen copy's _Color when that copy is first made; until then it stays black.
	/// </summary>
	private Color _frozenTintColor = Color.black;

	private float _currentFrozenTintValue;

	private Material _hareFrozenMaterial;

	private MeshRenderer[] _rivalMeshRenderers;

	private SkinnedMeshRenderer[] _rivalSkinnedMeshRenderers;

	public void Awake()
	{
		// Renderers are gathered once here, so children added later do not get material swaps.
		_rivalMeshRenderers = GetComponentsInChildren<MeshRenderer>();
		_rivalSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
	}

	public float GetCurrentFrozenTintValue()
	{
		return _currentFrozenTintValue;
	}

	public void AssignFrozenMaterial()
	{
		if (_hareFrozenMaterial == null && HareFrozenMaterial != null)
		{
			_hareFrozenMaterial = UnityEngine.Object.Instantiate(HareFrozenMaterial);
			_frozenTintColor = _hareFrozenMaterial.GetColor("_Color");
		}
		if (_hareFrozenMaterial != null)
		{
			AssignMaterial(_hareFrozenMaterial);
		}
	}

	public void AssignDefaultMaterial()
	{
		if (_hareMaterial == null && HareMaterial != null)
		{
			_hareMaterial = UnityEngine.Object.Instantiate(HareMaterial);
		}
		if (_hareMaterial != null)
		{
			AssignMaterial(_hareMaterial);
		}
	}

	private void AssignMaterial(Material material)
	{
		if (material != null)
		{
			if (_rivalMeshRenderers != null && _rivalMeshRenderers.Length > 0)
			{
				for (int i = 0; i < _rivalMeshRenderers.Length; i++)
				{
					// Every renderer shares the one copy, so a single SetColor on it tints all of
					// them together.
					_rivalMeshRenderers[i].sharedMaterial = material;
				}
			}
			if (_rivalSkinnedMeshRenderers != null && _rivalSkinnedMeshRenderers.Length > 0)
			{
				for (int j = 0; j < _rivalSkinnedMeshRenderers.Length; j++)
				{
					_rivalSkinnedMeshRenderers[j].sharedMaterial = material;
				}
			}
		}
	}

	public void BlendFrozenTintColor(float startValue, float endValue, float duration)
	{
		// Records the target value at once, before the tween finishes.
		_currentFrozenTintValue = endValue;
		// The base tint is scaled per channel with alpha kept at 1; e.g. tint (0.5, 0.8, 1) with
		// start 0 and end 1 blends from black to (0.5, 0.8, 1).
		Color startColor = new Color(_frozenTintColor.r * startValue, _frozenTintColor.g * startValue, _frozenTintColor.b * startValue, 1f);
		Color endColor = new Color(_frozenTintColor.r * endValue, _frozenTintColor.g * endValue, _frozenTintColor.b * endValue, 1f);
		// Tweens from 0 to 1 over duration and uses that fraction to lerp between the two colors.
		LeanTween.value(base.gameObject, 0f, 1f, duration).setOnUpdate(delegate(float value)
		{
			Color value2 = Color.Lerp(startColor, endColor, value);
			_hareFrozenMaterial.SetColor("_Color", value2);
		});
	}

	public void OnDestroy()
	{
		// Cancels running tweens first so their callbacks stop writing to the material destroyed
		// below.
		LeanTween.cancel(base.gameObject);
		if (_hareFrozenMaterial != null)
		{
			UnityEngine.Object.Destroy(_hareFrozenMaterial);
			_hareFrozenMaterial = null;
		}
		if (_hareMaterial != null)
		{
			UnityEngine.Object.Destroy(_hareMaterial);
			_hareMaterial = null;
		}
	}
}
