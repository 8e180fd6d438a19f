using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class RocketBreakerModel : BlockModel {

    /// <summary>
    /// was this rocket triggered by a condition (such as covercannon destruction)
    /// </summary>
	bool _triggered; 

	public RocketBreakerModel() : base() { 
        _triggered = false;
		_pointValue = 300;
		Type = BlockTypes.ROCKET;
    }

    /// <summary>
    /// was this rocket triggered by a condition (such as covercannon destruction)
    /// </summary>
    public bool Triggered {
        get { return _triggered; }
        set { _triggered = value; }
    }

    /// <summary>
    /// Counting as a power-up puts the rocket in a moving container's primary target pool.
    /// </summary>
    public override bool IsPowerUp
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The rocket effect runs only on the breaking hit, with this rocket and its own colour. It is
    /// skipped with ignoreEffect or without a board and tile.
    /// </summary>
    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (base.Break(delay, ignoreEffect)) {
            if (MyBoardModel != null && MyTileModel != null) {
                if (!ignoreEffect) {
                    MyBoardModel.BreakRocket(MyTileModel, this, new List<BlockColors> { Color }, delay);
                }
            }
        }

        return Broken;
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<RocketBreakerModel>(ToJson());
    }
}
