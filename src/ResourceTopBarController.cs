/*
 * Keeps the leaves and hard-currency labels in step with PlayerState. Start writes both balances
 * at once and subscribes to their change events. Each event then tweens its label from the number
 * shown to the new balance and tells the StatusMenu how long the tween takes. OnDestroy removes
 * the subscriptions and stops any running tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceTopBarController : MonoBehaviour {

	public StatusMenu BarController;
	
	public Text LeavesText;
	public Text HardCurrencyText;
	private const float ANIM_TIME = 1.0f;
	// Use this for initialization
	void Start () 
	{
		UpdateAllText();

		WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, OnHardCurrencyChanged);
		WorldEventManager.RegisterForEvent(WorldEventType.LEAVES_CHANGED, OnLeavesChanged);
	}

	void OnHardCurrencyChanged(object param)
    {
		int newValue = PlayerState.GetHardCurrency();

		if( HardCurrencyText != null )
		{
			// Cancelling first stops an earlier tween that is still writing the label, so the new
			// tween starts from the number on screen now.
			LeanTween.cancel(HardCurrencyText.gameObject);

			// Do a little animation of the counter incrementing
			LeanTween.value( HardCurrencyText.gameObject, int.Parse(HardCurrencyText.text), newValue, ANIM_TIME).setOnUpdate(HardCallback);
		}

		if( BarController != null )
		{
			BarController.HardChanged(ANIM_TIME);
		}
	}
		
	void OnLeavesChanged(object param)
	{
		int newValue = PlayerState.GetLeavesBalance();

		if( LeavesText != null )
		{
			// As with hard currency, a second change during a tween restarts the count from the
			// value shown mid-animation rather than from the old balance.
			LeanTween.cancel(LeavesText.gameObject);
			// Do a little animation of the counter incrementing
			LeanTween.value( LeavesText.gameObject, int.Parse(LeavesText.text), newValue, ANIM_TIME).setOnUpdate(LeavesCallback);
		}

		if( BarController != null )
		{
			BarController.LeavesChanged(ANIM_TIME);
		}
	}

	public void UpdateAllText()
	{
		if (LeavesText != null)
		{
			LeavesText.text = PlayerState.GetLeavesBalance().ToString();
		}

		if( HardCurrencyText != null )
		{
			HardCurrencyText.text = PlayerState.GetHardCurrency().ToString();
		}
	}

	/// <summary>
	/// Tween values are floats, and rounding keeps the label whole. For example, 124.6 on the way
	/// from 100 to 150 shows as 125.
	/// </summary>
	void HardCallback(float value)
	{
		HardCurrencyText.text = Mathf.RoundToInt(value).ToString();
	}

	void LeavesCallback(float value)
	{
		LeavesText.text = Mathf.RoundToInt(value).ToString();
	}

	void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, OnHardCurrencyChanged);
		WorldEventManager.UnRegisterForEvent(WorldEventType.LEAVES_CHANGED, OnLeavesChanged);

		// Cancelling here stops the update callbacks from writing to the labels after this
		// component is destroyed.
		if( HardCurrencyText != null )
		{
			LeanTween.cancel(HardCurrencyText.gameObject);
		}

		if( LeavesText != null )
		{
			LeanTween.cancel( LeavesText.gameObject );
		}
	}
}
