using UnityEngine;
using System;

public static class PolicyHelper
{
    public static void CheckPolicyAcceptance()
	{
		// Shown only to players whose locale is in the GDPR list and who have not accepted yet.
		if (PlayerState.GetBool("policy-accepted") == false &&
			ProtectedLocale() == true)
		{
			// Since this check is in InitGame, which is run by several places that will
			// start segments of the game, we use the state stack so that if the segment is running
			// we will show the menu and then continue back to the segment after the menu is accepted.
			GameManager.ActionFSM.PushNext(new ActionMenu("ForcedPrivacyPolicyMenu", GameStateGroup.WARNING));
		}
	}

	public static bool ProtectedLocale()
	{
        bool protect = false;
        string locale = Locale.GetLocale();
        if (!String.IsNullOrEmpty(locale) && GameConfig.instance.GdprLocales != null)
        {
            char[] separator= new char []{'-'};  //Locale.GetLocale() returns something with two dashes.
            string [] locale_sections = locale.Split(separator);
            // Example: "en-GB" tests "GB"; "a-b-c" tests "c"; a locale with no dash tests itself.
            string locale_test = locale_sections[0];
            if (locale_sections.Length > 2)
                locale_test = locale_sections[2];
            else if (locale_sections.Length > 1)
                locale_test = locale_sections[1];
                
            // Matching ignores case; a null GdprLocales list means no locale is protected.
            foreach (string i in GameConfig.instance.GdprLocales)
            {
                if (String.Compare(locale_test, i, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    protect = true;
                    break;
                }
            }
        }
        return protect;
	}
}
