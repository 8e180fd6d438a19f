/*
 * Keeps the running score for a board. Every block break the board reports becomes points, and
 * each change is announced to listeners along with any benchmark thresholds crossed in either
 * direction. The progress fraction is measured against the third benchmark. Only AddPoints raises
 * events and updates the percent; setting Score directly does neither.
 */
using System;

public class ScoreModel
{
  public delegate void ScoreChangedEventHandler(int oldScore, int newScore, float delay);

  public delegate void HitBenchmarkScoreEventHandler(int rank, float delay);

  public delegate void LostBenchmarkScoreEventHandler(int rank);

  /// <summary>
  /// While true, AddPoints discards every amount, so block breaks leave the score unchanged.
  /// </summary>
  public bool SkippedCascade = false;
  private int _score = 0;
  private int[] _benchmarkScores = new int[0];
  private float _currentPercent = 0.0f;
  private BoardModel _boardModelRef;

  private event ScoreModel.ScoreChangedEventHandler _scoreChangedEvent = (a, b, c) => { };

  private event ScoreModel.HitBenchmarkScoreEventHandler _hitBenchmarkScoreEvent = (a, b) => { };

  private event ScoreModel.LostBenchmarkScoreEventHandler _lostBenchmarkScoreEvent = (a) => { };

  public ScoreModel(InGameModel igm, int[] benchmarks = null)
  {
    this._boardModelRef = igm.MyBoardModel;
    this._boardModelRef.RegisterForBlockBreakEvent(new BoardModel.BlockBreakEventHandler(this.OnBlockBreak));
    if (benchmarks != null)
      this.BenchmarkScores = benchmarks;
    else
      this.BenchmarkScores = new int[3]{ 1000, 2000, 3000 };
  }

  public void RegisterForScoreChangedEvent(ScoreModel.ScoreChangedEventHandler handler)
  {
    this._scoreChangedEvent += handler;
  }

  public void UnregisterForScoreChangedEvent(ScoreModel.ScoreChangedEventHandler handler)
  {
    this._scoreChangedEvent -= handler;
  }

  public void RegisterForHitBenchmarkScoreEvent(ScoreModel.HitBenchmarkScoreEventHandler handler)
  {
    this._hitBenchmarkScoreEvent += handler;
  }

  public void UnregisterForHitBenchmarkScoreEvent(ScoreModel.HitBenchmarkScoreEventHandler handler)
  {
    this._hitBenchmarkScoreEvent -= handler;
  }

  public void RegisterForLostBenchmarkScoreEvent(ScoreModel.LostBenchmarkScoreEventHandler handler)
  {
    this._lostBenchmarkScoreEvent += handler;
  }

  public void UnregisterForLostBenchmarkScoreEvent(ScoreModel.LostBenchmarkScoreEventHandler handler)
  {
    this._lostBenchmarkScoreEvent -= handler;
  }

  public int Score
  {
    get
    {
      return this._score;
    }
    set
    {
      this._score = value;
    }
  }

  public float CurrentPercent
  {
    get
    {
      return this._currentPercent;
    }
    set
    {
      this._currentPercent = value;
    }
  }

  public int[] BenchmarkScores
  {
    get
    {
      return this._benchmarkScores;
    }
    set
    {
      this._benchmarkScores = value;
    }
  }

  /// <summary>
  /// Points the model at another board and subscribes to its block breaks; any earlier subscription
  /// is left as it is.
  /// </summary>
  public void ReRegister(BoardModel bm)
  {
    this._boardModelRef = bm;
    this._boardModelRef.RegisterForBlockBreakEvent(new BoardModel.BlockBreakEventHandler(this.OnBlockBreak));
  }

  public void SetPercentComplete()
  {
    // Needs at least three benchmarks; with fewer, CurrentPercent keeps its previous value.
    if (this._benchmarkScores == null || this._benchmarkScores.Length < 3)
      return;
    // With the default benchmarks {1000, 2000, 3000}, a score of 1500 gives 0.5, and 4200 gives
    // 1.4, which is then capped to 1.
    this._currentPercent = (float) this._score / (float) this._benchmarkScores[2];
    if ((double) this._currentPercent <= 1.0)
      return;
    this._currentPercent = 1f;
  }

  public void AddPoints(int numPoints, float delay = 0.0f)
  {
    if (this.SkippedCascade)
      return;
    int score = this.Score;
    this.Score = score + numPoints;
    this.SetPercentComplete();
    // Listeners get the old and new scores after CurrentPercent has already been updated.
    this._scoreChangedEvent(score, this._score, delay);
    for (int index = 0; index < this._benchmarkScores.Length; ++index)
    {
      // Hit fires only when the old score was below a benchmark and the new one reaches it: for
      // example, 900 plus 200 with benchmark 1000 hits index 0. A negative amount that drops below
      // a benchmark fires lost instead, and a single call can cross several benchmarks.
      if (score < this._benchmarkScores[index] && this._score >= this._benchmarkScores[index])
        this._hitBenchmarkScoreEvent(index, delay);
      else if (score >= this._benchmarkScores[index] && this._score < this._benchmarkScores[index])
        this._lostBenchmarkScoreEvent(index);
    }
  }

  public void OnBlockBreak(TileModel tm, BlockModel bm, bool ignoreEffect, float delay = 0.0f)
  {
    // Rainbow blocks score a fixed 5000, other blocks score their own Points, and a null block
    // scores 100.
    if (bm != null)
    {
      if (bm.Type == BlockTypes.RAINBOW)
        this.AddPoints(5000, delay);
      else
        this.AddPoints(bm.Points, delay);
    }
    else
      this.AddPoints(100, delay);
  }
}
