using UnityEngine;
using System;

/// <summary>
/// Class SyvolinHelper.
/// </summary>
public sealed class SyvolinHelper
{
    #region UnityGameObject

    /// <summary>
    /// Sets the layer of the gameObject and all its children to the new value.
    /// </summary>
    /// <param name="obj">The game object.</param>
    /// <param name="newLayer">The new layer value assigned to the GameObject layer.</param>
    public static void SetGameObjectLayerRecursively(GameObject obj, Int32 newLayer)
    {
        if (null == obj)
            return;

        obj.layer = newLayer;
        // Null children are skipped and every descendant gets the same layer, depth first.
        foreach (Transform child in obj.transform)
        {
            if (null == child)
                continue;
            SetGameObjectLayerRecursively(child.gameObject, newLayer);
        }
    }

    #endregion

    #region Screen Aspect ratio

    public static ScreenAspectRatio GetScreenAspectRatio()
    {
        //Yes, i use Altitude like a silly window that takes me higher.
        float altitude = (float)Screen.height / Screen.width;

        // The checks run in order, and the 5:3 band 1.6 to 1.7 sits last, so 1.6 to 1.65 already
        // matches 16:10; only 1.65 to 1.69 reaches 5:3.
        if (altitude > 1.77f && altitude < 1.8f)
            //If the display is really close to 16:9 return it as true for widescreen
            return ScreenAspectRatio.AR_16_9_854x480_960x540_1280x720_1920x1080_1024x576;
        else if (altitude > 1.69f && altitude < 1.76f)
            //1024x600 aspect ratio
            return ScreenAspectRatio.AR_16_9_1024x600;
        else if (altitude > 1.55f && altitude < 1.65f)
            //aspect ratio 16:10
            return ScreenAspectRatio.AR_16_10_1920x1200;
        else if (altitude >= 1.45f && altitude < 1.55f)
            //iPhone aspect ratio 3:2
            return ScreenAspectRatio.AR_3_2_480x320_960x640;
        else if (altitude >= 1.31 && altitude < 1.40f)
            //If the display is in 4:3 format return it as true for standard ratio
            return ScreenAspectRatio.AR_4_3_640x480_1024x768;
        else if (altitude >= 1.24f && altitude < 1.29f)
            //aspect ratio 5:4
            return ScreenAspectRatio.AR_5_4_1280x1024;
        else if (altitude >= 1.6f && altitude < 1.7f)
            //aspect ratio of 5:3
            return ScreenAspectRatio.AR_5_3_800x480;
        else
            return ScreenAspectRatio.AR_Unknown;
    }

    #endregion

    #region NGUI

    public static void CallAnimationOnClickWihtUIButton(string buttonName)
    {
        GameObject theObj = GameObject.Find(buttonName);
        if (null != theObj)
        {
            UIButtonPlayAnimation tmpBtnAni = theObj.GetComponent<UIButtonPlayAnimation>();
            if (null != tmpBtnAni)
            {
                // This fakes a click so the button's NGUI animation plays without a real tap.
                tmpBtnAni.SendMessage("OnClick");
            }
        }
    }

    #endregion

    #region for iPad

    public static bool DeviceIsiPad()
    {
        // This always returns false.
        return false;
    }

#endregion

    #region for GameCenter part

    public static void GotoAllGameByElleLia()
    {
    }

    public static void SetOneLocalNotificationBy24hours()
    {
    }
    #endregion
}
