/*
 * Applies the tutorial input limits once, at Start, to the FTUEObject on the same GameObject. The
 * BoardInputSetting picks whether the allowed cells come from its hint, come from
 * CustomAllowedMoveablePieces, or are left open. A booster is granted separately when
 * IsAllowingBooster is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class FTUEAllowInput : MonoBehaviour
{
	public enum BoardInputSetting
	{
		AllowOnlyActiveHint = 0,
		AllowCustomMoveSet,
		AllowAnyMove
	}

	public BoardInputSetting GameBoardInputSetting;
	public bool IsAllowingBooster;
	public BoosterType AllowedBooster;
	public List<Vector2Int> CustomAllowedMoveablePieces;

	private FTUEObject _associatedFtue;

	void Start()
	{
		_associatedFtue = GetComponent<FTUEObject>();
		Assert.That(_associatedFtue != null, "Force coaching was not set up correctly, needs to be on a ftue object");

		if (_associatedFtue != null)
		{
			switch (GameBoardInputSetting)
			{
			case BoardInputSetting.AllowOnlyActiveHint:
				SetFromHintContext(_associatedFtue.HintContext);
				break;
			case BoardInputSetting.AllowCustomMoveSet:
				// A null list makes no call at all, so board input stays as it already was.
				if (CustomAllowedMoveablePieces != null)
				{
					_associatedFtue.AllowBoardInput(CustomAllowedMoveablePieces);
				}
				break;
			case BoardInputSetting.AllowAnyMove:
				_associatedFtue.AllowBoardInput(null);
				break;
			default:
				Log.Error(this, "Unhandled case: " + GameBoardInputSetting);
				break;
			}

			if (IsAllowingBooster)
			{
				_associatedFtue.AllowBoosterInput(AllowedBooster);
			}
		}
	}

	/// <summary>
	/// Needs Start to have set _associatedFtue first. A null hint makes no call; otherwise the
	/// hint's source and destination become the only two allowed cells.
	/// </summary>
	public void SetFromHintContext(Hint hint)
	{
		if (hint != null)
		{
			var allowedPieces = new List<Vector2Int>(2)
			{
				new Vector2Int(hint.SourceX, hint.SourceY),
				new Vector2Int(hint.DestinationX, hint.DestinationY)
			};

			_associatedFtue.AllowBoardInput(allowedPieces);
		}
	}
}
