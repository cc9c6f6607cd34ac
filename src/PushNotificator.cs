using UnityEngine;
using Api;

/// <summary>
/// Subscribes this device to push notifications: the token from Pushwoosh is registered with the
/// game server through PushNotificationAPI's controller, and only an accepted registration is
/// remembered.
/// </summary>
public class PushNotificator : MonoBehaviour
{
    public PushNotificationAPI pushNotificationAPI;

    /// <summary>
    /// Called with null by LoadSponsors while "DeviceSubscribed" is 0; the argument is not read.
    /// </summary>
    public void OnSubscribe(object sender)
    {
        APIRegisterDeviceReq registerDevice = new APIRegisterDeviceReq();
        // The order must match the city index stored in PersistentData.city.
        string[] cities = {"Buenos Aires", "San Pablo", "Bogotá", "Ciudad de México", "Santo Domingo"};
        registerDevice.cityName = cities[PersistentData.city];
        registerDevice.deviceToken = Pushwoosh.DeviceToken;
        // Any platform other than Android, including the editor, is reported as iOS.
        if (Application.platform == RuntimePlatform.Android)
        {
            registerDevice.deviceType = "ANDROID";
        }
        else
        {
            registerDevice.deviceType = "IOS";
        }

        pushNotificationAPI.apiRegisterDevice.GetRegisterDeviceInfoReq(registerDevice, GetRegisterDevice);
    }

    /// <summary>
    /// PushNotificationAPI logs the reply; a reply with status true marks the device subscribed
    /// so it is not registered again. Any reply, a failed one too, lets LoginCheck move on.
    /// </summary>
    void GetRegisterDevice(APIErrorMessageModel error, APIRegisterDeviceModel registerDeviceModel)
    {
        pushNotificationAPI.GetRegisterDevice(error, registerDeviceModel);

        if (error == null && registerDeviceModel.status)
        {
            PlayerPrefs.SetInt("DeviceSubscribed", 1);
        }
        PersistentData.deviceRegistred = true;
    }
}
