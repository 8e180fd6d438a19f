/*
 * Picks one sprite at random for the renderer on Awake.
 */
using UnityEngine;

/// <summary>
/// Randomly sets the sprite from an array at start.
/// </summary>
public class SpriteRandomizer : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer _renderer;
	[SerializeField]
	private Sprite[] _sprites;

	private void Awake()
	{
		if (_renderer != null && _sprites != null && _sprites.Length > 0)
		{
			// Random.value can be exactly 1, giving Length; the modulo wraps it to 0. With 3
			// sprites, 0.5 picks 1.
			int rand = ((int) (UnityEngine.Random.value * _sprites.Length)) % _sprites.Length;
			_renderer.sprite = _sprites[rand];
		}
		else
		{
			Log.Error(this, "Sprite randomizer was set up wrong in the editor, it needs a renderer and 1 or more textures to choose from.");
		}
	}
}
