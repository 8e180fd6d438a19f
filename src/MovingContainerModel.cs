/*
 * A container that can move itself. FindAndLockNewTarget collects candidate tiles, picks one at
 * random, mostly from tiles holding special or power-up blocks, and then removes itself from its
 * current tile. It next calls Lock with false and its lock type on that tile, and adds itself to
 * the target.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class MovingContainerModel : ContainerModel {
    //10% chance of secondary target being chosen
    const int SECONDARY_TARGET_CHANCE = 1; //(0-9)

    public MovingContainerModel() : base() {	
    }

    public TileModel FindAndLockNewTarget() {
        TileModel _nextTarget = null;
        if (MyBoardModel != null && MyTileModel != null) {
            List<TileModel> primary = new List<TileModel>();
            List<TileModel> secondary = new List<TileModel>();

            MyBoardModel.ForAllTiles((t) => {
                if (!t.InvisibleBrick) {
                    // Both coordinates must differ, which rules out every tile in the container's
                    // own row and column, not just its own tile.
                    if (t.X != X && t.Y != Y) {
                        if (t.SwappableBlock() != null) {
                            BlockModel _bm = t.SwappableBlock();
                            if (_bm.IsSpecialType || _bm.IsPowerUp) {
                                primary.Add(t);
                            } else if (_bm.Type == BlockTypes.MATCH) {
                                secondary.Add(t);
                            }
                        }
                    }
                }
            });

            List<TileModel> pool = null;
            int _num;
            // When both pools have tiles, a draw of 0 to 9 picks secondary only on 0 (below
            // SECONDARY_TARGET_CHANCE), which is one in ten, and picks primary on 1 to 9.
            if (primary.Count > 0 && secondary.Count > 0) {
                _num = Random.Range(0, 10);
                if (_num >= SECONDARY_TARGET_CHANCE && primary.Count > 0) {
                    pool = primary;
                } else if (_num < SECONDARY_TARGET_CHANCE && secondary.Count > 0) {
                    pool = secondary;
                }
            } else if (primary.Count > 0) {
                pool = primary;
            } else if (secondary.Count > 0) {
                pool = secondary;
            }

            if (pool != null) {
                _num = Random.Range(0, pool.Count);
                _nextTarget = pool[_num];

                // The container leaves and locks its old tile before it is added to the new one.
                MyTileModel.RemoveContainerBlock();
                MyTileModel.Lock(false, MyLockType);
                _nextTarget.AddBlock(this, false);
                
                Log.Debug(this, "Picked a target to lock: " + _nextTarget.ToString());
            } else {
                Log.Error(this, "Empty target pool for moving container at " + MyTileModel.ToString());
            }
        }
        return _nextTarget;
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<MovingContainerModel>(ToJson());
    }
}
