using System;
using UnityEngine;

/// <summary>
/// Lets a park animal stroll: it rests, then walks to a random spot within WanderRadius of Origin at
/// WanderUnitsPerSecond, and rests again. WanderEvent fires when a walk starts, IdleEvent when it
/// ends. A radius of zero keeps it still.
/// </summary>
public class Wandering : MonoBehaviour
{
    /// <summary>
    /// An event whose handlers are plain Actions.
    /// </summary>
    public class ActionEvent : LANVANIAEventBase<Action>
    {
        public void Invoke()
        {
            foreach (Action handler in GetInvokeList())
            {
                handler();
            }
        }
    }

    public Vector3 Origin;
    public float WanderRadius;
    public float WanderUnitsPerSecond = 1f;
    public float MinRestTime = 3f;
    public float MaxRestTime = 8f;

    public ActionEvent IdleEvent = new ActionEvent();
    public ActionEvent WanderEvent = new ActionEvent();

    private bool _paused;
    private bool _walking;
    private float _restTimeLeft;
    private Vector3 _target;

    void Start()
    {
        Origin = transform.position;
        _restTimeLeft = UnityEngine.Random.Range(MinRestTime, MaxRestTime);
    }

    public void PauseWandering()
    {
        _paused = true;
        _walking = false;
    }

    public void ResumeWandering()
    {
        _paused = false;
        _restTimeLeft = UnityEngine.Random.Range(MinRestTime, MaxRestTime);
    }

    void Update()
    {
        if (_paused || WanderRadius <= 0f || WanderUnitsPerSecond <= 0f)
        {
            return;
        }

        if (_walking)
        {
            Vector3 pos = transform.position;
            transform.position = Vector3.MoveTowards(pos, _target, WanderUnitsPerSecond * Time.deltaTime);
            if (Vector3.Distance(transform.position, _target) < 0.01f)
            {
                _walking = false;
                _restTimeLeft = UnityEngine.Random.Range(MinRestTime, MaxRestTime);
                IdleEvent.Invoke();
            }
        }
        else
        {
            _restTimeLeft -= Time.deltaTime;
            if (_restTimeLeft <= 0f)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * WanderRadius;
                _target = new Vector3(Origin.x + offset.x, transform.position.y, Origin.z + offset.y);
                transform.LookAt(_target);
                _walking = true;
                WanderEvent.Invoke();
            }
        }
    }
}
