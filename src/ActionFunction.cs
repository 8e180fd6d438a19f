using System;

/// <summary>
/// To faciliate quick setup of FSM actions that don't warrant an action of their own.
/// </summary>
public class ActionFunction : FSMBase
{
    private Action _function;

    public ActionFunction(Action func)
    {
        _function = func;
    }

    public override void OnEnter()
    {
        if (_function != null)
        {
            _function();
        }

        // The state exits right after the function, so the function must not rely on the state
        // staying active.
        ExitState();
    }
}
