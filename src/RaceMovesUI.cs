using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shows the swaps left before the rival moves. A sleeping hare shows one Z per remaining move, and
/// an awake hare shows once none remain.
/// </summary>
public class RaceMovesUI : MonoBehaviour
{
    public Image SleepingHare;
    public Image ReadyHare;
    public List<GameObject> Zs;

    public void Init()
    {
        UpdateUI();
        WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, UpdateUI);
        // After 1.5 seconds it grows from a tenth of full size to full size over half a second.
        // The tween is tied to this object, so OnDestroy can cancel it.
        LeanTween.delayedCall(this.gameObject, 1.5f, () =>
        {
            this.gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            this.gameObject.SetActive(true);
            LeanTween.scale(this.gameObject, Vector3.one, 0.5f);
        });
    }

    public void UpdateUI(object param = null)
    {
        if (BoardUtil.BoardModel != null)
        {
            // We need to subtract one from all these, because at this point in the game's update
            // loop, the "move" was already processed by the board model, and the remaining
            // move count already decremented. Therefore, to show what the remaining swaps will be
            // after the current move is completed, we need the swap count to be one less.
            int remainingMoves = BoardUtil.BoardModel.GetSwapsUntilRivalMove() - 1;

            if (BoardUtil.BoardModel.IsInExtraMovesMode)
            {
                // In extra-moves mode, the extra move count replaces the rival countdown.
                remainingMoves = BoardUtil.BoardModel.ExtraMoveCount - 1;
            }

            // Only disable the sleeping hare if it's the rival's turn after the last move is done.
            // Otherwise, we want the hare's eyes to remain closed while the player has no moves
            // left.
            if (remainingMoves <= 0)
            {
                if (SleepingHare != null && ReadyHare != null)
                {
                    SleepingHare.gameObject.SetActive(false);
                    ReadyHare.gameObject.SetActive(true);
                }
            }
            else
            {
                if (SleepingHare != null && ReadyHare != null)
                {
                    SleepingHare.gameObject.SetActive(true);
                    ReadyHare.gameObject.SetActive(false);
                    SetZs(remainingMoves);
                }
            }
        }
    }

    public void SetZs(int count)
    {
        if (Zs != null)
        {
            for (int i = 0; i < Zs.Count; i++)
            {
                Zs[i].SetActive(false);
            }

            // A count larger than the number of Zs leaves all of them hidden. Zs light from the
            // end of the list backwards: with 5 Zs and a count of 2, indices 4 and 3 show.
            if (count <= Zs.Count)
            {
                for (int i = 0; i < count; i++)
                {
                    Zs[Zs.Count - 1 - i].SetActive(true);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the handler that Init registered.
        WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, UpdateUI);
        LeanTween.cancel(this.gameObject);
    }
}
