/*
 * Triggers NotificationService.OnLaunch as soon as this component's object wakes.
 */
using UnityEngine;

public class Prime31OnLaunchNotificationListener : MonoBehaviour
{
	private void Awake()
	{
		ServiceManager.NotificationService.OnLaunch();
	}
}
