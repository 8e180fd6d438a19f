using System;
using System.Globalization;
using UnityEngine;

public static class Locale
{
    public static string GetLocale()
    {

#if UNITY_EDITOR || UNITY_EDITOR_OSX || UNITY_STANDALONE_OSX
        return CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName + "-" + RegionInfo.CurrentRegion.Name;
#elif UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN
        return CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName + "-" + RegionInfo.CurrentRegion.Name;
#elif UNITY_IOS
        return NSLocale.Country;
#elif UNITY_ANDROID
        string locale; 

        AndroidJavaObject lang = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");

        locale = lang.Call<string>("toString");

        return locale.Replace("_", "-");

        
#else
        return "tr-TR";
#endif
        
    }
}
