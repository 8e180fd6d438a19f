/*
 * Holds an array of UI Images assigned in the inspector; the class has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteArrayObject : MonoBehaviour 
{
	public Image[] Icons;
}
