/*
 * Rotates its object about the local Z axis by the negated DegreesPerSecond, scaled by frame time
 * so the speed does not depend on frame rate.
 */
using UnityEngine;

public class SpinImage : MonoBehaviour
{
	public float DegreesPerSecond = 360f;
    
	void Update () {
		// Spin that bad boy
        gameObject.transform.Rotate( 0.0f, 0.0f, -DegreesPerSecond * Time.deltaTime);
	}
}
