/*
 * Fetches collaborative game data for a city and gives the caller either an error or an
 * APICollaborativeModel. GetCollaborativeInfoReq serializes the request and passes the connector's
 * POST both GetCollaborativeInfoResponse and the caller's callback. The connector later calls the
 * response method with that callback and the reply text, an error string or "timeout". The
 * response method then calls the callback with one of its two arguments left null.
 */
using System;
using UnityEngine;

namespace Api
{
    public class APICollaborativeCtrl
    {
        private APIConnector api;

        public APICollaborativeCtrl(APIConnector api)
        {
            this.api = api;
        }

        public void GetCollaborativeInfoReq(APICollaborativeReq req, Action<APIErrorMessageModel, APICollaborativeModel> onComplete)
        {
            string req_string = JsonHelper.SaveToString(req);
            Action<Action<APIErrorMessageModel, APICollaborativeModel>, string> onResponse = GetCollaborativeInfoResponse;

            api.POST(api.baseUrl + "score/get/collaborative", req_string, onResponse, onComplete);
        }

        public void GetCollaborativeInfoResponse(Action<APIErrorMessageModel, APICollaborativeModel> onCompleteTop, string result)
        {
            APIErrorMessageModel error = new APIErrorMessageModel();

            // Non-JSON text, such as "timeout" or a transport error, becomes a networkErr error
            // that carries that text.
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

            if (error.status != null && error.message != null)
            {
                Debug.Log("Error");

                onCompleteTop(error, null);
            }
            else
            {
                Debug.Log("Success");

                APICollaborativeModel server_message = new APICollaborativeModel();
                server_message = JsonHelper.CreateFromJSON<APICollaborativeModel>(result);

                onCompleteTop(null, server_message);
            }
        }
    }
}
