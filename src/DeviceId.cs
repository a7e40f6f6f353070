/*
 * Computes a device identifier once, when the class is first used, and keeps it in id. Unity's
 * deviceUniqueIdentifier is used unless it is null, empty or one of the rejected values. In those
 * cases a fallback string is built from platform and hardware properties and returned as "G-"
 * followed by its ALNOMEX.Digest.MD5 result.
 */
using System;
using System.Text;
using ALNOMEX;
using UnityEngine;

/// <summary>
/// Safe device unique identification value.
/// </summary>
public static class DeviceId {

    /// <summary>
    /// Must stay declared above id: static fields initialize in text order, and GetDeviceId reads
    /// this list.
    /// </summary>
    private static readonly string[] invalidDeviceId = new[] {
        // yes iPhone 5
        "cd9e459ea708a948d5c2f5a6ca8838cf",
        // gaming pc w/ windows 7
        "21371d265b5711b289344b479f583909",
        // mac c/ osx 10.9.3
        "a739e25e1b02fac2c9d8f5d10fbc8856",
        // macbook air/ osx 10.9.3
        "5284047f4ffb4e04824a2fd1d1f0cd62",
        // GL/DX
        "n/a",
    };

    /// <summary>
    /// Gets device identifier.
    /// </summary>
    public static readonly string id = GetDeviceId();

    private static bool IsValidDeviceId(string id) {
        if (string.IsNullOrEmpty(id)) {
            return false;
        }
        if (Array.Exists(invalidDeviceId, x => x == id)) {
            return false;
        }
        return true;
    }

    private static string GetDeviceId() {
        string id = SystemInfo.deviceUniqueIdentifier;
        if (IsValidDeviceId(id)) {
            return id;
        }
        return MakeDeviceId();
    }

    private static string MakeDeviceId() {
        StringBuilder sb = new StringBuilder();
        sb.Append(Application.platform);
        if (Application.isMobilePlatform) {
            sb.Append(SystemInfo.deviceUniqueIdentifier);
            // Longer side first, then shorter, so the same device gives the same value in either
            // orientation.
            sb.Append(Math.Max(Screen.width, Screen.height));
            sb.Append(Math.Min(Screen.width, Screen.height));
            sb.Append(Screen.dpi);
            sb.Append(SystemInfo.deviceModel);
        }
        sb.Append(SystemInfo.graphicsDeviceName);
        sb.Append(SystemInfo.graphicsDeviceVendor);
        sb.Append(SystemInfo.graphicsMemorySize);
        sb.Append(SystemInfo.processorCount);
        sb.Append(SystemInfo.processorType);
        sb.Append(SystemInfo.systemMemorySize);
        return "G-" + ALNOMEX.Digest.MD5(sb.ToString());
    }
}
