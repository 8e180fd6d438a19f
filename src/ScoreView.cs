using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score panel: the score (or, on an infinite path, the steps walked), a fill bar towards the
/// top score, and the stars won. A star reached is queued and lit by ActivateQueuedStarRewards.
/// </summary>
public class ScoreView : MonoBehaviour
{
    /// <summary>
    /// Seconds between two stars lighting up.
    /// </summary>
    public const float STAR_DELAY = 0.5f;

    public Text ScoreLabel;
    public Image FillBar;
    public GameObject[] Stars;

    private ScoreModel _scoreModel;
    private List<int> _queuedStars = new List<int>();

    public void InitFromScoreModel(ScoreModel scoreModel)
    {
        _scoreModel = scoreModel;
        _scoreModel.RegisterForScoreChangedEvent(onScoreChanged);
        _scoreModel.RegisterForHitBenchmarkScoreEvent(onHitBenchmark);
        _scoreModel.RegisterForLostBenchmarkScoreEvent(onLostBenchmark);
        setText(_scoreModel.Score);
        updateFill();
    }

    public void InitFromInfinitePathTracker(InfinitePathTracker tracker)
    {
        tracker.StepTakenEvent.Register(setText);
        setText(tracker.StepsTaken);
    }

    /// <summary>
    /// Lights the stars won since the last call; returns how long that takes.
    /// </summary>
    public float ActivateQueuedStarRewards()
    {
        float delay = 0f;
        for (int i = 0; i < _queuedStars.Count; i++)
        {
            GameObject star = starAt(_queuedStars[i]);
            if (star != null)
            {
                LeanTween.delayedCall(gameObject, delay, () => star.SetActive(true));
                delay += STAR_DELAY;
            }
        }
        _queuedStars.Clear();
        return delay;
    }

    private void OnDestroy()
    {
        if (_scoreModel != null)
        {
            _scoreModel.UnregisterForScoreChangedEvent(onScoreChanged);
            _scoreModel.UnregisterForHitBenchmarkScoreEvent(onHitBenchmark);
            _scoreModel.UnregisterForLostBenchmarkScoreEvent(onLostBenchmark);
        }
    }

    private void onScoreChanged(int oldScore, int newScore, float delay)
    {
        setText(newScore);
        updateFill();
    }

    private void onHitBenchmark(int rank, float delay)
    {
        _queuedStars.Add(rank);
    }

    private void onLostBenchmark(int rank)
    {
        _queuedStars.Remove(rank);
        GameObject star = starAt(rank);
        if (star != null)
        {
            star.SetActive(false);
        }
    }

    private void setText(int value)
    {
        if (ScoreLabel != null)
        {
            ScoreLabel.text = value.ToString("N0");
        }
    }

    private void updateFill()
    {
        if (FillBar != null && _scoreModel != null)
        {
            FillBar.fillAmount = _scoreModel.CurrentPercent;
        }
    }

    private GameObject starAt(int rank)
    {
        return Stars != null && rank >= 0 && rank < Stars.Length ? Stars[rank] : null;
    }
}
