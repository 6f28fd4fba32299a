/*
 * Static helpers: shared URLs, camera and colour constants, label localisation, unique ids, button
 * colour presets, and an encoding conversion for chunk names.
 */
using System;
using UnityEngine;

public class MyUtility
{
    public static string mainUrl = "http://203.0.113.20/";
    public static string queryUrl = "http://203.0.113.20/QueryChunkData/";

    public static Vector3 camInitPosition = new Vector3(50, 15, 15);
    public static Vector3 camInitRotation = new Vector3(10, 0, 0);

    public static Color blue = new Color(115.0f / 255.0f, 200.0f / 255.0f, 250.0f / 255.0f, 255.0f / 255.0f);
    public static Color yellow = new Color(255.0f / 255.0f, 185.0f / 255.0f, 0 / 255.0f, 255.0f / 255.0f);

    public static void SetLabelLocalization(Transform _parent)
    {
        // Treats each label's text as a lookup key, and a label whose key yields null or empty
        // text keeps its text. Only active labels are found, because GetComponentsInChildren is
        // called without includeInactive.
        UILabel[] labels = _parent.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            if (string.IsNullOrEmpty(UIManager.GetInstance().myText.GetText(labels[i].text)))
            {
                continue;
            }

            labels[i].text = UIManager.GetInstance().myText.GetText(labels[i].text);
        }
    }

    public static string GenerateUniqueId()
    {
        // The "N" format gives 32 hex digits with no hyphens.
        return System.Guid.NewGuid().ToString("N");
    }

    public static void SetCommonButtonEnable(UIButton _btn)
    {
        // Enabled style: blue tints, lighter on hover and darker when pressed.
        _btn.defaultColor = new Color(11.0f / 255.0f, 172.0f / 255.0f, 211.0f / 255.0f);     //Default
        _btn.hover = new Color(42.0f / 255.0f, 201.0f / 255.0f, 240.0f / 255.0f);            //On MouseOver
        _btn.pressed = new Color(0, 152.0f / 255.0f, 189.0f / 255.0f);                       //On Pressed
    }

    public static void SetCommonButtonDisable(UIButton _btn)
    {
        // Disabled look in greys. Only the colours change here; the button's enabled state is not
        // touched.
        _btn.defaultColor = new Color(101.0f / 255.0f, 101.0f / 255.0f, 101.0f / 255.0f);
        _btn.hover = new Color(110.0f / 255.0f, 110.0f / 255.0f, 110.0f / 255.0f);
        _btn.pressed = new Color(90.0f / 255.0f, 90.0f / 255.0f, 90.0f / 255.0f, 1);
    }

    public static string ConvertChunkName(string _utfName)
    {
        // Converts the UTF-8 bytes into the platform default encoding and decodes them with that
        // encoding. Characters the default encoding cannot represent are replaced.
        byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(_utfName);
        //获取本地编码
        string localName = System.Text.Encoding.Default.GetString(System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, utf8Bytes));

        return localName;
    }
}
