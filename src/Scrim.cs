/*
 * Dims the screen with a shader-driven overlay on Image, leaving up to two rectangles uncovered.
 * ShowMask turns pixel rectangles into 0-1 screen fractions, writes them to _Rect1 and _Rect2, and
 * fades the material alpha from 0 up to ScrimColor.a. HideMask fades it back to 0.
 * ShowMaskFromTileMask first converts board tile bounds into pixel bounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scrim : MonoBehaviour
{
	/// <summary>
	/// Units depend on the caller: ShowMask expects screen pixels, ShowMaskFromTileMask expects
	/// tile coordinates.
	/// </summary>
	public struct ScrimMask
	{
		public float Top1;
		public float Left1;
		public float Bottom1;
		public float Right1;

		public bool HasSecondRect;

		public float Top2;
		public float Left2;
		public float Bottom2;
		public float Right2;
	}

	/// <summary>
	/// Reads and writes the material's _Color; writes use ScrimColor's RGB, so a color change shows
	/// on the next fade step.
	/// </summary>
	private float Alpha
	{
		get
		{
			float alpha = 0;
			if (Image.material != null)
			{
				alpha = Image.material.GetColor("_Color").a;
			}
			return alpha;
		}
		set
		{
			if (Image.material != null)
			{
				Image.material.SetColor("_Color", new Color(ScrimColor.r, ScrimColor.g, ScrimColor.b, value));
			}
		}
	}

	public Image Image;

	void Awake()
	{
		if (Image != null && Image.material != null)
		{
			// Replaces the material with a new one built from the named shader, so property
			// changes affect only this scrim.
			Image.material = new Material(Shader.Find(SHADER_NAME));
		}
	}

	public void ShowMask(ScrimMask maskShape, float fadeSeconds)
	{
		if (Image != null)
		{
			Material sharedMaterial = Image.material;
			if (sharedMaterial != null)
			{
				// Packs left, bottom, right and top as fractions of the screen. Example: on
				// 1920x1080, left 480, right 1440, bottom 270 and top 810 give (0.25, 0.25, 0.75,
				// 0.75).
				Vector4 rect1 = new Vector4(maskShape.Left1 / Screen.width, maskShape.Bottom1 / Screen.height, maskShape.Right1 / Screen.width, maskShape.Top1 / Screen.height);
				sharedMaterial.SetVector("_Rect1", rect1);

				if (maskShape.HasSecondRect)
				{
					// Rect 2 is a UV rect of the screen.
					Vector4 rect2 = new Vector4(maskShape.Left2 / Screen.width, maskShape.Bottom2 / Screen.height, maskShape.Right2 / Screen.width, maskShape.Top2 / Screen.height);
					sharedMaterial.SetVector("_Rect2", rect2);
				}
				else
				{
					// An all-zero rectangle is written when there is no second rectangle.
					sharedMaterial.SetVector("_Rect2", new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
				}

				// The fade always starts from 0, even if the scrim is already visible; the
				// attenuation factor is set at once.
				LeanTween.value(gameObject, a => Alpha = a, 0.0f, ScrimColor.a, fadeSeconds).setEase(LeanTweenType.linear);
				sharedMaterial.SetFloat("_AttenuationFactor", AttenuationFactor);
			}
		}
	}

	public void ShowMaskFromTileMask(ScrimMask tileMask, float fadeSeconds)
	{
		ScrimMask screenMask = new ScrimMask();

		screenMask.HasSecondRect = tileMask.HasSecondRect;

		// Widens by half a tile on each side so the rectangle covers whole tiles. Example: Left1 =
		// Right1 = 3 spans 2.5 to 3.5, one tile column.
		Vector3 screenMaskOne1 = BoardUtil.TileCoordToScreenCoord(tileMask.Left1 - 0.5f, tileMask.Bottom1 - 0.5f);
		Vector3 screenMaskOne2 = BoardUtil.TileCoordToScreenCoord(tileMask.Right1 + 0.5f, tileMask.Top1 + 0.5f);

		screenMask.Left1 = screenMaskOne1.x;
		screenMask.Bottom1 = screenMaskOne1.y;
		screenMask.Right1 = screenMaskOne2.x;
		screenMask.Top1 = screenMaskOne2.y;

		if (tileMask.HasSecondRect)
		{
			Vector3 screenMaskTwo1 = BoardUtil.TileCoordToScreenCoord(tileMask.Left2 - 0.5f, tileMask.Bottom2 - 0.5f);
			Vector3 screenMaskTwo2 = BoardUtil.TileCoordToScreenCoord(tileMask.Right2 + 0.5f, tileMask.Top2 + 0.5f);

			screenMask.Left2 = screenMaskTwo1.x;
			screenMask.Bottom2 = screenMaskTwo1.y;
			screenMask.Right2 = screenMaskTwo2.x;
			screenMask.Top2 = screenMaskTwo2.y;
		}

		ShowMask(screenMask, fadeSeconds);
	}

	public void HideMask(float fadeSeconds)
	{
		// Fades from ScrimColor.a down to 0, whatever the current alpha is.
		LeanTween.value(gameObject, a => Alpha = a, ScrimColor.a, 0.0f, fadeSeconds).setEase(LeanTweenType.linear);
	}

	/// <summary>
	/// Cancels the fades on this object, so no tween writes to the material after destruction.
	/// </summary>
	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}

	private const string SHADER_NAME = "LANVANIA/LANVANIA Scrim";

	public Color ScrimColor = new Color(0.0f, 0.0f, 0.0f, 0.7f);

	/// <summary>
	/// The Range attribute limits the inspector slider to values from 1 to 256.
	/// </summary>
	[Range(1f, 256f)]
	public float AttenuationFactor = 16f;
}
