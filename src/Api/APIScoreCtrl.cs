/*
 * Sends a user's score for a city to the total-score update endpoint and reports the outcome as an
 * error or an APIScoreModel. GetScoreInfoReq gives the connector's POST the JSON body,
 * GetScoreInfoResponse as the reply handler, and the caller's callback. That handler calls the
 * callback once the connector returns the body, an error string or "timeout".
 */
using System;
using UnityEngine;

namespace Api
{
    public class APIScoreCtrl
    {
        private APIConnector api;

        public APIScoreCtrl(APIConnector api)
        {
            this.api = api;
        }

        public void GetScoreInfoReq(APIScoreReq req, Action<APIErrorMessageModel, APIScoreModel> onComplete)
        {
            string req_string = JsonHelper.SaveToString(req);
            Action<Action<APIErrorMessageModel, APIScoreModel>, string> onResponse = GetScoreInfoResponse;

            api.POST(api.baseUrl + "score/update/total-score", req_string, onResponse, onComplete);
        }

        public void GetScoreInfoResponse(Action<APIErrorMessageModel, APIScoreModel> onCompleteTop, string result)
        {
            APIErrorMessageModel error = new APIErrorMessageModel();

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

            // The callback gets exactly one non-null argument: the error here, or the parsed model
            // below.
            if (error.status != null && error.message != null)
            {
                Debug.Log("Error");

                onCompleteTop(error, null);
            }
            else
            {
                Debug.Log("Success");

                APIScoreModel server_message = new APIScoreModel();
                server_message = JsonHelper.CreateFromJSON<APIScoreModel>(result);

                onCompleteTop(null, server_message);
            }
        }
    }
}
