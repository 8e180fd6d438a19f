/*
 * Exits once the summed Time.deltaTime reaches the delay; a delay of zero or below exits on the
 * first update.
 */
using UnityEngine;

public class ActionDelay : FSMBase
{
    private float _time;
    private float _delay;

    public ActionDelay(float delay)
    {
        _time = 0f;
        _delay = delay;
    }

    public override void OnUpdate()
    {
        _time += Time.deltaTime;
        if (_time >= _delay)
        {
            this.ExitState();
        }
    }
}
