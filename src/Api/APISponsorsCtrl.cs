/*
 * Requests sponsor campaigns for a city and passes the caller an error or an APISponsorsModel.
 * GetSponsorsInfoReq posts the JSON request with GetSponsorsInfoResponse as the connector's
 * handler. The connector calls that handler with the caller's callback and the reply text, an
 * error string or "timeout".
 */
using System;
using UnityEngine;

namespace Api
{
    public class APISponsorsCtrl
    {
        private APIConnector api;

        public APISponsorsCtrl(APIConnector api)
        {
            this.api = api;
        }

        public void GetSponsorsInfoReq(APISponsorsReq req, Action<APIErrorMessageModel, APISponsorsModel> onComplete)
        {
            string req_string = JsonHelper.SaveToString(req);
            Action<Action<APIErrorMessageModel, APISponsorsModel>, string> onResponse = GetSponsorsInfoResponse;

            api.POST(api.baseUrl + "score/get/campaing", req_string, onResponse, onComplete);
        }

        public void GetSponsorsInfoResponse(Action<APIErrorMessageModel, APISponsorsModel> onCompleteTop, string result)
        {
            APIErrorMessageModel error = new APIErrorMessageModel();

            // Example: a "timeout" reply starts with t, so it becomes a networkErr error whose
            // message is "timeout".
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

            // Both fields must be non-null for an error; otherwise the reply is parsed again as
            // the sponsors model.
            if (error.status != null && error.message != null)
            {
                Debug.Log("Error");

                onCompleteTop(error, null);
            }
            else
            {
                Debug.Log("Success");

                APISponsorsModel server_message = new APISponsorsModel();
                server_message = JsonHelper.CreateFromJSON<APISponsorsModel>(result);

                onCompleteTop(null, server_message);
            }
        }
    }
}
