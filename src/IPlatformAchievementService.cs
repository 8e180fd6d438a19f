/*
 * Platform achievement contract with sign-in, sign-out, update and display, plus a sign-in flag
 * and a bool sign-in event.
 */
using UnityEngine;



public interface IPlatformAchievementService
{    
    LANVANIAEvent<bool> SignedInEvent { get; }
    bool IsSignedIn { get; }
    

    void Init();

    void SignIn();

    void SignOut();

    void UpdateAchievements();

    void DisplayAchievements();
}
