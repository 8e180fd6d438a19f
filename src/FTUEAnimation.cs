/*
 * Plays a scripted sequence of FTUEAnimClip steps on a UI Image or SpriteRenderer, and offers
 * tween helpers for fading, filling, hiding and blinking it. Start captures the renderer, a
 * private material copy and the initial transform and color. ResetToInitState returns to those
 * values and rewinds the clip index. animateInternal walks AnimCollection clip by clip, notifies
 * child IFTUEAnimListener components, and raises AnimationFinishedEvent at the end. OnDestroy
 * stops coroutines and cancels this object's tweens, so no callback runs against a destroyed
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FTUEAnimation : MonoBehaviour
{
	public bool HideOnStart;
	public FTUEAnimClip[] AnimLoop;
	[SerializeField]
	public List<FTUEAnimClip> AnimCollection;
	/// <summary>
	/// Index of the next clip to play. It survives between Animate calls, so a second call resumes
	/// where the last one stopped. Once every clip has played, a call only raises the finished
	/// event again, until ResetToInitState sets the index back to 0.
	/// </summary>
	private int currentAnim = 0;
	[HideInInspector]
	public float MoveTime = 0;

	public Image MyImage
	{
		get
		{
			return _myImg;
		}
	}

	public SpriteRenderer MySprite
	{
		get
		{
			return _mySprite;
		}
	}

	public BlockColors MyColor
	{
		get
		{
			return _myColor;
		}
	}

	public LANVANIAEvent AnimationFinishedEvent
	{
		get
		{
			return _animationFinishedEvent;
		}
	}

	private LANVANIAEvent _animationFinishedEvent = new LANVANIAEvent();
	private BlockColors _myColor;
	private Vector3 _startPos;
	private Vector3 _startScale;
	private Quaternion _startRot;
	private Image _myImg;
	private SpriteRenderer _mySprite;
	private Material _myMat;
	private Color _startColor;
	private IFTUEAnimListener[] _childListeners;

	private const float MAX_BRIGHTNESS = 2.0f;
	private const float MIN_BRIGHTNESS = 1.0f;
	private const string MAT_FLOAT_STRING = "_Brightness";

	private void Start()
	{
		_myImg = gameObject.GetComponent<Image>();
		if (_myImg == null)
		{
			_mySprite = gameObject.GetComponent<SpriteRenderer>();
			if (_mySprite == null)
			{
				_myColor = BlockColors.NONE;
			}
			else
			{
				_myColor = GetColor(_mySprite.sprite);
				// Instantiate gives this object its own material copy, so the brightness changes
				// made in BlinkOnce do not alter other renderers that share the original.
				_myMat = (Material)Instantiate(_mySprite.material);
				if (_myMat != null)
				{
					_mySprite.material = _myMat;
				}
				_startColor = _mySprite.color;
			}
		}
		else
		{
			if (_myImg.sprite != null)
			{
				_myColor = GetColor(_myImg.sprite);
			}
			_myMat = (Material)Instantiate(_myImg.material);
			if (_myMat != null)
			{
				_myImg.material = _myMat;
			}
			_startColor = _myImg.color;
		}
		_startPos = transform.localPosition;
		_startRot = transform.localRotation;
		_startScale = transform.localScale;
	}

	public void ResetToInitState()
	{
		currentAnim = 0;
		transform.localPosition = _startPos;
		transform.localRotation = _startRot;
		transform.localScale = _startScale;
		if (HideOnStart)
		{
			Hide();
		}
	}

	public void Animate()
	{
		StartCoroutine(animateInternal());
	}

	private IEnumerator animateInternal()
	{
		_childListeners = Util.GetInterfacesInChildren<IFTUEAnimListener>(gameObject);

		if (AnimCollection != null)
		{
			if (AnimCollection.Count == 0)
			{
				Log.Warning(this, "Active piece has no animation clips attached");
			}

			while (currentAnim < AnimCollection.Count)
			{
				FTUEAnimClip next = AnimCollection[currentAnim];
				next.ActivateClip(gameObject);

				if (_childListeners != null)
				{
					foreach (var listener in _childListeners)
					{
						listener.OnClipStarted(next);
					}
				}

				// Each clip holds the coroutine for its Duration before the next one starts, so
				// clips never overlap.
				yield return new WaitForSeconds(next.Duration);
				currentAnim++;
			}

			// Also raised when the collection is empty, right after the warning.
			AnimationFinishedEvent.Invoke();
		}
		else
		{
			Log.Error(this, "Fatal Error: This animation script does not have an Animation Collection!");
		}
	}

	private BlockColors GetColor(Sprite s)
	{
		// The first matching substring wins, in the order blue, red, yellow, green, orange,
		// purple. A sprite named "blue_red" gives BLUE, and a name containing none of them gives
		// NONE.
		BlockColors color = BlockColors.NONE;

		if (s != null && !string.IsNullOrEmpty(s.name))
		{
			if (s.name.Contains("blue"))
			{
				color = BlockColors.BLUE;
			}
			else if (s.name.Contains("red"))
			{
				color = BlockColors.RED;
			}
			else if (s.name.Contains("yellow"))
			{
				color = BlockColors.YELLOW;
			}
			else if (s.name.Contains("green"))
			{
				color = BlockColors.GREEN;
			}
			else if (s.name.Contains("orange"))
			{
				color = BlockColors.ORANGE;
			}
			else if (s.name.Contains("purple"))
			{
				color = BlockColors.PURPLE;
			}
		}

		return color;
	}

	public void Fade(float alpha, float duration, LeanTweenType tweenType)
	{
		if (MyImage != null)
		{
			LeanTween.value(gameObject, MyImage.color.a, alpha, duration).setOnUpdate(
				val => MyImage.color = new Color(MyImage.color.r, MyImage.color.g, MyImage.color.b, val));

		}
		else
		{
			LeanTween.alpha(gameObject, alpha, duration).setEase(tweenType); ;
		}
	}

	public void FillAmount(float fillPercent, float duration, LeanTweenType tweenType)
	{
		if (MyImage != null)
		{
			LeanTween.value(gameObject, 0, fillPercent, duration).setOnUpdate(
				value =>
				{
					MyImage.fillAmount = value;
				}).setEase(tweenType);
		}

	}

	public void Hide()
	{
		// Keeps the start color's RGB and zeroes only alpha, so a later fade back in shows the
		// original tint.
		Color transparent = new Color(_startColor.r, _startColor.g, _startColor.b, 0f);
		if (_myImg != null)
		{
			_myImg.color = transparent;
		}
		if (_mySprite != null)
		{
			_mySprite.color = transparent;
		}
	}

	public void BlinkAnimation(float duration, int blinks, float delay)
	{
		LeanTween.delayedCall(gameObject, delay, () =>
			{
				// Each blink is scheduled at duration × i after the initial delay. With duration
				// 0.5, blinks 3 and delay 1, blinks start at 1.0, 1.5 and 2.0 seconds. Each blink
				// takes the full duration, so they run back to back.
				for (int i = 0; i < blinks; i++)
				{
					LeanTween.delayedCall(gameObject, (duration * i), () =>
						{
							BlinkOnce(duration);
						});
				}
			});
	}

	private void BlinkOnce(float duration)
	{
		if (_myMat != null)
		{
			// The first half of the duration raises _Brightness from its current value to 2.0. The
			// completion callback then lowers it to 1.0 over the other half. HasProperty guards
			// each write for materials that lack the property.
			LeanTween.value(gameObject, _myMat.GetFloat(MAT_FLOAT_STRING), MAX_BRIGHTNESS, duration / 2f).setOnUpdate(
				val =>
				{
					if (_myMat.HasProperty(MAT_FLOAT_STRING))
					{
						_myMat.SetFloat(MAT_FLOAT_STRING, val);
					}
				}).setOnComplete(() =>
					{
						LeanTween.value(gameObject, _myMat.GetFloat(MAT_FLOAT_STRING), MIN_BRIGHTNESS, duration / 2f).setOnUpdate(
							val =>
							{
								if (_myMat.HasProperty(MAT_FLOAT_STRING))
								{
									_myMat.SetFloat(MAT_FLOAT_STRING, val);
								}
							});
					});
		}
		else
		{
			Log.Error(this, "Sprite does not have material attached for blink animation");
		}
	}

	IEnumerator BreakMe(float delay)
	{
		yield return new WaitForSeconds(delay);
		LeanTween.alpha(gameObject, 0, 0.1f);
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
		LeanTween.cancel(gameObject);
	}
}
