using System;
using UnityEngine;

/// <summary>
/// The gate at the end of a world's map leading to the next park. It is locked until that park is
/// unlocked; the camera flies through Opening and the next world is entered at Exit.
/// </summary>
public class WorldGate : MonoBehaviour
{
    public Transform Opening;
    public Transform Exit;
    public GameObject Lock;
    public Animator GateAnimator;
    public TextMesh ParkNameLabel;
    public float OpenTime = 1.5f;

    private SafariData _nextWorld;

    /// <summary>
    /// layerName is the layer the gate is drawn on ("Gate" on the map, "Gate2" when it is spawned in
    /// front of the camera); nextWorld is the park behind it.
    /// </summary>
    public void Init(string layerName, SafariData nextWorld)
    {
        _nextWorld = nextWorld;
        Util.SetLayerAll(gameObject, LayerMask.NameToLayer(layerName));
        if (ParkNameLabel != null && nextWorld != null)
        {
            ParkNameLabel.text = Localizer.Key(nextWorld.LocalizationKey);
        }
    }

    public void InitLock()
    {
        if (Lock != null)
        {
            Lock.SetActive(_nextWorld != null && !_nextWorld.IsUnlocked());
        }
    }

    public bool HasLock()
    {
        return Lock != null && Lock.activeSelf;
    }

    public void DestroyLock()
    {
        if (Lock != null)
        {
            SoundManager.PlaySFX("gate_unlock");
            Destroy(Lock);
            Lock = null;
        }
    }

    public void PulseLock()
    {
        if (HasLock())
        {
            LeanTween.cancel(Lock);
            Lock.transform.localScale = Vector3.one;
            LeanTween.scale(Lock, Vector3.one * 1.2f, 0.15f).setLoopPingPong().setRepeat(2);
        }
    }

    public void SetLightingToGate2()
    {
        Util.SetLayerAll(gameObject, LayerMask.NameToLayer("Gate2"));
    }

    public void Open(Action onOpened)
    {
        playGate("Open", onOpened);
    }

    public void Close(Action onClosed)
    {
        playGate("Close", onClosed);
    }

    private void playGate(string state, Action done)
    {
        if (GateAnimator != null)
        {
            GateAnimator.Play(state);
        }
        LeanTween.delayedCall(gameObject, OpenTime, () => done.SafeInvoke());
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
