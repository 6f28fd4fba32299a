/*
 * Holds localized strings parsed from JSON; Init must run before GetText returns anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MyText {

    Dictionary<string, string> mText = new Dictionary<string, string>();

    public void Init()
    {
        mText = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(new LitJson.JsonReader(GlobalMngr.GetInstance().localizationData));
    }

    public string GetText(string _key) {
        string value = null;
        // An empty or unloaded table and an unknown key all yield null.
        if (mText == null || mText.Count <= 0) {
            return null;
        }
        if (mText.TryGetValue(_key, out value))
        {
            return value;
        }
        return value;
    }
}
