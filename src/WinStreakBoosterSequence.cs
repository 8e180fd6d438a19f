/*
 * Plays a booster animation in which an animal flies onto the board, hops from tile to tile along
 * a given list of jumps, then leaps off screen while a dark overlay fades in and back out. Init
 * stores the jump list and the first landing point. Once start runs, it chains jumpIntro, main and
 * end, and the first two each schedule the next step with a LeanTween delayed call. Every hop's
 * timing is built from the jump clip's anticipation share. Sprites on destination tiles are moved
 * into the Booster sorting layer for the animation and restored in end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WinStreakBoosterSequence : BoosterSequence {
    [SerializeField] private GameObject AnimalRotation;
    [SerializeField] private Vector3 LeftRotation;
    [SerializeField] private Vector3 RightRotation;
    [SerializeField] private Canvas BoosterCanvas;
    [SerializeField] private GameObject BlackOverlayImage;
    /// <summary>
    /// Overlay colour as authored, captured in Awake. Its alpha is the opacity the overlay fades in
    /// to, while the overlay itself starts fully transparent.
    /// </summary>
    private Color _blackOverlayColor;

    /// <summary>
    /// Original local position, sorting layer and order of each sprite changed by
    /// SetTileSortingLayer, replayed by ResetBlockSortingLayers.
    /// </summary>
    public List<SpriteData> _spriteDataList = new List<SpriteData>();
    /// <summary>
    /// Trail and landed effects created during the hops. end stops them, and OnDestroy destroys any
    /// still listed.
    /// </summary>
    private List<EffectController> _persistentEffects = new List<EffectController>();
    private List<BoardModel.BoosterRainbowJumpData> _jumpDataList;
    /// <summary>
    /// Counts the hops scheduled in PlayJumping. PlayCascadeSound picks its clip from the value at
    /// the moment a hop's move finishes.
    /// </summary>
    private int _jumpCount;

    /// <summary>
    /// Z offsets added to the Booster layer offset. The animal sits at offset - 75 - 5, so it is 5
    /// units further along -z than the moved tile sprites, which get -75 only.
    /// </summary>
    private const float ANIMAL_OFFSET = -5;
    public const float BOOSTER_OFFSET = -75;
    /// <summary>
    /// World distance for entry and exit points: entries use (±10, 10) and exits use (±10, -10).
    /// </summary>
    private const float OFFSCREEN_OFFSET = 10;
    public const float LAYER_OFFSET = -1;
    /// <summary>
    /// Animal depth computed in Init and reused for the entry and exit points.
    /// </summary>
    private float _zValue;

    /// <summary>
    /// Snapshot of one sprite's state before it is moved to the Booster layer, so it can be
    /// restored exactly.
    /// </summary>
    public struct SpriteData {
        public SpriteRenderer sprite;
        public Vector3 pos;
        public string sortingLayerName;
        public int sortingOrder;
    }

    /// <summary>
    /// Points the canvas at the board camera and hides the overlay by zeroing its alpha, keeping
    /// the authored colour for later fades.
    /// </summary>
    public void Awake() {
        if (BoosterCanvas != null) {
            BoosterCanvas.worldCamera = BoardUtil.BoardCamera;
        }

        if (BlackOverlayImage != null) {
            var blackOverlay = BlackOverlayImage.GetComponent<CanvasRenderer>();
            if (blackOverlay != null) {
                _blackOverlayColor = blackOverlay.GetColor();
                blackOverlay.SetColor(new Color(_blackOverlayColor.r, _blackOverlayColor.g, _blackOverlayColor.b, 0));
            }
        }
    }

    /// <summary>
    /// With a null or empty list there is nothing to play, and the sequence is destroyed at once.
    /// </summary>
    public void Init(List<BoardModel.BoosterRainbowJumpData> jumpDataList) {
        if (jumpDataList != null && jumpDataList.Count > 0) {
            // With a Booster layer offset of 0, the animal depth is 0 - 75 - 5 = -80.
            _zValue = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;
            _jumpDataList = jumpDataList;
            // The first hop's destination is also where the fly-in lands, so the intro and the hop
            // chain meet at that tile.
            _targetTile = BoardUtil.BoardView.GetTile(_jumpDataList[0].destinationTile.X, _jumpDataList[0].destinationTile.Y);
            setTargetPosition(_targetTile.transform.position);
            // The z of the position passed to setTargetPosition is replaced so the landing point
            // shares the animal depth.
            _targetPosition.z = _zValue;
            initAnimal();
        } else {
            Destroy(gameObject);
        }
    }

    protected override void start() {
        // Steps run in list order, each started by a Next call timed from the durations the
        // previous step computes.
        _actionSequence = new ActionSequence(new List<Action> {
            jumpIntro,
            main,
            end
        });
        // Moves the destination tiles' sprites into the Booster layer before any animation starts;
        // end restores them.
        SetBlockSortingLayers();
        _actionSequence.Next();
    }

    private void jumpIntro() {
        // If any of these references or the jump clip is missing, no Next call is scheduled here,
        // so this step does not lead on to main and end.
        if (AnimalRoot != null && _animal != null && AnimalRotation != null) {
            Util.SetLayerAll(_animal, LayerMask.NameToLayer("Board"));
            // The animal is reparented under the rotation pivot and zeroed, so facing changes on
            // AnimalRotation turn it without moving it.
            _animal.transform.SetParent(AnimalRotation.transform);
            _animal.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            _animal.transform.localPosition = new Vector3(0, 0, 0);

            AnimalRoot.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            AnimalRotation.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

            if (_targetTile != null && _thisAnimation != null) {
                var defaultBreakerClip =  _thisAnimation[AnimalConfig.instance.BreakerJumpLoop];
                if (defaultBreakerClip != null) {
                    // Example: an ending duration of 1.0 and an anticipation offset of 0.2 on a
                    // 1.0 s clip give totalDuration 1.2, anticipation 0.24 and jumpDuration 0.96.
                    // The Next call then fires at 1.2 s, after JumpAnimal lands the animal at
                    // 0.768 s.
                    var totalDuration = GameConfig.instance.Board.BoosterRainbowEndingJumpDuration*1.2f;
                    const float jumpHeight = 2;

                    float animationAnticipation = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                    float anticipationPercentage = animationAnticipation / defaultBreakerClip.length;
                    float anticipationDuration =  totalDuration * anticipationPercentage;
                    var jumpDuration = totalDuration - anticipationDuration;

                    var targetPos = _targetPosition;
                    // Enters from the side opposite the target. A target left of x = 0 starts the
                    // animal at (10, 10, z) facing LeftRotation; otherwise it starts at (-10, 10,
                    // z) facing RightRotation.
                    if (targetPos.x < 0) {
                        AnimalRoot.transform.position = new Vector3(OFFSCREEN_OFFSET, OFFSCREEN_OFFSET, _zValue);
                        AnimalRotation.transform.rotation = Quaternion.Euler(LeftRotation);
                    } else {
                        AnimalRoot.transform.position = new Vector3(-OFFSCREEN_OFFSET, OFFSCREEN_OFFSET, _zValue);
                        AnimalRotation.transform.rotation = Quaternion.Euler(RightRotation);
                    }

                    SoundManager.PlaySFX("win_streak_fly_in", 0.2f);
                    // Fades the overlay from transparent to its authored alpha over one second
                    // while the animal flies in.
                    FadeBlackOverlay(0, _blackOverlayColor.a, 1, 0);
                    // isLast is true here, so the arrival plays the fly-out clip rather than a
                    // cascade clip.
                    JumpAnimal(targetPos, jumpDuration, jumpHeight, 0, 0.5f, 1, true);

                    LeanTween.delayedCall(gameObject, totalDuration, _actionSequence.Next);
                } else {
                    Log.Error(this, "Animation not found" + AnimalConfig.instance.BreakerJumpLoop);
                }
            }
        }
    }

    /// <summary>
    /// Plays the fly-in's landing effect and sounds, then schedules every hop and, after them, the
    /// exit jump. It advances to end once both have had time to run.
    /// </summary>
    protected override void main() {
        SoundManager.PlaySFX("parakeet_land");
        SoundManager.PlaySFX("rainbow_booster_land1");
        CreateLandingImpactEffect(ParticleManager.instance.BoosterSingleLandEffect, _targetPosition, 0.5f);

        // Reset here because PlayJumping increments it once per scheduled hop.
        _jumpCount = 0;
        var jumpTime = PlayJumping();
        var offScreenJumpTime = PlayOffscreenJump(jumpTime);
        LeanTween.delayedCall(gameObject, jumpTime + offScreenJumpTime, _actionSequence.Next);
    }

    /// <summary>
    /// Schedules all hops at once with growing delays and returns their total time. Each hop first
    /// turns the pivot for duration times the anticipation share, then jumps. Example with two 1 s
    /// hops and a 0.2 share: hop one turns at 0 and jumps at 0.2 with a trail of 2 - 0.2 + 0.5 =
    /// 2.3. Hop two turns at 1.2 and jumps at 1.4 with a trail of 2 - 1.4 + 0.6 = 1.2. The method
    /// returns 2.4.
    /// </summary>
    private float PlayJumping(float delay = 0) {
        float jumpTime = 0;
        if (_animal != null && AnimalRotation != null && _jumpDataList != null && _jumpDataList.Count > 0) {
            // Sum of all hop durations, used so a trail started earlier is given a longer
            // lifetime.
            float totalJumpTime = 0;
            foreach (var jumpData in _jumpDataList) {
                totalJumpTime += jumpData.jumpDuration;
            }

            // Stops the clip left playing from the fly-in; each hop plays it again through
            // JumpAnimal.
            _thisAnimation.Stop();
            // Extra trail lifetime: 0.5 s for the first hop and 0.1 s more for each later hop.
            float jumpDelay = 0.5f;
            for (int i = 0; i < _jumpDataList.Count; i++) {
                var source = _jumpDataList[i].sourceTile;
                var destination = _jumpDataList[i].destinationTile;
                if (source != null && destination != null) {
                    var sourceTile = BoardUtil.BoardView.GetTile(source.X, source.Y);
                    var destinationTile = BoardUtil.BoardView.GetTile(destination.X, destination.Y);

                    if (sourceTile != null && destinationTile != null) {
                        var sourcePos = sourceTile.transform.position;
                        var destinationPos = destinationTile.transform.position;
                        Vector3 targetRotation = new Vector3();
                        // A hop with no horizontal change keeps RightRotation but with Y set to
                        // 180. Otherwise the animal faces the side it moves toward.
                        if (Mathf.Approximately(sourcePos.x, destinationPos.x)) {
                            targetRotation = RightRotation;
                            targetRotation.y = 180;
                        } else if (sourcePos.x < destinationPos.x) {
                            targetRotation = RightRotation;
                        } else {
                            targetRotation = LeftRotation;
                        }

                        float duration = _jumpDataList[i].jumpDuration;
                        float height = _jumpDataList[i].jumpHeight;
                        if (_thisAnimation != null) {
                            var defaultBreakerClip = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop];
                            if (defaultBreakerClip != null) {
                                float animationAnticipation = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                                float anticipationPercentage = animationAnticipation / defaultBreakerClip.length;

                                float rotationDuration = duration * anticipationPercentage;
                                // The turn tween runs twice as long as the time reserved for it,
                                // so it overlaps the start of the jump.
                                LeanTween.rotateLocal(AnimalRotation, targetRotation, rotationDuration * 2).setDelay(delay + jumpTime);

                                jumpTime += rotationDuration;

                                Vector3 newDestination = new Vector3(destinationPos.x, destinationPos.y, BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET);
                                float trailDuration = totalJumpTime - jumpTime + jumpDelay;
                                // A block in layer 1 of the destination switches the landing
                                // effect to the stomp effect. The two calls differ only in that
                                // flag.
                                if (destination.Blocks[1] == null) {
                                    JumpAnimal(newDestination, duration, height, delay + jumpTime, trailDuration, 1, false, false);
                                } else {
                                    JumpAnimal(newDestination, duration, height, delay + jumpTime, trailDuration, 1, false, true);
                                }
                                _jumpCount ++;
                                float animalDefaultScale = GameConfig.instance.Board.BoosterRainbowDefaultAnimalScale;
                                // Scales the pivot to the default animal scale over the rest of
                                // the hop, starting rotationDuration after the hop's jump delay.
                                LeanTween.scale(AnimalRotation, Vector3.one * animalDefaultScale, duration - rotationDuration).setDelay(delay + jumpTime + rotationDuration).setEase(LeanTweenType.easeOutSine);

                                // The full hop duration is added after the turn time, so the next
                                // hop turns duration seconds after this one's jump began.
                                jumpTime += duration;
                                jumpDelay += 0.1f;
                            } else {
                                Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
                            }
                        }
                    }
                }
            }
        }
        return jumpTime;
    }

    /// <summary>
    /// Schedules the exit leap from the last hop's tile. It returns the configured ending duration,
    /// which main adds to the hop time whether or not the tweens were scheduled.
    /// </summary>
    private float PlayOffscreenJump(float delay) {
        float duration = GameConfig.instance.Board.BoosterRainbowEndingJumpDuration;
        const float height = 2;

        TileModel destination = new TileModel();
        if (_jumpDataList != null && _jumpDataList.Count > 0) {
            destination = _jumpDataList[_jumpDataList.Count - 1].destinationTile;
        }

        if (destination != null) {
            var destinationTile = BoardUtil.BoardView.GetTile(destination.X, destination.Y);
            if (destinationTile != null && _thisAnimation != null) {
                var defaultBreakerClip = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop];
                if (defaultBreakerClip != null) {
                    float animationAnticipation = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                    float anticipationPercentage = animationAnticipation / defaultBreakerClip.length;
                    
                    float anticipationDuration =  duration * anticipationPercentage;
                    Vector3 offscreenLocation = new Vector3();
                    var destinationPos = destinationTile.transform.position;
                    // Leaves toward the side opposite the last tile. A tile left of x = 0 exits to
                    // (10, -10, z) turning to RightRotation; otherwise it exits to (-10, -10, z)
                    // turning to LeftRotation.
                    if (destinationPos.x < 0) {
                        offscreenLocation = new Vector3(OFFSCREEN_OFFSET, -OFFSCREEN_OFFSET, _zValue);
                        LeanTween.rotateLocal(AnimalRotation, RightRotation, anticipationDuration).setDelay(delay);
                    } else {
                        offscreenLocation = new Vector3(-OFFSCREEN_OFFSET, -OFFSCREEN_OFFSET, _zValue);
                        LeanTween.rotateLocal(AnimalRotation, LeftRotation, anticipationDuration).setDelay(delay);
                    }
                    
                    float animalDefaultScale = GameConfig.instance.Board.BoosterSequenceJumpAwayAnimalScale;
                    
                    LeanTween.scale(AnimalRoot, Vector3.one* animalDefaultScale, duration - anticipationDuration).setDelay(delay + anticipationDuration);
                    float jumpStartDelay = delay + anticipationDuration;
                    // Starts after the turn. The trail lasts the full ending duration and ends at
                    // a width multiplier of twice the jump-away scale.
                    JumpAnimal(offscreenLocation, duration - anticipationDuration, height, jumpStartDelay, duration, animalDefaultScale*2, true);

                    // The overlay fades back out once a further full ending duration has passed
                    // after the leap starts.
                    FadeBlackOverlay(_blackOverlayColor.a, 0, duration, jumpStartDelay+duration);
                } else {
                    Log.Error(this, "Animation not found" + AnimalConfig.instance.BreakerJumpLoop);
                }
            }
        }
        return duration;
    }

    /// <summary>
    /// Splits duration into anticipation, travel and a remainder, with travel = duration - 2 *
    /// anticipation. With duration 1 and a 0.2 share, the sound and clip start at delay and the
    /// trail appears at delay + 0.2. AnimalRoot then moves from delay + 0.2 for 0.6 s, and the
    /// landing effects fire at delay + 0.8. Height is applied to the child animal as an up-and-back
    /// ping-pong over the travel time.
    /// </summary>
    private void JumpAnimal(Vector3 destination, float duration, float height, float delay, float trailDuration = 0, float trailEndWidth = 1, bool isLast = false, bool stun = false) {
        if (_thisAnimation != null) {
            var defaultBreakerClip = _thisAnimation[AnimalConfig.instance.BreakerJumpLoop];
            if (defaultBreakerClip != null) {
                float animationAnticipation = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
                float anticipationPercentage = animationAnticipation / defaultBreakerClip.length;
                float anticipationDuration =  duration * anticipationPercentage;
                float jumpDuration = duration - anticipationDuration * 2;
                // Assigned by the delayed trail callback and read by the landing callback, which
                // runs later whenever the travel time is positive.
                EffectController trailEffect = null;
                LeanTween.delayedCall(_animal, delay, delegate {
                    SoundManager.PlaySFX("rainbow_booster_jump");
                    playAnimation(AnimalConfig.instance.BreakerJumpLoop, duration);
                    LeanTween.delayedCall(gameObject, anticipationDuration, () => {
                        trailEffect = createTrailEffect(ParticleManager.instance.WinStreakTrailEffect, trailDuration, trailEndWidth);
                    });
                });

                if (AnimalRoot != null) {
                    // On arrival, the final leap plays the fly-out sound and every other jump
                    // plays a cascade clip chosen by _jumpCount.
                    LeanTween.move(AnimalRoot, destination, jumpDuration).setDelay(delay + anticipationDuration).setOnComplete(() => {
                        if (isLast) {
                            SoundManager.PlaySFX("win_streak_fly_out");
                        } else {
                            PlayCascadeSound();
                        }
                    });   
                }

                if (_animal != null) {
                    LeanTween.moveLocalY(_animal, height, jumpDuration * 0.5f).setDelay(delay + anticipationDuration).setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeOutQuad);
                }
                
                LeanTween.delayedCall(gameObject, delay + anticipationDuration + jumpDuration, () => {
                    EffectData impactEffect = ParticleManager.instance.BoosterAnimalImpactEffect;
                    if (stun) {
                        impactEffect = ParticleManager.instance.IceChamberStompEffect;
                    }
                    CreateLandingImpactEffect(impactEffect, destination, 0.5f);
                    if (trailEffect != null) {
                        // Detaching the trail from the animal keeps it at its world position
                        // instead of following later hops.
                        trailEffect.transform.SetParent(gameObject.transform);
                    }

                    // A landed effect is left at each landing point and kept in _persistentEffects
                    // so end can stop it.
                    var landedEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterAnimalLandedEffect, destination, new Quaternion(), -1);
                    _persistentEffects.Add(landedEffect);
                });
            } else {
                Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
            }
        }
    }
    
    /// <summary>
    /// Attaches an effect 0.25 units above the animal. Each TrailRenderer in it keeps its trail for
    /// trailDuration, and its width multiplier tweens from the original value to original *
    /// trailEndWidth. trailIndex raises the sorting order; every call here leaves it at 0.
    /// </summary>
    private EffectController createTrailEffect(EffectData trailEffectData, float trailDuration, float trailEndWidth, int trailIndex = 0) {
        EffectController trailEffect = null;
        if (_animal != null) {
            trailEffect = ParticleManager.instance.CreateEffect(trailEffectData, _animal.transform.position, new Quaternion(), -1);
            if (trailEffect != null) {
                trailEffect.transform.SetParent(_animal.transform);
                trailEffect.transform.localPosition = Vector3.zero + new Vector3(0, 0.25f, 0);

                var trailRenderers = trailEffect.GetComponentsInChildren<TrailRenderer>();

                foreach (var trailRenderer in trailRenderers) {
                    trailRenderer.time = trailDuration;
                    float originalWidth = trailRenderer.widthMultiplier;
                    LeanTween.value(gameObject, 1, trailEndWidth, trailDuration).setOnUpdate((float value) => {
                        if (trailRenderer != null) {
                            trailRenderer.widthMultiplier = originalWidth * value;
                        }
                    });

                    var rendererSorting = trailRenderer.GetComponent<RendererSortingSettings>();
                    if (rendererSorting != null) {
                        rendererSorting.SortingOrder += trailIndex;
                        rendererSorting.SetSorting(rendererSorting.LayerName, rendererSorting.SortingOrder);
                    }
                }
                _persistentEffects.Add(trailEffect);
            }
        }
        return trailEffect;
    }

    /// <summary>
    /// Tweens only the overlay alpha after delay, reading the current colour on each update so RGB
    /// is kept.
    /// </summary>
    private void FadeBlackOverlay(float from, float to, float duration, float delay) {
        if (BlackOverlayImage) {
            var blackOverlay = BlackOverlayImage.GetComponent<CanvasRenderer>();
            if (blackOverlay != null) {
                LeanTween.value(gameObject, from, to, duration).setOnUpdate((float val) => {
                    var col = blackOverlay.GetColor();
                    col.a = val;
                    blackOverlay.SetColor(col);
                }).setDelay(delay);
            }
        }
    }
    
    private void SetBlockSortingLayers() {
        if (_jumpDataList != null) {
            foreach (var jumpData in _jumpDataList) {
                var destinationTile = BoardUtil.BoardView.GetTile(jumpData.destinationTile.X, jumpData.destinationTile.Y);
                if (destinationTile != null) {
                    SetTileSortingLayer(destinationTile);
                }
            }
        }
    }

    private void PlayCascadeSound() {
        // Counts 0 to 3 map to cascade clips 1 to 4. Any other value, including 4 or more, uses
        // clip 5.
        switch (_jumpCount) {
            case 0:
                SoundManager.PlaySFX("win_streak_cascade_1");
                break;
            case 1:
                SoundManager.PlaySFX("win_streak_cascade_2");
                break;
            case 2:
                SoundManager.PlaySFX("win_streak_cascade_3");
                break;
            case 3:
                SoundManager.PlaySFX("win_streak_cascade_4");
                break;
            default:
                SoundManager.PlaySFX("win_streak_cascade_5");
                break;
        }
    }
    
    /// <summary>
    /// Touches only sprites already in a GamePiece sorting layer whose sprite name does not contain
    /// popsicle. Each is recorded in _spriteDataList before it is moved to the Booster layer at
    /// order 0.
    /// </summary>
    private void SetTileSortingLayer(TileView tileView) {
        if (tileView != null) {
            SpriteRenderer[] spriteRenderers = tileView.gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRenderer in spriteRenderers) {
                if (spriteRenderer != null &&
                    spriteRenderer.sprite != null &&
                    spriteRenderer.sortingLayerName.Contains("GamePiece") &&
                    !spriteRenderer.sprite.name.Contains("popsicle")) {
                    var localpos = spriteRenderer.gameObject.transform.localPosition;
                    SpriteData data;
                    data.sprite = spriteRenderer;
                    data.pos = localpos;
                    data.sortingLayerName = spriteRenderer.sortingLayerName;
                    data.sortingOrder = spriteRenderer.sortingOrder;
                    _spriteDataList.Add(data);

                    spriteRenderer.sortingLayerName = "Booster";
                    spriteRenderer.sortingOrder = 0;
                    // Only direct children of the tile are pushed 75 units along -z. Deeper
                    // sprites keep their position but still change layer.
                    if (spriteRenderer.transform.parent == tileView.transform) {
                        localpos.z += BOOSTER_OFFSET;
                        spriteRenderer.gameObject.transform.localPosition = localpos;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores every recorded sprite in list order, then asks the layer-0 block of each
    /// destination tile to reset its own sorting.
    /// </summary>
    private void ResetBlockSortingLayers() {
        if (_spriteDataList != null) {
            foreach (var data in _spriteDataList) {
                if (data.sprite != null) {
                    data.sprite.transform.localPosition = data.pos;
                    data.sprite.sortingLayerName = data.sortingLayerName;
                    data.sprite.sortingOrder = data.sortingOrder;
                }
            }
        }

        if (_jumpDataList != null) {
            foreach (var jumpData in _jumpDataList) {
                var tileModel = jumpData.destinationTile;
                if (tileModel != null) {
                    var tileView = BoardUtil.BoardView.GetTile(tileModel.X, tileModel.Y);
                    if (tileView != null) {
                        var blockView = tileView.GetBlockForLayer(0);
                        if (blockView != null) {
                            blockView.ResetSpriteSortingLayer();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores tile sprites before base.end, stops and forgets the persistent effects, then
    /// destroys the object one second later.
    /// </summary>
    protected override void end() {
        ResetBlockSortingLayers();
        
        base.end();

        if (_persistentEffects != null) {
            foreach (var effectController in _persistentEffects) {
                if (effectController != null)  {
                    effectController.StopEffect();
                }
            }
            _persistentEffects.Clear();
        }
        LeanTween.delayedCall(gameObject, 1, () => { 
            Destroy(gameObject); 
        });
    }

    /// <summary>
    /// Destroys any effects still listed, such as when the object is destroyed before end has run,
    /// and cancels tweens on the rotation pivot.
    /// </summary>
    public override void OnDestroy() {
        if (_persistentEffects != null) {
            foreach (var effectController in _persistentEffects) {
                if (effectController != null)  {
                    Destroy(effectController.gameObject);
                }
            }
            _persistentEffects.Clear();
        }
        if (AnimalRotation != null) {
            LeanTween.cancel(AnimalRotation);
        }
        base.OnDestroy();
    }
}
