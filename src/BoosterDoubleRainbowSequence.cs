/*
 * Plays the rainbow-on-rainbow booster as a chain of steps. Init records the target tile and its
 * position, then sets up the animal. start builds an ActionSequence of eight steps and runs the
 * first, and each step calls Next to hand on to the one after it. main is the step where the
 * explosion effect appears at the target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rainbow booster used on a rainbow piece: the animal jumps onto it and the whole board
/// explodes from there.
/// </summary>
public class BoosterDoubleRainbowSequence : BoosterSequence
{
    public void Init(TileView targetTile)
    {
        _targetTile = targetTile;
        setTargetPosition(targetTile.transform.position);
        initAnimal();
    }

    protected override void start()
    {
        _boosterIcon = _inGameMenu.GetBoosterFXLoc(BoosterType.RAINBOW, false);
        _actionSequence = new ActionSequence(new List<System.Action> { boosterToAnimal,
                                                                       anticipateJump,
                                                                       jumpTo,
                                                                       followThrough,
                                                                       celebrate,
                                                                       main,
                                                                       jumpAway,
                                                                       end });
        _actionSequence.Next();
    }

    protected override void main()
    {
        ParticleManager.instance.CreateEffect(ParticleManager.instance.DoubleRainbowExplodeEffect, _targetPosition);
        SoundManager.PlaySFX("rainbow_booster_jump");
        // Without this Next the chain would stop at main, and jumpAway and end would never run.
        _actionSequence.Next();
    }

    protected override void end()
    {
        base.end();
        Destroy(gameObject);
    }
}
