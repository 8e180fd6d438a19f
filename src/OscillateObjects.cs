/*
 * Moves the listed transforms back and forth along one direction around the local positions they
 * had at Start, following a sine wave. Update recomputes every position each frame while the
 * component is enabled. Each object starts its wave slightly later than the one before it.
 */
using System.Collections.Generic;
using UnityEngine;

public class OscillateObjects : MonoBehaviour
{
    public Transform[] ObjectTransforms;
    public bool X;
    public bool Y;
    public float Amplitude = 0.1f;
    public float Speed = 1f;
    public bool Z = true;
    public float CascadeDelay = 0.1f;

    private List<Vector3> _objStartPositions = new List<Vector3>();
    /// <summary>
    /// The selected axis vectors are summed. X and Z together give (1,0,1), so the swing is about
    /// 1.41 times longer along the diagonal.
    /// </summary>
    private Vector3 _moveVector = Vector3.zero;

    void Start()
    {
        if (X)
        {
            _moveVector += Vector3.right;
        }

        if (Y)
        {
            _moveVector += Vector3.up;
        }

        if (Z)
        {
            _moveVector += Vector3.forward;
        }

        if (_objStartPositions != null && ObjectTransforms != null)
        {
            foreach (Transform trans in ObjectTransforms)
            {
                if (trans != null)
                {
                    _objStartPositions.Add(trans.localPosition);
                }
                else
                {
                    // This placeholder keeps the list aligned with ObjectTransforms by index.
                    _objStartPositions.Add(Vector3.zero);
                }
            }
        }

        StartOscillation();
    }

    void Update()
    {
        float currentCascade = 0;
        if (_objStartPositions != null && ObjectTransforms != null)
        {
            for (int i = 0; i < ObjectTransforms.Length; i++)
            {
                if (ObjectTransforms[i] != null)
                {
                    // Speed is in cycles per second. With Speed 1 and Amplitude 0.1, an object
                    // swings ±0.1 once each second.
                    float offsetScale = Amplitude * Mathf.Sin(Time.time * Speed * Mathf.PI * 2f + currentCascade);
                    Vector3 startPos = _objStartPositions[i];
                    ObjectTransforms[i].localPosition = startPos + (offsetScale * _moveVector);
                    // Only non-null entries add to the phase lag.
                    currentCascade += CascadeDelay;
                }
            }
        }
    }

    public void StartOscillation()
    {
        enabled = true;
    }

    public void StopOscillation()
    {
        // Turning the component off stops Update, so the objects stay where they last were.
        enabled = false;
    }
}
