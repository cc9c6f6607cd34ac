// Stand-in for the Adobe Mobile analytics plug-in (namespace com.adobe.mobile), written from the
// game's callers in src/ (DisclaimerCheck.cs), not from the plug-in's source. Each call is logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile
{
    public static class ADBMobile
    {
        public static void SetContext()
        {
            Debug.Log("ADBMobile: SetContext");
        }

        public static void CollectLifecycleData()
        {
            Debug.Log("ADBMobile: CollectLifecycleData");
        }

        public static void PauseCollectingLifecycleData()
        {
            Debug.Log("ADBMobile: PauseCollectingLifecycleData");
        }

        public static void TrackState(string state, Dictionary<string, object> contextData)
        {
            string data = contextData == null ? string.Empty : string.Join(", ", contextData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("ADBMobile: TrackState " + state + " {" + data + "}");
        }
    }
}
