/*
 * Models a pie block that ordinary Break calls cannot destroy. Each new color passed to
 * BreakForColor removes one break. When breaks reach zero, the pie is marked broken, reported to
 * the board and queued in the board's BreakAllPieceQueue. ExplodeEvent then removes it from its
 * tile, starts the board's pie blast and calls registered explode handlers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColoredPieModel : LayeredBlockModel
{
    public const int MAX_SLICES = 6;
    public const int MIN_SLICES = 3;

    public delegate void ExplodeHandler();

    /// <summary>
    /// Starts with the empty die handler, so the event has a handler even before anyone registers.
    /// </summary>
    private event ExplodeHandler _explodeEvent = die;

    public List<BlockColors> FilledColors;

    private Vector2Int _lastBreakSource;

    public ColoredPieModel() : base()
    {
        _lastBreakSource = Vector2Int.zero;
        _pointValue = 2000;
    }

	/// <summary>
	/// Sets _type directly, so no ChangeTypeEvent fires. Only this constructor creates
	/// FilledColors, and while that list is null, BreakForColor accepts nothing.
	/// </summary>
	public ColoredPieModel (int breaks) : base()
	{
		_lastBreakSource = Vector2Int.zero;
		TileLayer = 6;
		Swappable = false;
		Matchable = false;
		Color = BlockColors.NONE;
        _type = BlockTypes.COLORED_PIE;
		Broken = false;
		Breaks = breaks;
		FilledColors = new List<BlockColors>();
        _pointValue = 2000;
	}

    /// <summary>
    /// Removing before adding means registering the same handler twice still leaves one copy.
    /// </summary>
    public void RegisterForExplodeEvent(ExplodeHandler handler)
    {
        _explodeEvent -= handler;
        _explodeEvent += handler;
    }

    public void UnregisterForExplodeEvent(ExplodeHandler handler)
    {
        _explodeEvent -= handler;
    }

    /// <summary>
    /// Always false and does nothing, so bombs and line breakers that call Break leave the pie
    /// untouched; only BreakForColor advances it.
    /// </summary>
    public override bool Break(float delay = 0F, bool ignoreEffect = false)
    {
        return false;
    }

    public void ExplodeEvent()
    {
        if (MyBoardModel != null && MyTileModel != null)
        {
            MyTileModel.RemoveStationaryBlock();
            MyBoardModel.BreakColorPie(MyTileModel, GameConfig.instance.Board.ColorPieBuildupDuration, GameConfig.instance.Board.DoubleRainbowCascadeMultiplier, this);
        }

        _explodeEvent?.Invoke();
    }

    /// <summary>
    /// Returns the source of the latest accepted color, or zero before any color was accepted.
    /// </summary>
    public Vector2Int GetLasBreakSource()
    {
        return _lastBreakSource;
    }

    /// <summary>
    /// Accepts each color once. For example, with 3 breaks, red, blue, red and green give 2, 1, no
    /// change and 0. Only green returns true, but BreakEvent fires for each of the three accepted
    /// colors.
    /// </summary>
    public bool BreakForColor(BlockColors color, Vector2Int source = default(Vector2Int), float delay = 0F)
    {
        bool breaka = false;

        if (FilledColors != null && !FilledColors.Contains(color) && !Broken && Breaks > 0)
        {
            FilledColors.Add(color);
            _lastBreakSource = source;
            Breaks--;
            if (Breaks == 0)
            {
                Broken = true;
                breaka = true;

                // The board is notified and the pie queued only when both links are set; Broken is
                // set either way.
                if (MyBoardModel != null && MyTileModel != null)
                {
                    MyBoardModel.BreakBlockEvent(this, false, delay);
                    MyBoardModel.BreakAllPieceQueue.Add(this);
                }
            }
            breakEvent(delay);
        }

        return breaka;
    }

    /// <summary>
    /// A fixed name, so the color-and-type rules of the base ToString do not apply.
    /// </summary>
    public override string ToString()
    {
        return "colored_pie";
    }

	public override string ShortName()
	{
        return ToString();
	}

    public override BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<ColoredPieModel>(json);
    }

    private static void die() { }
}
