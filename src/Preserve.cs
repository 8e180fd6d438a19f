/*
 * Holds an inspector-assigned shader array and has no behaviour of its own.
 */
using UnityEngine;

public class Preserve : MonoBehaviour
{
	public Shader[] Shaders;
}
