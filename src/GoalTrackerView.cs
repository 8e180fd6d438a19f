/*
 * Shows one goal's remaining count, image and checkmark, and animates each update.
 * InitFromGoalTracker binds a GoalTrackerModel; outside the out-of-moves popup it subscribes to
 * progress changes, which refresh the text after a delay. It also subscribes to goal collection
 * when the collect animation is enabled in config, flying each collected block from its tile to
 * the goal image. InitTrophyTracker instead listens for the in-game goal-completed event and shows
 * the checkmark once the trophy celebration timings have passed. Start finds the active
 * PandaSceneView so waffles fly to its collect position; OnDestroy unregisters handlers and
 * cancels tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using LevelEditor;
using System;

public class GoalTrackerView : MonoBehaviour
{
    public const float FLOAT_TIME = 1.0f;

	public Image GoalImage;
	public Text GoalText;
	public GameObject GoalCheckmark;

	/// <summary>
	/// When set, the text becomes the localized "items_left" string instead of a bare number.
	/// </summary>
	private bool _outOfMovesPanel;
	private GoalTrackerModel _goalTracker;
    private PandaSceneView _pandaScene = null;
    /// <summary>
    /// Limits the particle burst to one per half second; each progress callback clears this flag
    /// 0.5 seconds later.
    /// </summary>
    private bool _goalTextEffectPlaying = false;

    void Start()
    {
        InGameView boardView = BoardUtil.InGameView;
        if (boardView != null)
        {
            InGameSceneChooser sceneChooser = boardView.SceneChooser;
            if (sceneChooser != null)
            {
                GameObject activeScene = sceneChooser.ActiveScene;
                if (activeScene != null)
                {
                    _pandaScene = activeScene.GetComponent<PandaSceneView>();
                }
            }
        }
    }

	private void onProgressChanged(int oldProgress, int newProgress, float delay)
	{
        // Example: a delay of 0.25 refreshes the text 1.25 seconds after the progress event.
        LeanTween.delayedCall(gameObject, FLOAT_TIME + delay, () =>
        {
            if (!_goalTextEffectPlaying && GoalText != null && GoalText.gameObject.activeInHierarchy)
            {
                ParticleManager.instance.CreateEffect(ParticleManager.instance.GoalActivateEffect, GoalText.gameObject.transform.position, default(Quaternion), -1.0f);
                _goalTextEffectPlaying = true;
            }

            LeanTween.delayedCall(gameObject, 0.5f, () =>
            {
                _goalTextEffectPlaying = false;
            });
            updateGoalText();
        });
	}

	private void updateGoalText()
	{
        int progress = 0;

        if (_goalTracker != null)
        {
            // Remaining count = goal value - progress, e.g. 20 - 17 = 3. With no tracker, or a
            // result of 0 or less, the text is cleared and the checkmark is shown. GoalText must
            // be assigned.
            progress = (_goalTracker.MyGoal.Value - _goalTracker.Progress);
        }

		if(progress > 0)
		{
			if(!_outOfMovesPanel)
			{
				// "N0" formats without decimals and with group separators for the current culture.
				GoalText.text = progress.ToString("N0");
			}
			else
			{
				GoalText.text = Localizer.Key("items_left", new string[]{(_goalTracker.MyGoal.Value - _goalTracker.Progress).ToString()});
			}
			if(GoalCheckmark != null && GoalCheckmark.activeInHierarchy)
			{
				GoalCheckmark.SetActive(false);
			}
		}
		else
		{
			GoalText.text = string.Empty;
			if(GoalCheckmark != null && !GoalCheckmark.activeInHierarchy)
			{
				GoalCheckmark.SetActive(true);
			}
		}

        if (GoalImage != null)
        {
			// Any running squash is cancelled first, so rapid updates restart it: a 0.1 second
			// squash to 1.3 by 0.9, then an elastic return over 1 second.
			LeanTween.cancel(GoalImage.gameObject);
			LeanTween.scale(GoalImage.gameObject, new Vector3(1.3f,0.9f,1.0f), 0.1f).setOnComplete(() => {
				LeanTween.scale(GoalImage.gameObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic);
			});
        }
	}

    public void InitFromGoalTracker(GoalTrackerModel gm, bool outOfMovesPopup = false)
    {
		_goalTracker = gm;
        _outOfMovesPanel = outOfMovesPopup;

        if (!outOfMovesPopup)
        {
			_goalTracker.RegisterForProgressChangedEvent(new GoalTrackerModel.progressChangedEventHandler(onProgressChanged));
			if(GameConfig.instance.COLLECT_ANIMATION)
			{
				_goalTracker.RegisterForGoalCollectedEvent(new GoalTrackerModel.GoalCollectedHandler(onCollectGoal));
			}
		}
			
		updateGoalText();

		// GoalImage must be assigned and _goalTracker set, since GetGoalSprite reads its goal.
		GoalImage.GetComponent<Image>().sprite = GetGoalSprite();
    }

    public void InitTrophyTracker(bool outOfMovesPopup = false)
    {
        if (!outOfMovesPopup)
        {
            if (BoardUtil.BoardModel != null)
            {
                BoardUtil.InGameModel.GoalCompletedEvent.Register(TrophyCollected);
            }
        }
    }

    public void ShowOnlyTrophyOnLose()
    {
        if (GoalText != null)
        {
            GoalText.text = Localizer.Key("lost_almost_trophy");
        }
    }

    private void TrophyCollected()
    {
        if (GoalCheckmark != null && GoalImage != null)
        {
            // The checkmark waits for the summed celebration durations: center move, goal move and
            // idle.
            float delay = GameConfig.instance.Board.TrophyCelbrationCenterMoveDuration +
                            GameConfig.instance.Board.TrophyCelebrationGoalMoveDuration +
                            GameConfig.instance.Board.TrophyCelbrationIdleDuration;

            LeanTween.delayedCall(gameObject, delay, () =>
            {
                GoalCheckmark.SetActive(true);
                Vector3 vec = GoalCheckmark.transform.position;
                // The checkmark is moved 4 units lower in z.
                vec.z -= 4f;
                GoalCheckmark.transform.position = vec;
            });
        }
    }

    public Vector3 GetGoalImagePosition()
    {
        // Returns Vector3.zero when the image has no RectTransform.
        Vector3 position = new Vector3();
        RectTransform rectTransform = GoalImage.gameObject.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            position = rectTransform.position;
        }
        return position;
    }

	private Sprite GetGoalSprite()
	{
		// The sprite is looked up by a type string built from the goal's block type and color.
		return LevelEditorUtil.GetSpriteForBlockType(BlockModel.TypeStrFromTypeColor(_goalTracker.MyGoal.BlockType, _goalTracker.MyGoal.Color));
	}
		
	private void onCollectGoal(TileModel tm, BlockModel block, float delay = 0.0f)
	{
		// Only acts while the goal image component is active.
		if (((UnityEngine.EventSystems.UIBehaviour)GoalImage).IsActive()) {
			LeanTween.delayedCall(gameObject, delay, () =>
			{
				Vector3 goalPosition = Vector3.zero;
				bool shouldFlyBlockToUI = true;
				// Waffles fly to the panda scene's collect point, or to the origin without a
				// scene. Hippos do not fly. Other blocks fly to the goal image, converted from
				// screen to world with z set to 0.
				if (block.Type == BlockTypes.WAFFLE)
                {
                    if(_pandaScene != null)
                    {
					    goalPosition = _pandaScene.WaffleCollectPosition;
                    }
				}
				else if (block.Type == BlockTypes.HIPPO)
				{
					shouldFlyBlockToUI = false;
				}
				else
				{
					goalPosition = BoardUtil.BoardCamera.ScreenToWorldPoint (GoalImage.GetComponent<RectTransform> ().position);
					goalPosition.z = 0;
				}
                if (shouldFlyBlockToUI)
                {
                    Vector3 collectablePosition = BoardView.BoardTransform (new Vector3 (tm.X, tm.Y, 0));
                    if (block.IsLarge)
                    {
                        // Large blocks start half a tile further along x and y from their tile
                        // position.
                        collectablePosition = new Vector3(collectablePosition.x + 0.5f,
                            collectablePosition.y + 0.5f, 0);
                    }
                    if (block.Type == BlockTypes.WAFFLE)
					{
						BoardView.FlyWaffleOnBoard(block.BlockName(), collectablePosition, goalPosition);
					}
					else
					{
                        BoardView.FlyBlockOnBoard(block.BlockName(), collectablePosition, goalPosition, 0.75f, 1.0f, LeanTweenType.easeInBack, null, true);					
					}

				}
			});
		}
	}

	private void OnDestroy()
	{
		if (_goalTracker != null)
		{
			_goalTracker.UnregisterForGoalCollectedEvent(new GoalTrackerModel.GoalCollectedHandler(onCollectGoal));
		}
        if (BoardUtil.InGameModel != null)
        {
            BoardUtil.InGameModel.GoalCompletedEvent.UnRegister(TrophyCollected);
        }
		if (GoalImage != null) {
			LeanTween.cancel(GoalImage.gameObject);
		}
		// Cancels delayed calls still pending on this object, so they do not run after it is
		// destroyed.
		LeanTween.cancel(gameObject);
	}
}
