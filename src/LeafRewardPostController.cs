/*
 * Shows a short reward popup on the UI camera in which the player's favorite animal jumps in,
 * idles and jumps out while the leaf counter ticks up by one. Start puts the label one below the
 * current balance, loads the animal asynchronously and schedules UpdateCurrency and then Remove.
 * The spawn callback starts a chain of LeanTween moves and delayed calls on this object. OnDestroy
 * cancels the scheduled calls and tweens so that none of them run after the popup is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeafRewardPostController : MonoBehaviour
{
	public Canvas MainCanvas;
	public Text CurrencyLabel;
	public Image CurrencyIcon;

	public RectTransform AnimalLocator;
	public Transform LeafLocator;

	private AnimalController _animController;
	/// <summary>
	/// The four steps add up to this value: a 1 second jump in, a 0.4 second delay, 1 second idle
	/// and a 0.4 second jump out, so 2.8 seconds. The steps only start once the spawn finishes,
	/// though.
	/// </summary>
	private const float _animLength = 2.8f;
	private const float _animJumpInTime = 1f;
	private const float _animIdleTime = 1f;
	private const float _animJumpOutTime = 0.4f;

	private const string _animDialogWinLeaf_Jump = "DialogPathWinLeaf_Jump";
	private const string _animDialogWinLeaf_Idle = "DialogPathWinLeaf_Idle";

	void Start()
	{
		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}
		LoadAnimal();
		if (CurrencyLabel != null)
		{
			// Shows the balance minus one so that UpdateCurrency can reveal the real value. For
			// example, a balance of 10 shows 9 first and then 10.
			CurrencyLabel.text = (PlayerState.GetLeavesBalance() - 1).ToString();
		}
		Util.Invoke(this, Remove, _animLength);
		// This currency update is scheduled before Remove at 2.8 seconds, so the counter changes
		// while the popup is still visible.
		Util.Invoke(this, UpdateCurrency, 1.8199999f);
	}

	private void Remove()
	{
		MenuManager.PopMenu(gameObject, 0.25f, false);
	}

	private void UpdateCurrency()
	{
		if (CurrencyLabel != null)
		{
			CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
			// Pops the label to 1.2 scale over 0.1 seconds, then eases it back to normal size. The
			// label is checked again because it may be destroyed in between.
			LeanTween.scale(CurrencyLabel.gameObject, Vector3.one * 1.2f, 0.1f).setOnComplete(() =>
			{
				if (CurrencyLabel != null) LeanTween.scale(CurrencyLabel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
			});
		}
	}

	private void LoadAnimal()
	{
		AnimalData favoriteAnim = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());

		if (favoriteAnim != null)
		{
			AssetLoader.Spawn<AssetLoader>(gameObject, favoriteAnim.PrefabName, (GameObject animObj) =>
			{
				// Spawning is asynchronous, so the callback can run after this popup has been
				// destroyed. A destroyed Unity object compares equal to null, so this check stops
				// the callback in that case.
				if (animObj != null && this != null && AnimalLocator != null)
				{
					animObj.transform.SetParent(AnimalLocator);
					Util.SetLayerAll(animObj, LayerMask.NameToLayer("UI"));
					Util.ResetTransformLocal(animObj);
					_animController = animObj.GetComponent<AnimalController>();
					if (_animController != null)
					{
						StartAnimalAnimation();
						_animController.SetOrthographicMaterials();
					}
				}
			});
		}
	}

	private void StartAnimalAnimation()
	{
		if (_animController != null && AnimalLocator != null)
		{
			_animController.PlayAnim("LevelUp_End");

			// The animal starts left of center and lands at center-low. It later leaves toward the
			// right, to (350, -80, -200).
			AnimalLocator.transform.localPosition = new Vector3(-350, -90, 150);
			LeanTween.moveLocal(AnimalLocator.gameObject, new Vector3(0, -150, -150), _animJumpInTime).setOnComplete(() =>
			{
				if (this != null)
				{
					// Each delayed call is tied to this gameObject, so LeanTween.cancel in
					// OnDestroy also stops the calls that have not run yet.
					LeanTween.delayedCall(gameObject, _animJumpOutTime, () =>
					{
						if (this != null && _animController != null)
						{
							_animController.PlayAnim(_animDialogWinLeaf_Idle);
							LeanTween.delayedCall(gameObject, _animIdleTime, () =>
							{
								if (AnimalLocator != null && _animController != null)
								{
									_animController.PlayAnim(_animDialogWinLeaf_Jump);
									LeanTween.moveLocal(AnimalLocator.gameObject, new Vector3(350, -80, -200), _animJumpOutTime);
								}
							});
						}
					});
				}
			});
		}
	}

	void OnDestroy()
	{
		Util.CancelInvoke(this, Remove);
		Util.CancelInvoke(this, UpdateCurrency);

		LeanTween.cancel(gameObject);

		if (CurrencyLabel != null)
		{
			LeanTween.cancel(CurrencyLabel.gameObject);
		}
	}
}
