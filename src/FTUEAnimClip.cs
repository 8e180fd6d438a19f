/*
 * Turns one FTUE animation clip into an effect on a target object: ActivateClip looks up the
 * target's FTUEAnimation and, by Type, starts a LeanTween move, rotate, scale or butterfly path,
 * calls FTUEAnimation's fade, blink, hide or fill helpers, spawns effect prefabs, or toggles
 * children. Positions come from tile shifts of TILE_SIZE units measured from BOARD_ORIGIN. Several
 * types start nothing here; FTUEHippo's OnClipStarted handles REVEAL, FROG, UNDERWATER and FADE on
 * its own object.
 */
using UnityEngine;

[System.Serializable]
public class FTUEAnimClip 
{
	public const int TILE_SIZE = 70;
	/// <summary>
	/// One tile below and to the left of local zero, so a shift of (0,0) lands at (-70,-70).
	/// </summary>
	public static readonly Vector3 BOARD_ORIGIN = new Vector3(0f - TILE_SIZE, 0f-TILE_SIZE, 0f);

	// mandatory variables
	// shared variables for all ftue animation clip types
	public AnimationType Type;
	// how long you need the animation to be
	public float Duration;

	// variables for move & shift
	public int ShiftX;
	public int ShiftY;
	public AnimationClip Animation; // avatar animation

	// variables for scaling
	public float ScaleX;
	public float ScaleY;

	// rotate variables
	public float RotationDegree;

	// change ease type
	public LeanTweenType TweenType;

	// variables for fade animation
	public float FadeAlpha;
	public float FadeDuration;

	// variables for particle effect
	public GameObject SpawnPrefab;
	public GameObject BreakEffectPrefab;
	public GameObject TrophyLiftEffectPrefab;

	// variables for start animation
	public GameObject StartEffectPrefab;

	// variables for blink effect
	public float BlinkDelay;
	public int BlinkReps = 1;
	public float BlinkDuration;

	// variable for fill animation
	public float FillPercent;

	// variables for butterfly moves
	public float ButterflyAmp = 1.0f;
	public float ButterflyFrequency = 10.0f;

	public FTUEAnimClip()
	{
		// FadeDuration starts at zero, so this constructor always sets it to 0.1; any value
		// assigned afterwards replaces it.
		const float MIN_FADEDURATION = 0.1f;
		if(FadeDuration < MIN_FADEDURATION) FadeDuration = MIN_FADEDURATION;
	}
	
	/// <summary>
	/// Copies the type, timing, shift, rotation, ease, fade and blink settings; scale, fill,
	/// butterfly, animation and prefab fields keep their initializer values, and a null source
	/// leaves every field at its default.
	/// </summary>
	public FTUEAnimClip(FTUEAnimClip copy)
	{
		if(copy != null)
		{
			Type = copy.Type;
			Duration = copy.Duration;
			ShiftX = copy.ShiftX;
			ShiftY = copy.ShiftY;
			RotationDegree = copy.RotationDegree;
			TweenType = copy.TweenType;
			FadeAlpha = copy.FadeAlpha;
			FadeDuration = copy.FadeDuration;
			BlinkDelay = copy.BlinkDelay;
			BlinkDuration = copy.BlinkDuration;
			BlinkReps = copy.BlinkReps;
		}
	}

	/// <summary>
	/// Does nothing when the target has no FTUEAnimation component; only a null target is logged.
	/// </summary>
	public void ActivateClip(GameObject g)
	{
		if(g != null)
		{	
			FTUEAnimation anim = g.GetComponent<FTUEAnimation>();

			if(anim != null)
			{
				if(StartEffectPrefab)
				{
					GameObject startEffect = MonoBehaviour.Instantiate(StartEffectPrefab);
					// The new object has no parent yet, so setting localPosition to the target's
					// world position places it there; SetParent then keeps that world placement.
					startEffect.transform.localPosition = g.transform.position;
					FTUEAnimBoard board = g.transform.GetComponentInParent<FTUEAnimBoard>();
					if(board != null)
					{
						startEffect.transform.SetParent(board.gameObject.transform);
					}
				}

				switch(Type)
				{
					case AnimationType.MOVE:
						// The z of the target is kept because BOARD_ORIGIN has z 0; for example
						// ShiftX 2 and ShiftY 1 give (140,70,z), so the target tweens to (70,0,z).
						Vector3 tile = new Vector3(ShiftX * TILE_SIZE, ShiftY * TILE_SIZE, g.transform.localPosition.z);
						LeanTween.moveLocal(g, BOARD_ORIGIN + tile, Duration).setEase(TweenType);
						break;
					case AnimationType.BUTTERFLY_MOVE:
						Vector3 butterflyTile = new Vector3(ShiftX * TILE_SIZE, ShiftY * TILE_SIZE, g.transform.localPosition.z);
						ButterflyMove(g, g.transform.localPosition, BOARD_ORIGIN + butterflyTile, Duration);
						break;

					case AnimationType.ROTATE:
						LeanTween.rotateAroundLocal(g, new Vector3(0, 0, 1), RotationDegree, Duration).setEase(TweenType);
						break;

					case AnimationType.SCALE:
						LeanTween.scale(g, new Vector3(ScaleX, ScaleY, 1.0f), Duration).setEase(TweenType);
						break;

					case AnimationType.FADE:
						anim.Fade(FadeAlpha, Duration, TweenType);
						break;

					case AnimationType.PARTICLE:
						anim.Fade(0, FadeDuration, TweenType);
						break;

					case AnimationType.BLINK:
						if(BlinkReps != 0)
							anim.BlinkAnimation(Duration / BlinkReps, BlinkReps, BlinkDelay);
						break;

					case AnimationType.SWIRL:
						LeanTween.moveLocal(g, BOARD_ORIGIN + new Vector3(ShiftX * TILE_SIZE, ShiftY * TILE_SIZE, g.transform.localPosition.z), Duration).setEase(TweenType);
						// Spins toward -1080 degrees around z, three full turns, over the same
						// time as the move.
						LeanTween.rotate(g, new Vector3(0f, 0f, -1080f), Duration).setEase(TweenType);
						break;
					
					case AnimationType.IDLE:
					case AnimationType.CELEBRATE:
					case AnimationType.DEFEAT:
					case AnimationType.REVEAL:
					case AnimationType.FROG:
					case AnimationType.UNDERWATER:
					case AnimationType.SLEEP:
					case AnimationType.READY_TO_MOVE:
						break;

					case AnimationType.TROPHY_LIFT:
						// The trophy is searched for under the FTUEAnimation's object; without one
						// the lift is skipped and an error is logged.
						FTUETrophy trophy = anim.gameObject.GetComponentInChildren<FTUETrophy>();
						if(trophy != null)
						{
							TrophyLift(g);
						}
						else
						{
							Log.Error(this,"FTUETrophy not found on "+anim.gameObject);
						}
						break;
					case AnimationType.SPAWN:
						if(SpawnPrefab != null)
						{
							GameObject spawnObj = MonoBehaviour.Instantiate(SpawnPrefab);
							spawnObj.transform.localPosition = g.transform.position;
							spawnObj.transform.SetParent(g.transform);
						}
						break;
					case AnimationType.BREAK:
						SoundManager.PlaySFX( "match_3" );
						// With a break prefab the block is hidden at once behind the effect;
						// without one it fades out over 0.33 seconds instead.
						if(BreakEffectPrefab != null)
						{
							GameObject breakEffect = MonoBehaviour.Instantiate(BreakEffectPrefab);
							breakEffect.transform.localPosition = g.transform.position;
							breakEffect.transform.SetParent(g.transform);
							
							BlockBreakAnimation blockDestroy = breakEffect.GetComponentInChildren<BlockBreakAnimation>();
							if(blockDestroy != null) blockDestroy.StartEffect();

						//Hide the block here...
						anim.Hide();
						}
						else
						{
						anim.Fade(0, 0.33f, LeanTweenType.linear);
						}

						break;
						
					case AnimationType.FILL_AMOUNT:
						anim.FillAmount(FillPercent, Duration, LeanTweenType.linear);
						break;

				case AnimationType.CHILDRENACTIVE:
					// Only direct children are switched on; deeper descendants keep their own
					// active flags.
					foreach( Transform child in g.transform )
						child.gameObject.SetActive(true);
					break;

				case AnimationType.CHILDRENINACTIVE:
					foreach( Transform child in g.transform )
						child.gameObject.SetActive(false);
					break;

					default:
						Log.Error(this, "Unknown animation clip type: " + Type);
						break;
				}
			}
		}
		else
		{
			Log.Error(this, "Null reference passed when activating animation clip");
		}
	}

	private void ButterflyMove(GameObject g, Vector3 startPos, Vector3 endPos, float duration)
	{
		// The tween runs val from 0 to 1 along a straight line from startPos to endPos, and adds a
		// circular wobble and a size pulse that peak halfway; percent is 0.5 at val 0.25 and 1 at
		// val 0.5.
		LeanTween.value(g, 0, 1, duration).setOnUpdate((float val)=>
		{
			// 0 at ends, 1 at center
			float percent = (0.5f - Mathf.Abs(val - 0.5f)) * 2f;

			// set by all the tweening
			Vector3 pos = startPos + (endPos - startPos) * val;
			// With the default ButterflyAmp of 1 the wobble radius reaches 100 units at the
			// midpoint and shrinks to zero at both ends.
			pos.x += (Mathf.Sin(Time.time * ButterflyFrequency) * ButterflyAmp * 100.0f * percent);
			pos.y += (Mathf.Cos(Time.time * ButterflyFrequency) * ButterflyAmp * 100.0f * percent);
			g.transform.localPosition = pos;

			// scaled factor
			float scaleFactor = 1f + (percent * (GameConfig.instance.Board.ButterflyPeakScale - 1f));

			// flapping
			Vector3 currScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			// The x scale alone is multiplied by a factor between 0.2 and 1.2, giving a flapping
			// squash on top of the peak scale.
			currScale.x *= (0.7f + Mathf.Sin(Time.time * GameConfig.instance.Board.ButterflyFlappingFrequency)*0.5f);
			g.transform.localScale = currScale;

		}).setEase(LeanTweenType.easeOutSine);
	}
	
	private void TrophyLift(GameObject g)
	{
		// Lifts the local Y to 3 and grows the object to 1.5 times over half a second.
		LeanTween.moveLocalY(g, 3, 0.5f);
		LeanTween.scale(g, Vector3.one * 1.5f, 0.5f);
		if(TrophyLiftEffectPrefab)
		{
			GameObject trophyEffect = GameObject.Instantiate(TrophyLiftEffectPrefab);
			if(trophyEffect != null)
			{
				trophyEffect.transform.localPosition = g.transform.position;
				trophyEffect.transform.SetParent(g.transform);
				// Reset after parenting so the effect is not shrunk or stretched by the target's
				// own scale.
				trophyEffect.transform.localScale = Vector3.one;
			}
		}
	}
}
