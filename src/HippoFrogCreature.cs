/*
 * Drives one frog that sits on a hippo. Its Animator plays triggers named after the BirdAnimations
 * values, and LeanTween moves and scales it for its reveal, its jump to a lily pad, a victory jump
 * and a tutorial hop. FlyAway marks the frog as gone, after which Startle does nothing, and can
 * schedule the frog's own destruction once the jump ends. Water entry and exit place effects at
 * the water line, and the material methods switch between a normal and a sad look.
 */
using UnityEngine;

/// <summary>
/// A frog that jumps off or on top of the hippo for each break.
/// </summary>
public class HippoFrogCreature : SortedModel
{
    //Enum for easier reference of a specific animation
    public enum BirdAnimations
    {
        /// <summary>
        /// PlayAnimation passes each name through ToString as an Animator trigger, so renaming a
        /// value means renaming the matching trigger in the controller.
        /// </summary>
        Reveal,
        FlyIdle,
        Land,
        Startle,
        JumpIntoWater,
        Win,
        Ftue,
    }

    /// <summary>
    /// Its world x and z place the water effects; its y is replaced by WaterLevelY.
    /// </summary>
    public Transform splashEffectLocator;
    
    private Animator MyAnimator;

    const string JUMP_RIGHT_PARAM = "JumpDirectionRight";

    /// <summary>
    /// Multiplies the scale the frog has when a tween starts, so with 4 a frog at scale 1 ends at
    /// scale 4; HippoView overwrites it from the board config when the frog loads.
    /// </summary>
    public float LandingScale = 4;

    /// <summary>
    /// World y for the water effects; HippoView sets it from the scene's water level, or to 0 when
    /// it has no scene view.
    /// </summary>
    public float WaterLevelY;

    /// <summary>
    /// When true, the frog destroys itself FrogJumpIntoWaterSeconds after its landing scale tween
    /// finishes.
    /// </summary>
    public bool WillAutoDestroy;

    /// <summary>
    /// Set by FlyAway and never cleared, so once a frog has left the hippo Startle no longer
    /// animates it.
    /// </summary>
    private bool _hasJumpedoffHippo;

    public Texture SadFrogTexture;

    public Material SadFrogMat;
    public Material FrogMat;

    /// <summary>
    /// Get the Animator, and register for events
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // A missing Animator leaves this null, and the animation methods below check for that and
        // do nothing.
        MyAnimator = gameObject.GetComponent<Animator>();
        // Paired with the unregister in OnDisable.
        WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
    }

    /// <summary>
    /// Play an animation on the critter 
    /// </summary>
    /// <param name="animParam"></param>
    public void PlayAnimation(BirdAnimations animParam)
    {
        if (MyAnimator != null)
        {
            MyAnimator.SetTrigger(animParam.ToString());
        }
    }

    public void SetJumpDirection(bool isRight)
    {
        if(MyAnimator != null)
        {
            MyAnimator.SetBool(JUMP_RIGHT_PARAM, isRight);
        }
    }

    /// <summary>
    /// Have the frog fly toward a destination, then destroy itself
    /// </summary>
    public void FlyAway(Vector3 destination, float landingSeconds, float jumpZ, bool willPlayVictory = false)
    {
        _hasJumpedoffHippo = true;

        // Only z is snapped to the destination here, so the frog takes its final depth at once and
        // the move tween changes x and y.
        transform.position = new Vector3(transform.position.x, transform.position.y, destination.z);

        PlayAnimation(BirdAnimations.Land);
        // True when the frog starts to the right of its destination, so the Animator can choose
        // the matching jump.
        SetJumpDirection(transform.position.x > destination.x);

        // Cancelling first keeps an earlier move or scale tween, such as the reveal from
        // FlyToHippo, from running against the new ones.
        LeanTween.cancel(this.gameObject);

        Vector3 origScale = transform.localScale;

        LeanTween.move(this.gameObject, destination, landingSeconds).setEase(LeanTweenType.easeInQuad);

        // Move and scale share one duration, so the end of the scale tween marks the landing. The
        // frog then starts its water jump, and two seconds later it is pushed to jumpZ and moved,
        // with all its children, onto the BoardBackground layer.
        LeanTween.scale(gameObject, origScale * LandingScale, landingSeconds).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate ()
        {
            PlayAnimation(BirdAnimations.JumpIntoWater);

            LeanTween.delayedCall(this.gameObject, 2f, () =>
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, jumpZ);
                Util.SetLayerAll(this.gameObject, LayerMask.NameToLayer("BoardBackground"));
                SoundManager.PlaySFX("frogs_jump_in_water", 0.5f);
            });
 
            // The destroy timer starts at landing, alongside the two-second call above rather than
            // after it.
            if (WillAutoDestroy)
            {
                Destroy(gameObject, GameConfig.instance.Board.FrogJumpIntoWaterSeconds);
            }
        });
    }

    /// <summary>
    /// Works like FlyAway for a win: the frog goes to jumpZ and the BoardBackground layer before it
    /// moves, plays Win, and both tweens wait 0.2 seconds before starting.
    /// </summary>
    public void playVictorySequence(Vector3 destination, float landingSeconds, float jumpZ)
    {
        //Get the delay until I start to jump off hippo
        float delay = 0.2f;

        transform.position = new Vector3(transform.position.x, transform.position.y, jumpZ);
        Util.SetLayerAll(this.gameObject, LayerMask.NameToLayer("BoardBackground"));

        PlayAnimation(BirdAnimations.Win);
        SetJumpDirection(transform.position.x > destination.x);

        LeanTween.cancel(this.gameObject);

        Vector3 origScale = transform.localScale;

        LeanTween.move(this.gameObject, destination, landingSeconds).setEase(LeanTweenType.easeInOutSine).setDelay(delay);

        LeanTween.scale(gameObject, origScale * LandingScale, landingSeconds).setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(() =>
        {
            if (WillAutoDestroy)
            {
                Destroy(gameObject, GameConfig.instance.Board.FrogJumpIntoWaterSeconds);
            }
        });
    }

    /// <summary>
    /// Tutorial hop: localPos is passed to a world-space move after z is snapped, and the scale
    /// grows by LandingScale from its current value over FrogLandingSeconds, with no destroy
    /// afterward.
    /// </summary>
    public void FtueHop(Vector3 localPos)
    {
        PlayAnimation(BirdAnimations.Ftue);
        float time = GameConfig.instance.Board.FrogLandingSeconds;
        transform.position = new Vector3(transform.position.x, transform.position.y, localPos.z);

        LeanTween.cancel(this.gameObject);
        LeanTween.scale(gameObject, transform.localScale * LandingScale, time).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(this.gameObject, localPos, time).setEase(LeanTweenType.easeInQuad);
    }

    /// <summary>
    /// Put the bird on the hippo, because the board has spawned 
    /// </summary>
    /// <param name="destPosition"></param>
    public void FlyToHippo(Vector3 destPosition)
    {
        // The direction is set before the Reveal trigger so the reveal already uses it; the move
        // is local, relative to the hippo the frog is parented to.
        SetJumpDirection(transform.position.x > destPosition.x);
        PlayAnimation(BirdAnimations.Reveal);
        LeanTween.moveLocal(this.gameObject, destPosition,GameConfig.instance.Board.FrogLandingSeconds);
    }

    public void Startle()
    {
        //Ignore if I've already jumped off
        if (!_hasJumpedoffHippo)
        {
            PlayAnimation(BirdAnimations.Startle);
        }
    }

    public void OnHitWater()
    {
        // The splash uses the locator's x and z but WaterLevelY for y, so it sits on the water
        // line at any frog height; without a locator or a ParticleManager nothing is created.
        if (splashEffectLocator != null)
        {
            Vector3 locatorPos = splashEffectLocator.position;
            Vector3 effectPos = new Vector3(locatorPos.x, WaterLevelY, splashEffectLocator.position.z);

            if (ParticleManager.instance != null)
            {
                ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoFrogSplashEffect, effectPos);
            }
        }
    }
    
    public void OnExitWater()
    {
        // Same placement as OnHitWater, with the scene reveal effect in place of the splash.
        if (splashEffectLocator != null)
        {
            Vector3 locatorPos = splashEffectLocator.position;
            Vector3 effectPos = new Vector3(locatorPos.x, WaterLevelY, splashEffectLocator.position.z);

            if (ParticleManager.instance != null)
            {
                ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoFrogSceneRevealEffect, effectPos);
            }
        }
    }

    public void SetSadTexture()
    {
        // This changes sharedMaterial, so the sad texture shows on every object that uses the same
        // material asset, not only on this frog; renderers with the four listed names keep their
        // texture.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].name != "Shadow_Plane" && renderers[i].name != "heart_geo" && renderers[i].name != "Envelope" && renderers[i].name != "egg")
                {
                    renderers[i].sharedMaterial.SetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY, SadFrogTexture);
                }
            }
        }
    }

    public void SetSadMat()
    {
        // Unlike SetSadTexture, this also covers renderers named heart_geo, Envelope and egg; only
        // Shadow_Plane is skipped.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].name != "Shadow_Plane")
                {
                    renderers[i].material =  SadFrogMat;
                }
            }
        }
    }

    public void SetNormalMat()
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].name != "Shadow_Plane")
                {
                    renderers[i].material = FrogMat;
                }
            }
        }
    }

    private void onMovesPurchased(object param)
    {
        if (MyAnimator != null)
        {
            // The state is checked on layer 0 first, so frogs whose controller has no PlayOnAnim
            // ignore the event.
            if (MyAnimator.HasState(0, Animator.StringToHash("PlayOnAnim")))
            {
                MyAnimator.Play("PlayOnAnim");
            }
        }
    }

    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
    }

    private void OnDestroy()
    {
        // Releases what AssetLoader spawned under this frog before the object goes away.
        AssetLoader.DespawnAll(gameObject);
        LeanTween.cancel(gameObject);
    }
}
