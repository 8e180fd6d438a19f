using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The FTUEScrim is used to darken a swath of the screen
/// It can either be
///-set to a section on the screen, which is a fixed width. width and height of the Scrim masking feature.  Sizes relative to orthographic size of Tilemask camera
///-set relative to the game board, which dynamically scrimms things out
///
/// To get the ftue scrim size correct, edit Tilemask prefab's camera, and look at the width.  Then, set the size of the scrim settings.
/// </summary>
public class FTUEScrim : MonoBehaviour
{
	public enum ScrimSetting
	{
		ScrimActiveHint,
		ScrimCustomMask,
	}

	public ScrimSetting MyScrimSetting = ScrimSetting.ScrimActiveHint;
	// if we are not linked to hint, do this. CAN BE NULL!
	public RectTransform Rect1;
	public RectTransform Rect2;
	public ForegroundManipulator.MoveableTutorialItem ForegroundItem;
	public List<Vector2Int> CustomMaskCoordinates1 = new List<Vector2Int>();
	public List<Vector2Int> CustomMaskCoordinates2 = new List<Vector2Int>();

	private FTUEObject _associatedFtue;
	private Scrim _scrim;

	// if we are linked to hint, set FTUEScrim to the hint context when ALIgned based on FTUE Context
	// We only track the hint from the associated FTUE element when using the setting.
	private Hint _hintContext;
	
	private void Start()
	{
		_scrim = GetComponent<Scrim>();
		_associatedFtue = Util.FindComponentInParents<FTUEObject>(gameObject);
		Assert.That(_associatedFtue != null, "FTUEScrim was not set up correctly, needs to be on a ftue object");
		if (_associatedFtue != null)
		{
			_associatedFtue.OrientationChangedEvent.Register(OnOrientationChanged);
			_associatedFtue.TutorialEndedEvent.Register(OnTutorialEnded);
			if (MyScrimSetting == ScrimSetting.ScrimActiveHint)
			{
				_hintContext = _associatedFtue.HintContext;
				if (_hintContext != null)
				{
					SetScrimToHint(_hintContext);
				}
			}
			else
			{
				SetScrimToCustomCoordinates();
				if (ForegroundItem != ForegroundManipulator.MoveableTutorialItem.Invalid)
				{
					// Only the custom-mask setting brings ForegroundItem forward, and it does so
					// after the mask is shown.
					_associatedFtue.MoveItemToForeground(ForegroundItem);
				}
			}
		}
		else
		{
			// Without an FTUEObject the scrim gets no events or fade time, so it is turned off.
			gameObject.SetActive(false);
		}
	}

	private void OnTutorialEnded(float fadeSeconds)
	{
		if (_scrim != null)
		{
			// Fades the mask out over the time passed to FTUEObject.TutorialEnded.
			_scrim.HideMask(fadeSeconds);
		}
	}
	
	private void OnDestroy()
	{
		if (_associatedFtue != null)
		{
			if (_associatedFtue.OrientationChangedEvent != null)
			{
				_associatedFtue.OrientationChangedEvent.UnRegister(OnOrientationChanged);
			}
			if (_associatedFtue.TutorialEndedEvent != null)
			{
				_associatedFtue.TutorialEndedEvent.UnRegister(OnTutorialEnded);
			}
		}
	}

	private void OnOrientationChanged(bool isPortrait)
	{
		// A hint-based scrim with no hint falls back to the custom coordinates when the
		// orientation changes.
		if (MyScrimSetting == ScrimSetting.ScrimActiveHint && _hintContext != null)
		{
			SetScrimToHint(_hintContext);
		}
		else if(_associatedFtue != null)
		{
			SetScrimToCustomCoordinates();
		}
	}

	private void SetScrimToCustomCoordinates()
	{
		if (_scrim != null)
		{
			if (CustomMaskCoordinates1.Count > 0 || CustomMaskCoordinates2.Count > 0)
			{
				Scrim.ScrimMask maskToShow = MapCoordinatesToScrimMask(CustomMaskCoordinates1, CustomMaskCoordinates2); 
				_scrim.ShowMaskFromTileMask(maskToShow, _associatedFtue.FadeInSeconds);
			}
			else
			{
				// With no custom tiles, an empty mask goes through ShowMask rather than the
				// tile-mask path.
				_scrim.ShowMask(new Scrim.ScrimMask(), _associatedFtue.FadeInSeconds);
			}
		}
	}
	
	/// <summary>
	/// Bootstrap a) the hint and b) the ftue to figure out the scrim.  Hint must be notified.
	/// </summary>
	private void SetScrimToHint(Hint hint)
	{
		if (_associatedFtue != null && _scrim != null)
		{
			Scrim.ScrimMask scrimMask = MapHintToScrimMask(hint);
			_scrim.ShowMaskFromTileMask(scrimMask, _associatedFtue.FadeInSeconds);
		}
	}

	/// <summary>
	/// Use the width of the tilemask cameras width, and assume its an orthographic camera.
	/// This means that the width will not be dependent on the aspect ratio, just the golden super width.
	/// </summary>
	private static Scrim.ScrimMask MapHintToScrimMask(Hint hint)
	{

		bool convertCoordsToFinalRect = true;


		// if no overrides, use Hint to get our scrim.
		Scrim.ScrimMask scrimMask = new Scrim.ScrimMask();

		if (convertCoordsToFinalRect)
		{
			HashSet<Vector2Int> coords = new HashSet<Vector2Int>(hint.HighlightCoordinates);
			// The source tile joins the highlighted tiles, and the HashSet drops it if it is
			// already there. RectangleSolver then covers the set with one or two rectangles.
			coords.Add(new Vector2Int(hint.SourceX, hint.SourceY));
			RectangleSolver.RectangleSolverResult res = RectangleSolver.Solve(coords);
			bool isTwoRect = res.HasSecondRect;
			if (isTwoRect)
			{
				scrimMask = new Scrim.ScrimMask()
				{
					HasSecondRect = true,
					Left1 = res.Rect1.BottomLeft.x,
					Right1 = res.Rect1.TopRight.x,
					Bottom1 = res.Rect1.BottomLeft.y,
					Top1 = res.Rect1.TopRight.y,
					
					Left2 = res.Rect2.BottomLeft.x,
					Right2 = res.Rect2.TopRight.x,
					Bottom2 = res.Rect2.BottomLeft.y,
					Top2 = res.Rect2.TopRight.y,
				};
			}
			else
			{
				scrimMask = new Scrim.ScrimMask()
				{
					HasSecondRect = false,
					Left1 = res.Rect1.BottomLeft.x,
					Right1 = res.Rect1.TopRight.x,
					Bottom1 = res.Rect1.BottomLeft.y,
					Top1 = res.Rect1.TopRight.y,
				};	
			}
		}
		return scrimMask;
	}

	/// <summary>
	/// Map RectTransforms to Scrim settings.  This is very naive.  Note: MIN and MAX are determined by a) anchor positions and b) right, left, up, down margins.
	/// With the way the tilemask is set up, the margins are both fixed.
	/// </summary>
	private Scrim.ScrimMask MapRectTransformsToScrimMask(RectTransform rect1, RectTransform rect2)
	{
		Scrim.ScrimMask mask = new Scrim.ScrimMask();
		if (rect1 != null)
		{
			if (rect2 != null)
			{
				mask = new Scrim.ScrimMask();
				mask.HasSecondRect = true;
				// Each edge is the world position plus the local rect's min or max. Rect2 is used
				// only when Rect1 is set.
				mask.Left1 = rect1.position.x + rect1.rect.xMin;
				mask.Right1 = rect1.position.x + rect1.rect.xMax;
				mask.Bottom1 = rect1.position.y + rect1.rect.yMin;
				mask.Top1 = rect1.position.y + rect1.rect.yMax;
				
				mask.Left2 = rect2.position.x + rect2.rect.xMin;
				mask.Right2 = rect2.position.x + rect2.rect.xMax;
				mask.Bottom2 = rect2.position.y + rect2.rect.yMin;
				mask.Top2 = rect2.position.y + rect2.rect.yMax;
			}
			else
			{
				mask = new Scrim.ScrimMask();
				mask.HasSecondRect = false;
				mask.Left1 = rect1.position.x + rect1.rect.xMin;
				mask.Right1 = rect1.position.x + rect1.rect.xMax;
				mask.Bottom1 = rect1.position.y + rect1.rect.yMin;
				mask.Top1 = rect1.position.y + rect1.rect.yMax;
			}
		}
		return mask;
	}

	private Scrim.ScrimMask MapCoordinatesToScrimMask(List<Vector2Int> mask1, List<Vector2Int> mask2)
    {
		Scrim.ScrimMask scrimMask = new Scrim.ScrimMask();
		// If only the second list has tiles, the first rectangle is the all-zero Rect.
		Rect rect1 = FitRectToCoordinates(mask1);

		if (mask2.Count > 0) 
		{
			Rect rect2 = FitRectToCoordinates(mask2);
			scrimMask = new Scrim.ScrimMask();
			scrimMask.HasSecondRect = true;
			scrimMask.Left1 = rect1.x;
			// Right and Top take the largest tile x and y from FitRectToCoordinates, so every
			// bound of the mask is a tile coordinate.
			scrimMask.Right1 = rect1.width;
			scrimMask.Bottom1 = rect1.y;
			scrimMask.Top1 = rect1.height;
			
			scrimMask.Left2 = rect2.x;
			scrimMask.Right2 = rect2.width;
			scrimMask.Bottom2 = rect2.y;
			scrimMask.Top2 = rect2.height;
		} else 
		{ 
			scrimMask = new Scrim.ScrimMask();
			scrimMask.HasSecondRect = false;
			scrimMask.Left1 = rect1.x;
			scrimMask.Right1 = rect1.width;
			scrimMask.Bottom1 = rect1.y;
			scrimMask.Top1 = rect1.height;
		}
		return scrimMask;
    }
	
	/// <summary>
	/// Despite the Rect type, width and height hold the largest x and y, not sizes. For example,
	/// (2,3) and (4,1) give x 2, y 1, width 4, height 3. An empty list gives an all-zero Rect.
	/// </summary>
	private Rect FitRectToCoordinates(List<Vector2Int> mask)
	{
		Rect uvRect = new Rect();
		if (mask.Count > 0) {
			uvRect = new Rect(mask[0].x, mask[0].y, mask[0].x, mask[0].y);
			for (int i = 1; i < mask.Count; i++) {
				Vector2Int item = mask[i];
				if (item.x < uvRect.x) {
					uvRect.x = item.x;
				}
				if (item.y < uvRect.y) {
					uvRect.y = item.y;
				}
				if (item.x > uvRect.width) {
					uvRect.width = item.x;
				}
				
				if (item.y > uvRect.height) {
					uvRect.height = item.y;
				}
			}
		}
        return uvRect;
    }
}
