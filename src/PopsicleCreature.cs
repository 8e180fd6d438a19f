/*
 * A bird frozen in an ice block on the board. When freed, it flies along one of nine animated
 * paths to a nest managed by PopsicleSceneView, then reacts to game events. Init must run first:
 * it finds the Animator, registers for out-of-moves, goals-completed and block-break events, sizes
 * the bird to its hidden footprint and leaves it inactive. RevealFromIce activates the bird,
 * obtains a nest and a path from the scene view, and starts AnimateToNest, which layers particles,
 * scaling, separation drift and the nest tween over the path animation before ending in the landed
 * state. IsFreeFromBoard and IsLanded are read by the scene view's separation logic and gate the
 * defeat and block-break reactions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopsicleCreature : SortedModel {
    /// <summary>
    /// Each entry pairs the Animator state to play with the clip whose length times the flight;
    /// RouteToDestination uses both.
    /// </summary>
    public readonly static PopsiclePath[] Paths = {
        new PopsiclePath("FlightPath1", "Path_01"),
        new PopsiclePath("FlightPath2", "Path_02"),
        new PopsiclePath("FlightPath3", "Path_03"),
        new PopsiclePath("FlightPath4", "Path_04"),
        new PopsiclePath("FlightPath5", "Path_05"),
        new PopsiclePath("FlightPath6", "Path_06"),
        new PopsiclePath("FlightPath7", "Path_07"),
        new PopsiclePath("FlightPath8", "Path_08"),
        new PopsiclePath("FlightPath9", "Path_09")
    };

    private Animator MyAnimator;
    public bool IsFreeFromBoard = false;
    public bool IsLanded = false;
    public int Id = 0;

    private const string _transitionAnim = "Transition";
    private const string _victoryParam = "IsVictorious";
    private const string _defeatParam = "IsDefeated";
    private const string _landedParam = "IsLanded";
    private const string _positiveReactParam = "PositiveReact";

    /// <summary>
    /// Total time from reveal to touchdown; the nest tween gets what is left after the reveal
    /// phase, e.g. 2.333 - 1.0 = 1.333 seconds if the reveal lasted one second.
    /// </summary>
    private const float LANDING_SECONDS = 2.33333333f;

    /// <summary>
    /// Footprint of the ice block, set by Init; it chooses the starting scale.
    /// </summary>
    public int HiddenWidth = 0;
    public int HiddenHeight = 0;
    private PopsicleSceneView sceneView;
    private Vector3 _initialZOffset = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// If the active scene has no PopsicleSceneView, the bird is still shown and marked free but
    /// never animates or plays its sound.
    /// </summary>
    public void RevealFromIce() {
        gameObject.SetActive(true);
        IsFreeFromBoard = true;

        // Get target nest
        InGameView gameView = BoardUtil.InGameView;
        GameObject activeScene = gameView.SceneChooser.ActiveScene;
        sceneView = activeScene.GetComponent<PopsicleSceneView>();
        if (sceneView != null) {
            GameObject nest;
            // In ordered mode the next free nest is claimed; otherwise, or once every nest is
            // claimed, the nest recorded under this Id is used.
            if (sceneView.FillPerchesInOrder && sceneView.CanClaimNest()) {
                nest = sceneView.ClaimNextNest();
            }
            else {
                // Birds have preclaimed nests
                nest = sceneView.GetNest(Id);
                Assert.That(nest != null, "All birds should have a nest");
            }

            // Determine flight path
            PopsiclePath path = sceneView.GetCreatureRoute(Id);

            StartCoroutine(AnimateToNest(nest, path));

            SoundManager.PlaySFX("parakeet_breakfree");

        } // ~GetComponent
    } // ~RevealFromIce

    /// <summary>
    /// Timeline: at the start the path animation, particles, growth and separation drift begin
    /// together; after revealSeconds the nest tween runs for the rest of LANDING_SECONDS; the
    /// coroutine then waits until the path clip's length has elapsed, plus one frame, and switches
    /// to idle. Nothing happens when no Animator was found.
    /// </summary>
    public IEnumerator AnimateToNest(GameObject nest, PopsiclePath path) {
        if (MyAnimator != null) {
            float revealSeconds = GameConfig.instance.Board.ParakeetRevealSeconds;

            // Reset
            transform.rotation = Quaternion.identity;
            // Lowers the bird by half its final scale before any tween reads its position.
            Vector3 _creatureHalfHeight = new Vector3(0, .5f * GameConfig.instance.Board.ParakeetFinalScale, 0);
            transform.position -= _creatureHalfHeight;

            // Particles
            createRevealParticles();

            // route to nest based on selected path
            float totalAnimDuration = RouteToDestination(path);

            // Start in the foreground during intro.
            SetSortingLayer("Foreground", 0);

            startInitialScaling();

            separateFromOtherRevealedCreatures();

            yield return new WaitForSeconds(revealSeconds);

            // The nest tween starts from wherever the separation drift has left the bird.
            startTweeningToNest(nest, LANDING_SECONDS - revealSeconds);

            yield return new WaitForSeconds(totalAnimDuration - revealSeconds);

            // Swap to the idle animation.
            yield return null;
            transitionToIdle(nest);
        }
    } // ~AnimateToNest

    /// <summary>
    /// A footprint under 3 in both directions grows to scale 3; otherwise it grows to the larger
    /// side. For example, 2x2 grows from 2 (set by Init) to 3, while 4x2 stays at 4.
    /// </summary>
    private void startInitialScaling() {
        int scalar;
        if (HiddenWidth < 3 && HiddenHeight < 3) {
            scalar = 3;
        }
        else {
            scalar = Mathf.Max(HiddenWidth, HiddenHeight);
        }
        // initial scale, allows the bird's flight path to stay the same from level to level
        LeanTween.scale(gameObject, Vector3.one * (float)scalar, GameConfig.instance.Board.ParakeetInitialScaleSeconds)
            .setEase(LeanTweenType.easeInOutQuad);
    }

    private void separateFromOtherRevealedCreatures() {
        if (sceneView != null) {
            // The drift lasts ParakeetRevealSeconds, the same as the first wait in AnimateToNest,
            // so it ends as the nest tween begins.
            Vector3 offset = transform.position + sceneView.CalculateSeparationOffset(this);
            LeanTween.move(gameObject,
                           offset,
                           GameConfig.instance.Board.ParakeetRevealSeconds)
                .setEase(LeanTweenType.easeOutQuad);
        }
    }

    private void startTweeningToNest(GameObject nest, float duration) {

        // With a zero _initialZOffset the move target reduces to the nest position minus (0, 3.1 ×
        // ParakeetFinalScale, 0). For example, a final scale of 0.5 ends the flight 1.55 units
        // below the nest.
        Vector3 creatureHalfheight = new Vector3(0, 3.1f * GameConfig.instance.Board.ParakeetFinalScale, 0);
        Vector3 nestPos = nest.transform.position - (transform.position - _initialZOffset);
        Vector3 nestPosOffesetByHalfheight = nestPos - creatureHalfheight;

        // final destination
        LeanTween.move(gameObject, transform.position + (nestPosOffesetByHalfheight),
                       duration)
            .setOnComplete(() => {
                SoundManager.PlaySFX("parakeet_land");
                transform.position = transform.position - _initialZOffset;
            });

        // tween a random rotation such that the head is pointed towards the center
        float randRotation = (Random.value - 0.5f) * GameConfig.instance.Board.ParakeetLandingRotationRange;
        LeanTween.rotateY(gameObject,
                          randRotation,
                          duration);


        // scale to the final size
        float scaleFactor = GameConfig.instance.Board.ParakeetFinalScale;
        Vector3 scaleVector = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        LeanTween.scale(gameObject, scaleVector, duration);

        SoundManager.PlaySFX("parakeet_fly");
    }

    /// <summary>
    /// Marks the bird landed, which enables block-break reactions even when nest is null. With a
    /// nest, it snaps onto the nest's exact position, replacing the lowered tween target, and plays
    /// the transition state.
    /// </summary>
    private void transitionToIdle(GameObject nest) {
        if (MyAnimator != null) {
            IsLanded = true;
            MyAnimator.SetBool(_landedParam, true);

            if (nest != null) {
                transform.position = nest.transform.position;
                MyAnimator.Play(_transitionAnim);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the path or the Animator is missing, or when no clip has the path's name.
    /// </summary>
    public float RouteToDestination(PopsiclePath path) {
        float pathDuration = 0;
        if (path != null && MyAnimator != null) {
            MyAnimator.Play(path.Mecanim);
            pathDuration = getDuration(path.AnimationName);
        }

        return pathDuration;
    }

    private float getDuration(string animationName) {
        float duration = 0f;

        if (MyAnimator != null) {
            // Get the duration of the transition to reveal animation
            AnimationClip[] clips = MyAnimator.runtimeAnimatorController.animationClips;
            // There is no break, so the last clip with a matching name sets the duration.
            for (int i = 0; i < clips.Length; i++) {
                if (clips[i].name == animationName) {
                    duration = clips[i].length;
                }
            }
        }
        return duration;
    }

    // Call before RevealFromIce
    public void Init(int width, int height, int id) {
        // Events are registered even when no Animator is found; the handlers then do nothing.
        registerForEvents();

        if (MyAnimator == null) {
            MyAnimator = gameObject.GetComponentInChildren<Animator>();
        }

        if (MyAnimator != null) {
            Id = id;  // Initialize id
            gameObject.SetActive(true);
            HiddenWidth = width;
            HiddenHeight = height;

            // The starting scale is the larger footprint side. The object is deactivated again so
            // that it stays hidden until RevealFromIce.
            int scalar = Mathf.Max(width, height);
            transform.localScale = new Vector3(scalar, scalar, scalar);
            SetSortingLayer("GamePieceLast", 0);
            gameObject.SetActive(false);
        }
    }

    private void createRevealParticles() {

        // The effect is placed 5 units along -z from the bird.
        Vector3 particlePos = transform.position + new Vector3(0f, 0f, -5f);
        ParticleManager.instance.PlaceBirdRevealEffect(particlePos);
    }

    private void OnDestroy() {
        StopAllCoroutines();
        unregisterForEvents();
        LeanTween.cancel(gameObject);
    }

    private void registerForEvents() {
        InGameView gameView = BoardUtil.InGameView;
        BoardView boardView = BoardUtil.BoardView;
        if (boardView != null && gameView != null) {
            InGameModel gameModel = gameView.MyInGameModel;
            if (gameModel != null) {
                if (gameModel.MyMovesModel != null) {
                    gameModel.MyMovesModel.RegisterForOutOfMovesEvent(onOutOfMoves);
                }

                gameModel.RegisterForGoalsCompletedEvent(onGoalsCompleted);
            }

            BoardModel boardModel = boardView.MyBoardModel;
            if (boardModel != null) {
                boardModel.RegisterForBlockBreakEvent(onBlockBreak);
            }
        }
    }

    private void unregisterForEvents() {
        BoardModel boardModel = BoardUtil.BoardModel;
        InGameModel inGameModel = BoardUtil.InGameModel;
        if (inGameModel != null) {
            if (inGameModel.MyMovesModel != null) {
                inGameModel.MyMovesModel.UnregisterForOutOfMovesEvent(onOutOfMoves);
            }

            inGameModel.UnregisterForGoalsCompletedEvent(onGoalsCompleted);
        }

        if (boardModel != null) {
            boardModel.UnregisterForBlockBreakEvent(onBlockBreak);
        }
    }

    private void onOutOfMoves() {
        if (MyAnimator != null) {
            // only the birds that are free from the board can have this animation played on them
            if (IsFreeFromBoard) {
                MyAnimator.SetBool(_defeatParam, true);
            }
        }
    }

    private void onGoalsCompleted() {
        if (MyAnimator != null) {
            // all the birds should have this animation played on them
            MyAnimator.SetBool(_victoryParam, true);
        }
    }

    /// <summary>
    /// Only landed birds react; the block, tile, effect and delay arguments are ignored.
    /// </summary>
    void onBlockBreak(TileModel tm, BlockModel bm, bool ignoreEffect = false, float delay = 0) {
        if (IsLanded && MyAnimator != null) {
            MyAnimator.SetTrigger(_positiveReactParam);
        }
    }
}
