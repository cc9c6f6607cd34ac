/*
 * Registers the device for push notifications when the component starts. The request carries the
 * selected city's name, the Pushwoosh device token and a platform type. The token is echoed to a
 * debug text, and the request is sent through the API controller, whose callback logs either the
 * returned status or the error message.
 */
using UnityEngine;
using UnityEngine.UI;
using Api;

public class PushNotificationAPI : MonoBehaviour
{
    public Text consoleDebug;

	public APIRegisterDeviceCtrl apiRegisterDevice;
	public APIConnector api;
	
	// Use this for initialization
	void Start ()
	{
		apiRegisterDevice = new APIRegisterDeviceCtrl(api);
		SendRegisterDevice();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SendRegisterDevice()
	{
		APIRegisterDeviceReq registerDevice = new APIRegisterDeviceReq();
		// The order must match the PersistentData.city indices 0 to 4; any other index throws
		// before the request is sent.
		string[] cities = {"Buenos Aires", "San Pablo", "Bogotá", "Ciudad de México", "Santo Domingo"};
		registerDevice.cityName = cities[PersistentData.city];
		registerDevice.deviceToken = Pushwoosh.DeviceToken;
		// Every platform other than Android is reported as IOS, including the editor.
		if(Application.platform == RuntimePlatform.Android)
		{
			registerDevice.deviceType = "ANDROID";
		}
		else
		{
			registerDevice.deviceType = "IOS";
		}
		consoleDebug.text = registerDevice.deviceToken;
		apiRegisterDevice.GetRegisterDeviceInfoReq(registerDevice, GetRegisterDevice);
		
		return ;
	}
	
	public void GetRegisterDevice(APIErrorMessageModel error, APIRegisterDeviceModel registerDeviceModel)
	{
		// A null error means the call succeeded and the model holds the response.
		if(error == null)
		{
			Debug.Log(registerDeviceModel.status);
		}
		else
		{
			Debug.Log(error.message);
		}
	}
}
