/*
 * Reports the system language. On iOS it refines the generic Chinese value into Simplified or
 * Traditional by asking native code for the locale string.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class ComManager
{
    #region
    [DllImport("__Internal")]
    private static extern string CurIOSLang();
    #endregion

    #region 逻辑

    //===============================================
    //获取当前系统语言
    //===============================================

    public static SystemLanguage GetSystemLanguage()
    {
        SystemLanguage language = Application.systemLanguage;

        if (Application.platform == RuntimePlatform.IPhonePlayer && language == SystemLanguage.Chinese)
        {
            // Reached only on iPhone, where the native CurIOSLang symbol is linked in. Tags
            // starting "zh-Hans" map to Simplified, and every other Chinese tag, such as
            // "zh-Hant-TW", maps to Traditional.
            string theLan = CurIOSLang();

            if (theLan.StartsWith("zh-Hans"))
            {
                return SystemLanguage.ChineseSimplified;
            }
            else
            {
                return SystemLanguage.ChineseTraditional;
            }
        }
        else
        {
            return language;
        }
    }

    #endregion
}
