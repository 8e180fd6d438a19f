/*
 * Passes DestroyThis and the delay to Util.Invoke on Awake, and cancels that call through
 * Util.CancelInvoke when destroyed.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour {
    public float delay = 5f;

    void Awake() {
        Util.Invoke(this, DestroyThis, delay);
    }

    void DestroyThis() {
        Destroy(gameObject);
    }

    public void OnDestroy() {
        Util.CancelInvoke(this, DestroyThis);
    }
}
