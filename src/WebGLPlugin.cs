/*
 * Writes two fixed PlayerPrefs strings once, from the static constructor; Init has an empty body
 * and only makes sure that constructor has run.
 */
using System;

using UnityEngine;
using PlayerPrefs = System.PlayerPrefs;

using System.Runtime.CompilerServices;

public class WebGLPlugin
{
    public const bool enableScrollArrows = false;

    static WebGLPlugin()
    {
        SetupPlayerPrefs();
    }

    public static void Init()
    {
        // Force execution of the static initializer
    }


    private static void SetupPlayerPrefs()
    {
        PlayerPrefs.SetString("webgl", "false");
        PlayerPrefs.SetString("webgl_social", "none");
    }
}
