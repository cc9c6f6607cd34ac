/*
 * Registers a device token and type for a city, then reports an APIErrorMessageModel or an
 * APIRegisterDeviceModel. The request method serializes the request and posts it, passing
 * GetRegisterDeviceInfoResponse as the connector's handler along with the caller's callback. The
 * connector calls that handler with the reply body, an error string or "timeout".
 */
using System;
using UnityEngine;

namespace Api
{
    public class APIRegisterDeviceCtrl
    {
        private APIConnector api;

        public APIRegisterDeviceCtrl(APIConnector api)
        {
            this.api = api;
        }

        public void GetRegisterDeviceInfoReq(APIRegisterDeviceReq req, Action<APIErrorMessageModel, APIRegisterDeviceModel> onComplete)
        {
            string req_string = JsonHelper.SaveToString(req);
            Action<Action<APIErrorMessageModel, APIRegisterDeviceModel>, string> onResponse = GetRegisterDeviceInfoResponse;

            api.POST(api.baseUrl + "score/device/register", req_string, onResponse, onComplete);
        }

        public void GetRegisterDeviceInfoResponse(Action<APIErrorMessageModel, APIRegisterDeviceModel> onCompleteTop, string result)
        {
            APIErrorMessageModel error = new APIErrorMessageModel();

            // Empty text, or text that doesn't start with { or [, is treated as a network failure.
            if (string.IsNullOrEmpty(result) || (result[0] != '{' && result[0] != '['))
            {
                Debug.Log("NO ES JSON");

                error.status = "networkErr";
                error.message = result;
            }
            else
            {
                error = JsonHelper.CreateFromJSON<APIErrorMessageModel>(result);
            }

            // Only JSON with both a status and a message string counts as an error; anything else
            // is parsed again as the model.
            if (error.status != null && error.message != null)
            {
                Debug.Log("Error");

                onCompleteTop(error, null);
            }
            else
            {
                Debug.Log("Success");

                APIRegisterDeviceModel server_message = new APIRegisterDeviceModel();
                server_message = JsonHelper.CreateFromJSON<APIRegisterDeviceModel>(result);

                onCompleteTop(null, server_message);
            }
        }
    }
}
