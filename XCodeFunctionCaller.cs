/*
 * Static hooks for showing, removing and checking an ad banner. Each switch matches only the
 * Windows and macOS editors and does nothing there, so install and uninstall leave things
 * unchanged on every platform.
 */
using UnityEngine;

public class XCodeFunctionCaller : MonoBehaviour 
{
    public static void ElleLia_InstallAdBanner()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                {
                    break;
                }
        }
    }

    public static void ElleLia_UninstallAdBanner()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                {
                    break;
                }
        }
        
    }

    public static bool ElleLia_IsAdInstalled()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
                {
                    break;
                }
        }

        // Reached on every platform, so this check always reports no banner.
        return false;
    }


}
