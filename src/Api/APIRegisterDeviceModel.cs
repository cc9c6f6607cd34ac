/*
 * Request and reply shapes for device registration; the reply carries only a status flag.
 */
using System;

namespace Api
{
    [Serializable]
    public class APIRegisterDeviceReq
    {
        public string cityName;
        public string deviceToken;
        public string deviceType;
    }

    [Serializable]
    public class APIRegisterDeviceModel
    {
        public bool status;
    }
}
