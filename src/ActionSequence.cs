using System;
using System.Collections.Generic;

/// <summary>
/// Runs a list of steps one at a time: each Next runs the following step. A step that should be
/// followed calls Next itself, at once or later.
/// </summary>
public class ActionSequence
{
    private List<Action> _steps;
    private int _index;

    public ActionSequence(List<Action> steps)
    {
        _steps = steps;
        _index = 0;
    }

    /// <summary>
    /// Does nothing once every step has run.
    /// </summary>
    public void Next()
    {
        if (_steps != null && _index < _steps.Count)
        {
            Action step = _steps[_index];
            _index++;
            step();
        }
    }
}
