using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cross booster: the animal jumps onto the chosen tile and its row and column light up while
/// the board clears them.
/// </summary>
public class BoosterCrossSequence : BoosterSequence
{
    private List<TileModel> _affectedTiles;

    /// <summary>
    /// Call after creation. The bounds are the board's active area; the sequence runs only if
    /// initAnimal finds the map animal.
    /// </summary>
    public void Init(TileView targetTile, int minX, int minY, int maxX, int maxY, List<TileModel> affectedTiles)
    {
        _targetTile = targetTile;
        _affectedTiles = affectedTiles;
        setTargetPosition(targetTile.transform.position);
        initAnimal();
    }

    protected override void start()
    {
        _boosterIcon = _inGameMenu.GetBoosterFXLoc(BoosterType.CROSS, false);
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

    /// <summary>
    /// One effect on each tile of the cross, spreading out from the target tile.
    /// </summary>
    protected override void main()
    {
        float cascadeDelay = GameConfig.instance.Board.BoosterCrossCascadeDelay;
        if (_affectedTiles != null && BoardUtil.BoardView != null && _targetTile != null)
        {
            for (int i = 0; i < _affectedTiles.Count; i++)
            {
                TileModel tile = _affectedTiles[i];
                TileView view = tile != null ? BoardUtil.BoardView.GetTile(tile.X, tile.Y) : null;
                if (view != null)
                {
                    float distance = Mathf.Abs(tile.X - _targetTile.X) + Mathf.Abs(tile.Y - _targetTile.Y);
                    Vector3 position = view.transform.position;
                    LeanTween.delayedCall(gameObject, distance * cascadeDelay, () =>
                    {
                        ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterCrossTileEffect, position);
                    });
                }
            }
        }
        SoundManager.PlaySFX("cross_booster");
        _actionSequence.Next();
    }

    protected override void end()
    {
        base.end();
        Destroy(gameObject);
    }
}
