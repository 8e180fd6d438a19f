/*
 * Draws one pie slice with three sprite renderers (base, shading and highlight) and tints the base
 * and shading layers from the board palettes in GameConfig. SetSpriteColors records a color type
 * and applies its two tints through GetTintColors. PlayColorChangeAnimation starts from that
 * recorded color and tweens through a six-color cycle. The two getters read other palettes for the
 * recorded or a given color. Every tween is bound to this game object, so OnDestroy can cancel all
 * of them at once.
 */
using UnityEngine;

public class ColoredPieSliceView : MonoBehaviour
{
    public SpriteRenderer BaseSpriteRenderer;
    public SpriteRenderer ShadingSpriteRenderer;
    public SpriteRenderer HighlightSpriteRenderer;
    /// <summary>
    /// Set only by SetSpriteColors. It is the starting index for PlayColorChangeAnimation and the
    /// lookup key for GetCurrentBlockTintColor, and keeps the enum's zero value until first set.
    /// </summary>
    private BlockColors _currentBlockColor;

    public void SetBaseSprite(Sprite sprite)
    {
        if (BaseSpriteRenderer != null)
        {
            BaseSpriteRenderer.sprite = sprite;
        }
    }

    public void SetShadingSprite(Sprite sprite)
    {
        if (ShadingSpriteRenderer != null)
        {
            ShadingSpriteRenderer.sprite = sprite;
        }
    }

    public void SetHighlightSprite(Sprite sprite)
    {
        if (HighlightSpriteRenderer != null)
        {
            HighlightSpriteRenderer.sprite = sprite;
        }
    }

    public void SetSpriteColors(BlockColors color)
    {
        _currentBlockColor = color;
        // Always two entries, base at 0 and shading at 1; for an out-of-range color both stay
        // default Color values.
        Color[] tintColors = GetTintColors(color);
        Color baseTintColor = tintColors[0];
        Color shadingTintColor = tintColors[1];
        // Both renderers are required: if either is missing, neither is tinted, although the color
        // was already recorded above.
        if (BaseSpriteRenderer != null && ShadingSpriteRenderer != null)
        {
            BaseSpriteRenderer.color = baseTintColor;
            ShadingSpriteRenderer.color = shadingTintColor;
        }
    }

    public void PlayColorChangeAnimation(int colorCycles, float duration)
    {
        int startColorIndex = (int)_currentBlockColor;
        // The tween runs value from 0 to 1 with easeInQuad and splits that range into colorCycles
        // equal segments, each blending one color into the next.
        LeanTween.value(this.gameObject, 0f, 1f, duration).setOnUpdate(delegate (float value)
        {
            // With zero or negative cycles the tween still runs but changes no colors.
            if (colorCycles > 0)
            {
                float segment = 1.0f / colorCycles;
                // Example: colorCycles 3 gives segment 0.333; value 0.5 gives segmentNumber 1 and
                // adjustedValue (0.5 - 0.333) * 3 = 0.5; starting from color 2, colorIndex is 4,
                // so the blend is halfway from color 3 to color 4.
                int segmentNumber = (int)(value / segment);
                float adjustedValue = (value - segmentNumber * segment) * (1.0f / segment);
                int colorIndex = (startColorIndex + segmentNumber + 1);
                // The modulo wraps the index through six enum values: starting at 5 in segment 0
                // gives colorIndex 6, colorA 5 and colorB 0.
                BlockColors colorA = (BlockColors)((colorIndex - 1) % 6);
                BlockColors colorB = (BlockColors)((colorIndex) % 6);

                Color[] tintColorsA = GetTintColors(colorA);
                Color[] tintColorsB = GetTintColors(colorB);
                Color baseTintColorA = tintColorsA[0];
                Color shadingTintColorA = tintColorsA[1];
                Color baseTintColorB = tintColorsB[0];
                Color shadingTintColorB = tintColorsB[1];
                if (BaseSpriteRenderer != null && ShadingSpriteRenderer != null)
                {
                    BaseSpriteRenderer.color = Color.Lerp(baseTintColorA, baseTintColorB, adjustedValue);
                    ShadingSpriteRenderer.color = Color.Lerp(shadingTintColorA, shadingTintColorB, adjustedValue);
                }
            }
        }).setEase(LeanTweenType.easeInQuad);
    }

    /// <summary>
    /// A color is used only if its index is valid in both the base and the shading palettes.
    /// </summary>
    private Color[] GetTintColors(BlockColors color)
    {
        Color[] colors = new Color[2];
        if ((int)color >= 0 && (int)color < GameConfig.instance.Board.ColorPieBaseColors.Length &&
            (int)color < GameConfig.instance.Board.ColorPieShadingColors.Length)
        {
            colors[0] = GameConfig.instance.Board.ColorPieBaseColors[(int)color];
            colors[1] = GameConfig.instance.Board.ColorPieShadingColors[(int)color];
        }
        else
        {
            Log.Warning(this, "Block color type " + color.ToString() + " out of range with GameConfig color pie shading or base colors.");
        }

        return colors;
    }

    /// <summary>
    /// Reads the literal palette for the recorded color and falls back to white when the index is
    /// out of range.
    /// </summary>
    public Color GetCurrentBlockTintColor()
    {
        Color tintColor = Color.white;
        if ((int)_currentBlockColor >= 0 && (int)_currentBlockColor < GameConfig.instance.Board.ColorPieLiteralColors.Length)
        {
            tintColor = GameConfig.instance.Board.ColorPieLiteralColors[(int)_currentBlockColor];
        }

        return tintColor;
    }

    /// <summary>
    /// Reads the additive palette for the given color and falls back to white when out of range.
    /// </summary>
    public Color GetAdditiveTintColor(BlockColors color)
    {
        Color tintColor = Color.white;
        if ((int)color >= 0 && (int)color < GameConfig.instance.Board.ColorPieAdditiveColors.Length)
        {
            tintColor = GameConfig.instance.Board.ColorPieAdditiveColors[(int)color];
        }

        return tintColor;
    }

    public void OnDestroy()
    {
        // Stops any running color-cycle tween, so its update callback cannot touch renderers after
        // destruction.
        LeanTween.cancel(this.gameObject);
    }
}
