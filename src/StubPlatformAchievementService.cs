/*
 * Achievement service whose operations all do nothing; IsSignedIn is always false, and this class
 * never raises SignedInEvent.
 */
using UnityEngine;

public class StubPlatformAchievementService : MonoBehaviour, IPlatformAchievementService
{
    private readonly LANVANIAEvent<bool> _signedInEvent = new LANVANIAEvent<bool>();

    public LANVANIAEvent<bool> SignedInEvent { get { return _signedInEvent; } }

    public bool IsSignedIn { get { return false; } }

    public void Init()
    {
    }

    public void SignIn()
    {
    }

    public void SignOut()
    {
    }

    public void UpdateAchievements()
    {
    }

    public void DisplayAchievements()
    {
    }
}
