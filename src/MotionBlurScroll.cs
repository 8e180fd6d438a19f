/*
 * Fades a sprite overlay in and out to match how fast this object moves, and sets a scroll speed
 * on that sprite's material. Awake hides the sprite and makes it fully transparent.
 * StartMotionBlur records the current position, shows the sprite and sets the scroll sign. While
 * it is running, LateUpdate turns the distance moved since the last recorded position into an
 * alpha between MinSpeed and MaxSpeed. StopMotionBlur hides the sprite and ends that per-frame
 * work.
 */
using UnityEngine;

public class MotionBlurScroll : MonoBehaviour
{
	#region Inspector Variables
	public float ScrollSpeed = 100.0f;
	public float MinSpeed = 0.0f;
	public float MaxSpeed;
	public SpriteRenderer spriteRenderer;
	#endregion

	#region Private Variables
	private Vector3 _lastPosition;
	private const string GRADIENT_TEX_MATERIAL_PROPERTY = "_GradientTex";
	private const string SCROLL_SPEED_MATERIAL_PROPERTY = "_Speed";
	private bool _isUpdating = false;
	#endregion

	void Awake()
	{
		if (spriteRenderer != null)
		{
			Color c = spriteRenderer.color;
			c.a = 0.0f;
			spriteRenderer.color = c;
			spriteRenderer.gameObject.SetActive(false);
		}
	}

	public void StartMotionBlur(bool up)
	{
		_lastPosition = transform.position;

		if (spriteRenderer != null)
		{
			spriteRenderer.gameObject.SetActive(true);
		}

		SetScrollDirection(up);

		_isUpdating = true;
	}

	public void StopMotionBlur()
	{
		if (spriteRenderer != null)
		{
			spriteRenderer.gameObject.SetActive(false);
		}

		_isUpdating = false;
	}

	public void SetScrollDirection(bool up)
	{
		if (up)
		{
			// Moving up sends a negative speed to the material, so the texture scrolls the
			// opposite way from moving down.
			SetScrollSpeed(-ScrollSpeed);
		}
		else
		{
			SetScrollSpeed(ScrollSpeed);
		}
	}

	public void SetMotionBlurGradient(Texture2D texture)
	{
		if (spriteRenderer != null)
		{
			Material mat = spriteRenderer.material;
			if (mat != null)
			{
				mat.SetTexture(GRADIENT_TEX_MATERIAL_PROPERTY, texture);
			}
		}
	}

	private void SetScrollSpeed(float speed)
	{
		if (spriteRenderer != null)
		{
			Material mat = spriteRenderer.material;
			if (mat != null && mat.HasProperty(SCROLL_SPEED_MATERIAL_PROPERTY))
			{
				mat.SetFloat(SCROLL_SPEED_MATERIAL_PROPERTY, speed);
			}
		}
	}

	void LateUpdate()
	{
		if (_isUpdating)
		{
			Vector3 currentPosition = transform.position;

			// Moves of 0.01 units or less leave _lastPosition unchanged, so slow motion adds up
			// over frames until it passes this threshold.
			if ((currentPosition - _lastPosition).magnitude > 0.01)
			{
				// Speed is the distance moved since the last recorded position, not units per
				// second.
				float currentSpeed = Vector3.Distance(_lastPosition, currentPosition);

				float range = MaxSpeed - MinSpeed;
				if (range != 0.0f)
				{
					// Example: with MinSpeed 0 and MaxSpeed 2, a move of 0.5 gives alpha 0.25, and
					// anything above 2 clamps to 1. A zero range is skipped to avoid dividing by
					// zero.
					float percentOfMaxSpeed = Mathf.Clamp01((currentSpeed - MinSpeed) / range);

					if (spriteRenderer != null)
					{
						Color c = new Color(1.0f, 1.0f, 1.0f, percentOfMaxSpeed);
						spriteRenderer.color = c;
					}
				}

				_lastPosition = currentPosition;
			}
		}
	}
}
