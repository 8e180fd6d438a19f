/*
 * Returns a JSON string holding this GameObject's name as a Tutorial.
 */
using UnityEngine;

public class TutorialSequence : MonoBehaviour
{
	public string GetJsonStr()
	{
		Tutorial t = new Tutorial();
		t.Name = name;
		return t.ToJson();
	}
}
