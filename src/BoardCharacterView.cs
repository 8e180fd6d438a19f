/*
 * Drives the companion character's on-board presentation by loading an animal model when spawned
 * and turning game moments into Animator parameters, tweens and sounds. The animal sits under a
 * 'creature' child. Each walk step offsets that child backwards by the step and tweens it back to
 * its rest offset, while mirroring its x scale makes it face its direction of travel or the
 * trophy. An idle timer checked each frame triggers a sleep animation unless a wake-up resets it
 * in time. Init must run before spawning, and most animation calls do nothing until an Animator
 * has been found on the loaded animal.
 */
using UnityEngine;

public class BoardCharacterView : SortedModel
{
    // Constants
    private const string _walkRightParam = "WalkRight";
    /// <summary>
    /// These names must match parameters or states in the loaded animal's Animator controller.
    /// </summary>
    private const string _walkUpParam = "WalkUp";
    private const string _walkDownParam = "WalkDown";
    private const string _celebrateParam = "Celebrate";
    private const string _defeatParam = "Defeat";
    private const string _scaredIdleParam = "ScaredIdle";
    private const string _determinedIdleParam = "DeterminedIdle";
    private const string _stepsLeftParam = "StepsLeft";
    private const string _positiveReactParam = "PositiveReact";
    private const string _negativeReactParam = "NegativeReact";
    private const string _numSwapsUntilRivalMove = "NumSwapsUntilRivalMove";
    private const string _pokeParam = "Poke";
    private const string _introIdleParam = "IntroIdle";
    private const string _tutorialCompleteParam = "TutorialComplete";
    private const string _fallAsleepParam = "FallAsleep";
    private const string _isBreakingParam = "IsBreaking";
    private const string _isFrozenParam = "IsFrozen";
    private const string _freezeParam = "Freeze";
    private const string _unfreezeParam = "Unfreeze";
    /// <summary>
    /// Names a state that PlayMovesPurchased plays directly, not a parameter.
    /// </summary>
    private const string _movesAddedParam = "PlayOnAnim";
    private const string _pitfallIn = "PitfallIn";
    private const string _pitfallOut = "PitfallOut";
    /// <summary>
    /// Child transform that the loaded animal is parented under and that walk tweens move.
    /// </summary>
    private const string COMPANION_OBJECT_NAME = "creature";
    #region Members
    /// <summary>
    /// Found on the loaded animal; null before loading succeeds and again after despawn, which is
    /// why most methods check it.
    /// </summary>
    private Animator _thisAnimator;
    /// <summary>
    /// Makes OnSpawned and OnDespawned each run their setup or teardown once per spawn cycle.
    /// </summary>
    private bool _initialized = false;
    private Transform _creature = null;
    /// <summary>
    /// Raised from the load callback whether or not the animal attached; if no load is started, it
    /// is never raised.
    /// </summary>
    public readonly LANVANIAEvent SpawnedEvent = new LANVANIAEvent();
    public readonly LANVANIAEvent DespawnedEvent = new LANVANIAEvent();
    /// <summary>
    /// Raised when the last step's tween finishes, or after the move duration for a blocked step.
    /// </summary>
    public readonly LANVANIAEvent AnimationCompletedEvent = new LANVANIAEvent();
    /// <summary>
    /// Time.time at which Update makes the character fall asleep.
    /// </summary>
    private float _nextSleepyTime;
    private bool _isSleeping = false;
    /// <summary>
    /// Set by each walk; EndAnim uses it to turn a character that walked vertically back toward the
    /// trophy.
    /// </summary>
    private bool _wasLastWalkVertical;
    private string _prefabName;
    private int _trophyX;
    /// <summary>
    /// Sets the facing after load: mirrored when starting in or to the right of the trophy column.
    /// </summary>
    private bool _isStartingPositionLeftOfTrophy;
    #endregion Members
    #region Unity
    /// <summary>
    /// When the timer expires, the character falls asleep only if it is not already asleep. The
    /// timer is then restarted in either case, so an asleep character is checked again each
    /// interval without retriggering.
    /// </summary>
    private void Update()
    {
        if (_nextSleepyTime < Time.time)
        {
            if (!_isSleeping)
            {
                FallAsleep();
                _isSleeping = true;
            }

            ResetSleepyTimer();
        }
    }

    #endregion Unity
    #region Methods

    #region public
    /// <summary>
    /// Must be called before the object spawns. OnSpawned reads the prefab name to choose the
    /// animal, and the two columns set the initial facing.
    /// </summary>
    public void Init(string prefabName, int characterX, int trophyX)
    {
        _prefabName = prefabName;
        _trophyX = trophyX;
        _isStartingPositionLeftOfTrophy = characterX < trophyX;
    }

    /// <summary>
    /// The pop-out sound is delayed 0.75 s and bound to this object, so the LeanTween.cancel in
    /// OnDespawned drops it.
    /// </summary>
    public void PlayIntro()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.Play(_tutorialCompleteParam);
            LeanTween.delayedCall(gameObject, 0.75f, new System.Action(() => {
                SoundManager.PlaySFX("turtle_pop_out");
            } ));
        }
    }

    public void PlayMovesPurchased()
    {
        if (_thisAnimator != null)
        {
            // Clears the defeat flag first so the character can leave the defeat pose; the extra
            // state plays only if layer 0 of the controller has it.
            _thisAnimator.SetBool(_defeatParam, false);

            if (_thisAnimator.HasState(0, Animator.StringToHash(_movesAddedParam)))
                _thisAnimator.Play(_movesAddedParam);
        }
    }

    /// <summary>
    /// Registers this object's own BlockView as the companion on the given tile and zeroes its
    /// local position; does nothing without a BlockView.
    /// </summary>
    public void PlayFocalShift(Vector2Int companionLocation)
    {
        //Setting Turtle Component to the companion tile
        BlockView bView = this.GetComponent<BlockView>();
        if (bView != null)
        {
            Vector2Int loc = companionLocation;
            BoardUtil.BoardView.GetTile(loc.x, loc.y, false).SetCompanionBlock(bView);
            this.transform.localPosition = new Vector3(0,0,0);
        }
    }

    /// <summary>
    /// For an unblocked step, the creature child is first shifted back by the step delta, so it
    /// still shows at the old spot once its parent sits on the new tile. It then tweens to its rest
    /// offset (0,-0.5,0). Example: a step from x=2 to x=3 gives the child x -1, which tweens to 0.
    /// </summary>
    public void AnimateStep(Vector3 oldPos, Vector3 newPos, int stepsLeftInDirection, float moveSeconds, bool isBlocked, bool isLastAnimation,
        bool isLeftOfTrophy
    )
    {
        if (!isBlocked)
        {
            if (_creature != null)
            {
                LeanTweenType easeType = LeanTweenType.linear;
                _creature.localPosition -= newPos - oldPos;
                Vector3 targetLocalPosition = new Vector3(0f, -0.5f, 0f);

                // Only the last step's tween restores Animator speed to 1, after walking may have
                // raised it to 1.5, and raises the completion event.
                if (isLastAnimation)
                {
                    LeanTween.moveLocal(_creature.gameObject, targetLocalPosition, moveSeconds).setEase(easeType).setOnComplete(new System.Action(() => {
                        if (_thisAnimator != null)
                            _thisAnimator.speed = 1f;

                        AnimationCompletedEvent.Invoke();
                    } ));
                }
                else
                {
                    LeanTween.moveLocal(_creature.gameObject, targetLocalPosition, moveSeconds).setEase(easeType);
                }

                if (_thisAnimator != null)
                {
                    setAnimationsForWalk(oldPos, newPos, stepsLeftInDirection, isBlocked, isLeftOfTrophy);
                    SoundManager.PlaySFX("turtle_footstep");
                }
            }
        }
        else
        {
            // A blocked step moves nothing. It sets the breaking walk with zero steps ahead and
            // raises completion after the move duration, whether or not it is the last step.
            if (_thisAnimator != null)
                setAnimationsForWalk(oldPos, newPos, 0, isBlocked, isLeftOfTrophy);
            LeanTween.delayedCall(gameObject, moveSeconds, new System.Action(() =>
            {
                AnimationCompletedEvent.Invoke();
            } ));
        }
    }

    /// <summary>
    /// Clears walk parameters. After a vertical walk, unless the character stands in the trophy's
    /// column, it is mirrored to face the trophy when it is to the right of it.
    /// </summary>
    public void EndAnim(int characterX)
    {
        bool isHorizontallyAlignedWithTrophy = characterX == _trophyX;
        bool isLeftOfTrophy = characterX < _trophyX;

        if (_thisAnimator != null)
        {
            _thisAnimator.SetInteger(_stepsLeftParam, 0);
            _thisAnimator.SetBool(_walkRightParam, false);
            _thisAnimator.SetBool(_walkUpParam, false);
            _thisAnimator.SetBool(_walkDownParam, false);
            _thisAnimator.SetBool(_isBreakingParam, false);
        }

        if (_wasLastWalkVertical && !isHorizontallyAlignedWithTrophy)
        {
            setMirror(!isLeftOfTrophy);
        }
    }

    public void PlayRivalAdvance(bool isScaredToLose)
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_negativeReactParam);
            _thisAnimator.SetBool(_scaredIdleParam, isScaredToLose);
        }
    }

    public void PlayShoeCollected()
    {
        if (_thisAnimator != null)
        {
            SoundManager.PlaySFX("token_reaches_turtle");
            _thisAnimator.SetTrigger(_positiveReactParam);
        }
    }

    /// <summary>
    /// Waking first restarts the sleep timer; the sound plays even without an Animator.
    /// </summary>
    public void Poke(string soundEffectName)
    {
        WakeUp();

        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_pokeParam);
        }

        SoundManager.PlaySFX(soundEffectName);
    }


    public void FallAsleep()
    {
        _isSleeping = true;

        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_fallAsleepParam);
        }
    }


    /// <summary>
    /// Also marks the character as sleeping, which stops Update from triggering the sleep animation
    /// until WakeUp clears the flag; SetScaredToLose does the same.
    /// </summary>
    public void SetDetermined(bool isDetermined)
    {
        _isSleeping = true;

        if (_thisAnimator != null)
        {
            _thisAnimator.SetBool(_determinedIdleParam, isDetermined);
        }
    }

    public void SetScaredToLose(bool isScaredToLose)
    {
        _isSleeping = true;

        if (_thisAnimator != null)
        {
            _thisAnimator.SetBool(_scaredIdleParam, isScaredToLose);
        }
    }

    public void WakeUp()
    {
        _isSleeping = false;

        ResetSleepyTimer();
    }

    /// <summary>
    /// GameConfig.instance must exist; the next sleep check falls SleepyIdleSeconds from now.
    /// </summary>
    public void ResetSleepyTimer()
    {
        _nextSleepyTime = Time.time + GameConfig.instance.Board.SleepyIdleSeconds;
    }

    public void Celebrate()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_celebrateParam);
        }

        // The trophy sound plays even without an Animator.
        SoundManager.PlaySFX("turtle_reach_trophy");
    }

    public void DeclareDefeat()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetBool(_defeatParam, true);
        }
    }

    public void PositiveReact()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_positiveReactParam);
        }
    }

    public void PitfallIn()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_pitfallIn);
        }
    }

    public void PitfallOut()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetTrigger(_pitfallOut);
        }
    }

    public void Freeze()
    {
        if (_thisAnimator != null)
        {
            // The bool keeps the Animator in the frozen state after the one-shot trigger; Unfreeze
            // clears both.
            _thisAnimator.SetBool(_isFrozenParam, true);
            _thisAnimator.SetTrigger(_freezeParam);
        }
    }

    public void Unfreeze()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetBool(_isFrozenParam, false);
            _thisAnimator.SetTrigger(_unfreezeParam);
        }
    }

    public void SetNumSwapsUntilRivalMove(int numSwapsLeft)
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetInteger(_numSwapsUntilRivalMove, numSwapsLeft);
        }
    }
    /// <summary>
    /// Calls the Animator without a check, so it must only run after the animal has loaded. It sets
    /// a rightward walk with five steps ahead.
    /// </summary>
    public void JumpOffBoard()
    {
        _thisAnimator.SetInteger(_stepsLeftParam, 5);
        _thisAnimator.SetBool(_walkRightParam, true);
        _thisAnimator.SetBool(_walkUpParam, false);
        _thisAnimator.SetBool(_walkDownParam, false);
        _thisAnimator.SetBool(_isBreakingParam, false);
    }

    /// <summary>
    /// Reactivates the whole hierarchy. Outside the level editor, it then clears old animal
    /// references and starts an asynchronous load of the animal mapped from the prefab name, with
    /// onAnimalLoaded finishing the setup.
    /// </summary>
    private void OnSpawned()
    {
        if (!_initialized)
        {
            _initialized = true;
            Util.ForObjectAndChildren(gameObject, (Util.ObjCB)(obj =>
            {
                obj.SetActive(true);
            }));

            if (!LevelEditor.LevelEditorController.Active)
            {
                _creature = null;
                _thisAnimator = null;

                if (!string.IsNullOrEmpty(_prefabName))
                {
                    string animalPrefabName = AnimalConfig.instance.GetAnimalPrefabName(_prefabName);

                    if (animalPrefabName != null)
                    {
                        AssetLoader.Spawn<BoardAnimalLoader>(gameObject, animalPrefabName, new AssetLoader.SpawnCB(onAnimalLoaded));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tweens on the creature and on this object are cancelled before their references are dropped,
    /// then listeners are told and the loaded children are despawned.
    /// </summary>
    private void OnDespawned()
    {
        if (_initialized)
        {
            if (_creature != null)
                LeanTween.cancel(_creature.gameObject);
            _creature = null;
            _thisAnimator = null;
            _initialized = false;
            StopAllCoroutines();
            LeanTween.cancel(gameObject);
            DespawnedEvent.Invoke();
            AssetLoader.DespawnAll(gameObject);
        }
    }

    #endregion //public

    #region private

    /// <summary>
    /// The this != null check uses Unity's destroyed-object comparison, so a load finishing after
    /// destruction skips setup. The animal is parented under the creature child, turned 180 degrees
    /// about Y and zeroed. Setup then starts the intro idle, applies the initial facing and starts
    /// the sleep timer.
    /// </summary>
    private void onAnimalLoaded(GameObject animal)
    {
        if(this != null && animal != null)
        { 
            _creature = gameObject.transform.Find(COMPANION_OBJECT_NAME);

            if (_creature != null)
            {
                animal.transform.parent = _creature;
                _creature.localPosition = new Vector3(0, -0.5f, 0);
                animal.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                animal.transform.localPosition = Vector3.zero;
                _thisAnimator = animal.GetComponentInChildren<Animator>();

                if (_thisAnimator != null)
                {
                    _thisAnimator.Play(_introIdleParam);
                }

                setMirror(!_isStartingPositionLeftOfTrophy);
                ResetSleepyTimer();
            }
        }

        SpawnedEvent.Invoke();
    }

    private void setAnimationsForWalk(Vector3 oldPos, Vector3 newPos, int stepsLeftInDirection, bool isBlocked, bool isLeftOfTrophy)
    {
        // A move counts as vertical when x is unchanged. The character is mirrored when moving
        // left, or when moving vertically while not left of the trophy. Example: old (2,0) to new
        // (2,1) walks up, mirrored if isLeftOfTrophy is false.
        _wasLastWalkVertical = newPos.x == oldPos.x;
        bool isMovingLeft = newPos.x < oldPos.x;
        setMirror(isMovingLeft || (_wasLastWalkVertical && !isLeftOfTrophy));

        // Speed 1.5 when the companion takes more than one step, matching the shorter move
        // duration BoardFriend uses in that case.
        if (BoardUtil.BoardModel.TotalCompanionSteps > 1)
            _thisAnimator.speed = 1.5f;
        else
            _thisAnimator.speed = 1f;

        _thisAnimator.SetInteger(_stepsLeftParam, stepsLeftInDirection);
        // WalkRight is set for any horizontal move, leftward included; leftward moves rely on the
        // mirroring above.
        _thisAnimator.SetBool(_walkRightParam, oldPos.y == newPos.y);
        _thisAnimator.SetBool(_walkUpParam, oldPos.y < newPos.y);
        _thisAnimator.SetBool(_walkDownParam, oldPos.y > newPos.y);
        _thisAnimator.SetBool(_isBreakingParam, isBlocked);
    }

    /// <summary>
    /// Clears walk parameters but leaves the breaking flag as it is.
    /// </summary>
    private void animateBlocked()
    {
        if (_thisAnimator != null)
        {
            _thisAnimator.SetInteger(_stepsLeftParam, 0);
            _thisAnimator.SetBool(_walkRightParam, false);
            _thisAnimator.SetBool(_walkUpParam, false);
            _thisAnimator.SetBool(_walkDownParam, false);
        }
    }

    private void setMirror(bool isMirrored)
    {
        if (_creature != null)
        {
            Vector3 creatureScale = _creature.localScale;
            // Sets x scale to exactly -1 or 1, replacing any other x scale.
            creatureScale.x = isMirrored ? -1 : 1;
            _creature.localScale = creatureScale;
        }
    }

    #endregion //private

    #endregion Methods
}
