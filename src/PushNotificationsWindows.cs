using UnityEngine;

/// <summary>
/// This component must be attached to any GameObject
/// </summary>
public class PushNotificationsWindows : Pushwoosh
{

}
