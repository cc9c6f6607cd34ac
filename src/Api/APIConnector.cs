using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

namespace Api
{
    /// <summary>
    /// Singleton MonoBehaviour that sends JSON requests and passes the reply text, or the error
    /// text, to a parser supplied by each endpoint controller.
    /// </summary>
    public class APIConnector : MonoBehaviour
    {
        /// <summary>
        /// Number of one-second ticks CheckTimeout waits, so a POST is reported as "timeout" after
        /// about eight seconds.
        /// </summary>
        public const int WAIT_TIME = 8;

        public string baseUrl = "http://studio.example/game/web/api/";

        public static APIConnector instance;

        public static APIConnector Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            // A second copy destroys its own GameObject, so the first instance is the one kept
            // across scene loads.
            if (instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        public WWW GET<T1, T2>(string url, Action<Action<T1, T2>, string> onComplete, Action<T1, T2> onCompleteTop)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            // A null body makes WWW send a GET; any body, even an empty one, makes it a POST.
            byte[] bodyRaw = null;

            WWW www = new WWW(url, bodyRaw, headers);
            // Unlike POST, no timeout coroutine is started here, so this call waits for as long as
            // WWW takes.
            StartCoroutine(WaitForRequest(www, onComplete, onCompleteTop));

            return www;
        }

        public WWW POST<T1, T2>(string url, string req, Action<Action<T1, T2>, string> onComplete, Action<T1, T2> onCompleteTop)
        {
            WWWForm form = new WWWForm();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            byte[] bodyRaw = Encoding.UTF8.GetBytes(req);

            WWW www = new WWW(url, bodyRaw, headers);
            // Each POST keeps its own wait and timeout check, so requests in flight at the same
            // time don't stop or time out each other.
            IEnumerator coroutineWaitForRequest = WaitForRequest(www, onComplete, onCompleteTop);
            StartCoroutine(coroutineWaitForRequest);

            StartCoroutine(CheckTimeout(www, coroutineWaitForRequest, onComplete, onCompleteTop));

            return www;
        }

        public IEnumerator CheckTimeout<T1, T2>(WWW www, IEnumerator coroutineWaitForRequest, Action<Action<T1, T2>, string> onComplete, Action<T1, T2> onCompleteTop)
        {
            Debug.Log("GOING!");

            int timer = 0;
            // The loop ends after WAIT_TIME ticks, or earlier once the request is done.
            while (timer < WAIT_TIME && !www.isDone)
            {
                timer++;
                yield return new WaitForSeconds(1);
            }

            if (!www.isDone)
            {
                Debug.Log("GOING END!");
                // Stopping WaitForRequest keeps a late reply from calling onComplete again after
                // "timeout" has been reported.
                StopCoroutine(coroutineWaitForRequest);

                // The parsers treat "timeout" as a non-JSON reply and report it as networkErr.
                onComplete(onCompleteTop, "timeout");
            }
            else
            {
                Debug.Log("STOP CHECKTIMEOUT");
            }
        }

        private IEnumerator WaitForRequest<T1, T2>(WWW www, Action<Action<T1, T2>, string> onComplete, Action<T1, T2> onCompleteTop)
        {
            Debug.Log("GOING FIRST!");

            yield return www;

            Debug.Log("STOP GOING!");

            // The request is done, so on its next tick CheckTimeout takes the else branch and
            // does not report a timeout.

            if (www.error == null)
            {
                Debug.Log("success apiconnector");
                Debug.Log(www.text);

                onComplete(onCompleteTop, www.text);
            }
            else
            {
                Debug.Log("error apiconnector");
                Debug.Log(www.error);

                // The parser receives the error string instead of a body.
                onComplete(onCompleteTop, www.error);
            }
        }
    }
}
