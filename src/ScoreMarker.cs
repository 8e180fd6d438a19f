/*
 * Destroys its own game object once it reaches x of -50 or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMarker : MonoBehaviour {
    void Update() {
        if (transform.position.x <= -50) {
            Destroy(gameObject);
        }
	}
}
