using UnityEngine;

/// <summary>
/// Turns the player's input into board swaps. A swap is cached when asked for and made on the next
/// Update while swapping is allowed; once the game is over (the win fanfare's bonus moves, which
/// leave the board awaiting a move between rounds) a swap is dropped, as the moves are the fanfare's.
/// </summary>
public class SwapController : MonoBehaviour
{
    /// <summary>
    /// Whether the board takes swaps at all; the board turns it on while it awaits a move.
    /// </summary>
    public static bool CanSwap;

    private bool _hasCachedSwap;
    private int _x1;
    private int _y1;
    private int _x2;
    private int _y2;

    public virtual void Update()
    {
        tryCachedSwap();
    }

    /// <summary>
    /// Replaces any swap still waiting.
    /// </summary>
    public void CacheSwap(int x1, int y1, int x2, int y2)
    {
        _hasCachedSwap = true;
        _x1 = x1;
        _y1 = y1;
        _x2 = x2;
        _y2 = y2;
    }

    protected void tryCachedSwap()
    {
        if (_hasCachedSwap && BoardUtil.BoardModel != null && BoardUtil.BoardModel.TopState == BoardModel.TopBoardState.GAMEOVER)
        {
            _hasCachedSwap = false;
        }
        if (_hasCachedSwap && CanSwap && BoardUtil.BoardModel != null)
        {
            _hasCachedSwap = false;
            BoardUtil.BoardModel.Swap(_x1, _y1, _x2, _y2);
        }
    }
}
