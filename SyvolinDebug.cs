/*
 * Wraps Debug.Log, LogError and LogWarning so that each writes only while isDebugBuild is true.
 * That flag starts as Debug.isDebugBuild, but it is a public static field, so it can be switched
 * at runtime.
 */
using UnityEngine;
using System;

/// <summary>
/// Class SyvolinDebug.
/// </summary>
public sealed class SyvolinDebug
{
    public static bool isDebugBuild = Debug.isDebugBuild;


    public static void Log(System.Object message)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    public static void Log(System.Object message, UnityEngine.Object context)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            Debug.Log(message, context);
        }
    }

    public static void LogError(System.Object message)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            Debug.LogError(message);
        }
    }
    public static void LogError(System.Object message, UnityEngine.Object context)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            Debug.LogError(message, context);
        }
    }

    
    public static void LogWarning(System.Object message)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            // The warning forms call message.ToString(), so a null message throws while logging is
            // on; Log and LogError pass the object through unchanged.
            Debug.LogWarning(message.ToString());
        }
    }

    public static void LogWarning(System.Object message, UnityEngine.Object context)
    {
        if (SyvolinDebug.isDebugBuild)
        {
            Debug.LogWarning(message.ToString(), context);
        }
    }
}
