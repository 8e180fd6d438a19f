using System;
using UnityEngine;

/// <summary>
/// The cover over the board: it fades away to reveal the board when a level starts, and fades back
/// in when the level ends.
/// </summary>
public class BoardRevealEffect : MonoBehaviour
{
    private static BoardRevealEffect _instance;

    public float Duration = 0.5f;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static void DoReveal()
    {
        if (_instance != null)
        {
            LeanTween.alpha(_instance.gameObject, 0f, _instance.Duration);
        }
    }

    /// <summary>
    /// onCovered runs once the board is hidden, at once when there is no cover.
    /// </summary>
    public static void DoCover(Action onCovered)
    {
        if (_instance != null)
        {
            LeanTween.alpha(_instance.gameObject, 1f, _instance.Duration).setOnComplete(onCovered);
        }
        else if (onCovered != null)
        {
            onCovered();
        }
    }
}
