/*
 * Places a progression-event chest on a level node, plays its idle animation and a tier-based
 * particle effect, adds a touch collider and attaches a floating timer menu above it.
 * InitProgressionEventChest must run first, since it sets the animator, level and node that the
 * other methods check. A touch opens the chest info dialog only when a nonzero level was set and a
 * progression event is active. When destroyed, the chest shows its node's sprite again.
 */
using UnityEngine;

public class CardChestController : MonoBehaviour
{
	public ChestType ChestType;
	private int _level = 0;
	private GameObject _progressionTimer;
	private Animator _animator;
	private LevelNode _levelNodeObj;

	public void InitProgressionEventChest(int level, LevelNode levelNodeObj)
	{
		_animator = GetComponentInChildren<Animator>();
		_level = level;
		_levelNodeObj = levelNodeObj;
		// Passing false keeps local values rather than the world pose; the position is then zeroed
		// so the chest sits at the node's origin, turned 90 degrees about Y.
		transform.SetParent(_levelNodeObj.transform, false);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		PlayIdleAnim();
		PlayChestIdleEffect();
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.center = new Vector3(0f, 0.5f, 0.2f);
		collider.size = new Vector3(2f, 1.2f, 2f);
		showProgressionTimer();
	}

	public void ShowLevelNodeUI()
	{
		if (_levelNodeObj != null)
		{
			_levelNodeObj.ShowNodeSprite(true);
		}
	}

	private void showProgressionTimer()
	{
		// The timer is pushed as a menu, then parented to the chest and scaled to 0.008 so the UI
		// fits in world space; getTimerOffset sets its height by tier.
		_progressionTimer = MenuManager.PushMenu("ProgressionChestTimer", Vector3.zero, Quaternion.identity, 0.1f, false);
		if (_progressionTimer != null)
		{
			_progressionTimer.transform.SetParent(transform);
			_progressionTimer.transform.SetPositionAndRotation(transform.position + getTimerOffset(), Quaternion.identity);
			_progressionTimer.transform.localScale = Vector3.one * 0.008f;
		}
	}

	public void SetTimerVisible(bool visible)
	{
		if (_progressionTimer != null)
		{
			_progressionTimer.SetActive(visible);
		}
	}

	public void PlayIdleAnim()
	{
		if (_animator != null)
		{
			_animator.Play("Chest_Idle");
		}
	}

	public void PlayOpenAnim()
	{
		if (_animator != null)
		{
			_animator.Play("Chest_Open");
		}
	}

	public void PlayChestIdleEffect()
	{
		// Types other than the six listed log a warning, and CreateEffect still receives a default
		// EffectData.
		EffectData effectToPlay = new EffectData();
		switch(ChestType)
		{
		case ChestType.ChestLowTier:
		case ChestType.ChestAdReward:
		case ChestType.ChestStoryReward:
		case ChestType.ChestFTUE:
			effectToPlay = ParticleManager.instance.CardChestIdleLowEffect;
			break;
		case ChestType.ChestMediumTier:
			effectToPlay = ParticleManager.instance.CardChestIdleMediumffect;
			break;
		case ChestType.ChestHighTier:
			effectToPlay = ParticleManager.instance.CardChestIdleHighEffect;
			break;
		default:
			Log.Warning(this, "Unsupported chest type " + ChestType.ToString());
			break;
		}
		EffectController chestEffect = ParticleManager.instance.CreateEffect(effectToPlay, transform.position);
		if (chestEffect != null)
		{
			// The effect follows the chest, and SetLayerAll gives it the chest's layer.
			chestEffect.transform.SetParent(transform);
			chestEffect.transform.localScale = Vector3.one;
			Util.SetLayerAll(chestEffect.gameObject, gameObject.layer);
		}
	}

	private Vector3 getTimerOffset()
	{
		// Only the three tier types get an offset; for example, a medium chest's timer sits 1.8
		// units above it. Ad, story and FTUE chests log a warning and return zero, so their timer
		// sits at the chest's origin.
		Vector3 offset = Vector3.zero;
		switch (ChestType)
		{
		case ChestType.ChestLowTier:
			offset = new Vector3(0f, 1.5f, 0f);
			break;
		case ChestType.ChestMediumTier:
			offset = new Vector3(0f, 1.8f, 0f);
			break;
		case ChestType.ChestHighTier:
			offset = new Vector3(0f, 2f, 0f);
			break;
		default:
			Log.Warning(this, "Unsupported chest type " + ChestType.ToString());
			break;
		}
		return offset;
	}

	public void OnTouchDown()
	{
		// _level stays 0 until InitProgressionEventChest sets a nonzero level, so touches before
		// that do nothing.
		if (_level != 0)
		{
			ProgressionEvent activeProEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
			if (activeProEvent != null)
			{
				showChestInfo(_level);
			}
		}
	}

	private void showChestInfo(int level)
	{
		// The active event is fetched again, and the button sound plays only when the dialog can
		// be shown.
		ProgressionEvent pEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
		if (pEvent != null)
		{
			SoundManager.PlaySFX("button_press");
			pEvent.ShowChestInfoDialog(_level);
		}
	}

	/// <summary>
	/// When the chest is removed, its node's sprite becomes visible again.
	/// </summary>
	private void OnDestroy()
	{
		ShowLevelNodeUI();
	}
}
