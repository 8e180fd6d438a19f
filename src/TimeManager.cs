using UnityEngine;

/// <summary>
/// The persistent time manager object ServiceManager creates.
/// </summary>
public class TimeManager : MonoBehaviour
{
}
