/*
 * Spawns a collectible token for one animal that arcs away from it and, on card scenery, bobs
 * where it lands. It is collected by a tap, by a timer or by focus, park and state events. Init
 * counts it against the animal's current tokens, tints it bronze or silver by amount, builds a
 * four-point move path and a scale pop, and enables the collider at the pop's peak. Collect,
 * guarded by _collected, decrements that count, awards the cards and flies the token into the
 * animal's body before destroying it. OnDestroy awards the amount if it was never collected and
 * removes the event handlers.
 */
using UnityEngine;

public class AnimalTokenController : MonoBehaviour
{
    public BoxCollider Collider;
    public SpriteRenderer AnimalIcon;
    public TextMesh AmountLabel;
    public EffectController FlashEffect;

    private bool _collected;
    private string _animalName;

    private AnimalController _controller;

    /// <summary>
    /// Bonus source id passed with each award.
    /// </summary>
    private const string PARK_TOKEN = "parkToken";

    private int _tokenAmount = 1;

    public void Init(AnimalController controller, SafariSceneryController scenery, string animalName, float tokenDelay, int tokenAmount = 1)
    {
        _animalName = animalName;
        _controller = controller;
        // Amounts above 1 get the silver tint and a 0.6 scale; an amount of 1 is bronze at 0.5 on
        // card scenery.
        bool isSilverToken = tokenAmount > 1;

        WorldEventManager.RegisterForEvent(WorldEventType.FOCUS_ANIMAL, onFocus);
        WorldEventManager.RegisterForEvent(WorldEventType.GAME_STATE_CHANGED, onStateChange);
        WorldEventManager.RegisterForEvent(WorldEventType.PARK_SWITCHED, onParkLoad);
        WorldEventManager.RegisterForEvent(WorldEventType.SAFARI_REWARDS_OPEN, onParkLoad);

        if (_controller != null)
        {
            // Increment current tokens immediately to avoid spawning over the limit from the estimated list spawner
            _controller.IncrementCurrentTokens(1);

            if (AnimalIcon != null && !string.IsNullOrEmpty(_animalName))
            {
                AnimalIcon.sprite = GameResourceManager.instance.LoadSprite(AnimalConfig.instance.GetTokenName(_animalName));
                if (isSilverToken)
                {
                    AnimalIcon.color = GameConst.COLOR_TOKEN_SILVER;
                }
                else
                {
                    AnimalIcon.color = GameConst.COLOR_TOKEN_BRONZE;
                }
            }

            _tokenAmount = tokenAmount;
            if (AmountLabel != null)
            {
                AmountLabel.text = "+" + _tokenAmount;
            }

            // random destination on card
            int xDirection = 1;
            Vector3 currentPos = transform.position;
            // The arc crosses x = 0: a token at x 2 heads toward −x, one at x −1 toward +x, and
            // one at exactly 0 toward −x.
            if (currentPos.x >= 0)
            {
                xDirection = -1;
            }

            // on card, but far from animal so it doesn't block the animal's tap events
            Vector3 farAway = new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(0f, 4f));

            // Special parks halve both random offset spans.
            if (scenery != null && scenery.IsInSpecialPark())
            {
                farAway = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(0f, 2f));
            }
            
            Vector3 startingPosition = transform.position;
            Vector3 endingPosition = transform.position + new Vector3(xDirection * 1.3f, 1.6f, 0.5f);
            // Default arc: from (2, 0, 0) with xDirection −1, the peak is (0.7, 1.6, 0.5) and the
            // end is (−0.6, 0.8, 1.0) plus farAway.
            Vector3 endPosition = endingPosition + new Vector3(xDirection * 1.3f, -0.8f, 0.5f) + farAway;

            if (scenery != null)
            {
                PRTransform destination = scenery.GetCardLandingPosition();
                // A zero landing position counts as none and keeps the default arc. Otherwise, the
                // peak is halfway to the landing point raised 4.5, and the end is the landing
                // point plus the random offset, raised 1.5.
                if (destination.pos != Vector3.zero)
                {
                    endingPosition = startingPosition + (destination.pos - transform.position) / 2f;
                    endingPosition.y += 4.5f;
                    endPosition = destination.pos + farAway;
                    endPosition.y += 1.5f;
                }
            }

            // The peak is repeated as both middle control points of the path given to
            // LeanTween.move.
            Vector3[] path = new Vector3[] { startingPosition, endingPosition, endingPosition, endPosition };
            float scaleTo = 0.6f;
            if (!isSilverToken)
            {
                scaleTo = 0.5f;
            }

            // Card animals add the animal's spawn delay to the stagger and, once landed, bob 0.15
            // then 0.1 above the end point. Map animals move and pop without bobbing.
            if (scenery != null) // card animals
            {
                float cardDelay = _controller.GetTokenSpawnDelay();

                // sound
                SoundManager.PlaySFX("animal_feeding_tokens_pop", delay: cardDelay + tokenDelay);

                LeanTween.move(gameObject, path, 0.5f).setDelay(cardDelay + tokenDelay).setOnComplete(() =>
                {
                    LeanTween.moveY(gameObject, endPosition.y + 0.15f, 0.1f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(2).setOnComplete(() =>
                    {
                        LeanTween.moveY(gameObject, endPosition.y + 0.1f, 0.1f).setLoopPingPong().setRepeat(2);
                    });
                });

                LeanTween.scale(gameObject, Vector3.one * scaleTo, 0.3f).setDelay(cardDelay + tokenDelay).setOnComplete(() =>
                {
                    LeanTween.scale(gameObject, Vector3.one * (scaleTo + 0.1f), 0.1f).setOnComplete(() =>
                    {
                        // The collider is enabled only at the pop's overshoot, so the token cannot
                        // be tapped in mid-flight.
                        if (Collider != null)
                        {
                            Collider.enabled = true;
                        }
                        LeanTween.scale(gameObject, Vector3.one * scaleTo, 0.5f).setEase(LeanTweenType.easeOutElastic);
                    });
                });
            }
            else // map animals
            {
                // sound
                SoundManager.PlaySFX("animal_feeding_tokens_pop", delay: tokenDelay);

                LeanTween.move(gameObject, path, 0.5f).setDelay(tokenDelay);

                LeanTween.scale(gameObject, Vector3.one * 0.6f, 0.3f).setDelay(tokenDelay).setOnComplete(() =>
                {
                    LeanTween.scale(gameObject, Vector3.one * 0.7f, 0.1f).setOnComplete(() =>
                    {
                        if (Collider != null)
                        {
                            Collider.enabled = true;
                        }
                        LeanTween.scale(gameObject, Vector3.one * 0.6f, 0.5f).setEase(LeanTweenType.easeOutElastic);
                    });
                });
            }

            // Auto-collects after the configured delay plus the stagger; Collect cancels this call
            // if something collects the token first.
            Util.Invoke(this, Collect, GameConfig.instance.AnimalLevel.TokenAutoCollectDelay + tokenDelay);
        }
    }

    private void onFocus(object param)
    {
        // Hides the token while the FOCUS_ANIMAL payload is true and shows it when false.
        bool val = (bool)param;
        gameObject.SetActive(!val);
    }

    private void onStateChange(object param = null)
    {
        if (GameManager.State != GameState.SAFARIFAVORITE) // when state changes back to map, collect tokens
        {
            Collect();
        }
    }

    private void onParkLoad(object param = null)
    {
        Collect();
    }

    private void OnTouchDown()
    {
        Collect();
    }

    private void OnTouchDown_NonInteractive()
    {
        Collect();
    }

    /// <summary>
    /// Runs at most once per token because of _collected, and only with a controller. It cancels
    /// all tweens and the auto-collect before awarding, then waits 0.2 s and moves toward the
    /// animal's body while shrinking to 0.5, spawning the impact effect and destroying itself on
    /// arrival.
    /// </summary>
    private void Collect()
    {
        if (!_collected && _controller != null)
        {
            _collected = true;
            _controller.IncrementCurrentTokens(-1);

            LeanTween.cancel(gameObject);
            Util.CancelInvoke(this, Collect);

            if (!string.IsNullOrEmpty(_animalName))
            {
                awardTokens(_animalName, _tokenAmount);
            }

            if (AmountLabel != null)
            {
                AmountLabel.gameObject.SetActive(true);
            }

            SoundManager.PlaySFX("tap_card");

            // flash
            if (FlashEffect != null)
            {
                FlashEffect.PlayEffect();
            }

            // fly to animal
            Transform targetTransform = _controller.GetBodyTransform();
            if (targetTransform != null)
            {
                Vector3 startPosition = transform.position;
                LeanTween.value(gameObject, 0f, 1f, 0.2f).setOnUpdate((float value) =>
                {
                    // Reads the target position every update, so the token follows a moving
                    // animal.
                    transform.position = Vector3.Lerp(startPosition, targetTransform.position, value);
                }).setDelay(0.2f).setEase(LeanTweenType.easeInCubic);

                LeanTween.scale(gameObject, Vector3.one * 0.5f, 0.2f).setOnComplete(() =>
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.AnimalTokenImpactEffect, targetTransform.position);
                    Destroy(gameObject);
                }).setDelay(0.2f).setEase(LeanTweenType.easeInCubic);
            }
        }
    }

    private void OnDestroy()
    {
        // A token destroyed without being collected still awards its amount.
        if (!_collected && !string.IsNullOrEmpty(_animalName))
        {
            awardTokens(_animalName, _tokenAmount);
        }

        Util.CancelInvoke(this, Collect);
        WorldEventManager.UnRegisterForEvent(WorldEventType.FOCUS_ANIMAL, onFocus);
        WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_STATE_CHANGED, onStateChange);
        WorldEventManager.UnRegisterForEvent(WorldEventType.PARK_SWITCHED, onParkLoad);
        WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_REWARDS_OPEN, onParkLoad);
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Builds an animal card item keyed "animalCards_" plus the name with the token amount, so 2
    /// tokens for "lion" give item "animalCards_lion" with amount 2.
    /// </summary>
    private static void awardTokens(string animalName, int tokenAmount)
    {
        AnimalCardItem animalCard = new AnimalCardItem("animalCards_" + animalName, tokenAmount);
        // add tokens even if they have no room for them
        PlayerState.AddGameBonus(animalCard, PARK_TOKEN, false);
    }
}
