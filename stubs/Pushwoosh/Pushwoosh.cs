// Stand-in for the Pushwoosh push-notification plug-in, written from the game's callers in src/
// (PushNotificationsIOS.cs and PushNotificationsWindows.cs derive from it), not from the plug-in's
// source. It registers nothing; DeviceToken is a token made on this machine for the game's
// PushNotificator.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Pushwoosh : MonoBehaviour
{
    static string deviceToken;

    /// <summary>A stable device token: the first 32 hex digits of SHA-256(machine name + "pushwoosh").</summary>
    public static string DeviceToken
    {
        get
        {
            if (deviceToken == null)
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "pushwoosh"));
                deviceToken = Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 32);
                Debug.Log("Pushwoosh: device token " + deviceToken);
            }
            return deviceToken;
        }
    }
}
