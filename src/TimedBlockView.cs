/*
 * Shows a timed block's tick count in TimerText. Subclasses hold the model through TimedModel and
 * SetModel, and RegisterForEvents ties DrawTimerNumber to MyTimedBlock's timer ticks.
 */
using UnityEngine;

/// <summary>
/// Base view of a timed block: it shows the moves left on its timer and redraws them on every tick.
/// </summary>
public abstract class TimedBlockView : BlockView
{
    public TextMesh TimerText;

    protected TimedBlockModel MyTimedBlock;

    protected abstract TimedBlockModel TimedModel { get; }

    protected abstract void SetModel(TimedBlockModel tbm);

    public override BlockModel Model
    {
        get { return TimedModel; }
        // A model that is not a TimedBlockModel reaches SetModel as null.
        set { SetModel(value as TimedBlockModel); }
    }

    public override void RegisterForEvents()
    {
        base.RegisterForEvents();
        if (MyTimedBlock != null)
        {
            // Removing the handler first keeps a repeated RegisterForEvents from subscribing it
            // twice.
            MyTimedBlock.UnregisterForTimerTick(DrawTimerNumber);
            MyTimedBlock.RegisterForTimerTick(DrawTimerNumber);
        }
    }

    public override void UnregisterForEvents()
    {
        base.UnregisterForEvents();
        if (MyTimedBlock != null)
        {
            MyTimedBlock.UnregisterForTimerTick(DrawTimerNumber);
        }
    }

    public void DrawTimerNumber()
    {
        // With no text mesh or no timed model, nothing is drawn.
        if (TimerText != null && MyTimedBlock != null)
        {
            TimerText.text = MyTimedBlock.GetTimerTickCount().ToString();
        }
    }
}
