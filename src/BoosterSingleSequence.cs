/*
 * Plays the booster sequence for a single target tile. Init stores the tile, derives the target
 * position and calls initAnimal, which calls start only when the map animal is found. start queues
 * the steps in an ActionSequence, and each step advances it with _actionSequence.Next, either at
 * once or after a delayed call. main spawns a charge effect at the target, and that effect stays
 * until jumpAway or OnDestroy removes it.
 */
using System.Collections.Generic;
using UnityEngine;

// Main sequence for showing Booster props moving across screen to board
public class BoosterSingleSequence : BoosterSequence
{
    private EffectController _chargeEffect;

    public void Init(TileView targetTile)
    {
        _targetTile = targetTile;
        setTargetPosition(targetTile.transform.position);
        initAnimal();
    }

    protected override void start()
    {
        // This must be set before boosterToAnimal runs, because the booster-to-animal effect is
        // parented to this icon.
        _boosterIcon = _inGameMenu.GetBoosterFXLoc(BoosterType.ROCKET, false);

        // Set sequence
        _actionSequence = new ActionSequence(new List<System.Action> { boosterToAnimal,
                                                                       anticipateJump,
                                                                       jumpTo,
                                                                       followThrough,
                                                                       celebrate,
                                                                       main,
                                                                       jumpAway,
                                                                       end });
        // Only the first step is started here; every later step schedules its own Next.
        _actionSequence.Next();
    }

    protected override void main()
    {
        _chargeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterSingleChargeEffect, _targetPosition, new Quaternion(), -1.0f);
        SoundManager.PlaySFX("singleblock_booster");
        // main advances at once, so jumpAway follows right away while the charge effect keeps
        // playing.
        _actionSequence.Next();
    }

    protected override void jumpAway()
    {
        // The base call starts the jump-away tweens and schedules the next step, so these sounds
        // and effects play as the jump begins.
        base.jumpAway();

        SoundManager.PlaySFX("cage_break");
        SoundManager.PlaySFX("rainbow_booster_jump");
        SoundManager.PlaySFX("singleblock_booster_out");
        ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterSingleLandEffect, _targetPosition, new Quaternion(), -1.0f);
        if (_chargeEffect != null)
        {
            Destroy(_chargeEffect.gameObject);
        }

        if (BoosterSprite != null)
        {
            BoosterSprite.gameObject.SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        // This covers a sequence destroyed before jumpAway ran, which would otherwise leave the
        // charge effect in the scene.
        if (_chargeEffect != null)
        {
            Destroy(_chargeEffect.gameObject);
        }

        base.OnDestroy();
    }
}
