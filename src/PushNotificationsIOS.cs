/*
 * Adds nothing to Pushwoosh, so it behaves exactly as its base.
 */
using UnityEngine;

public class PushNotificationsIOS : Pushwoosh
{

}
