/*
 * Decides the first scene at startup and keeps mobile analytics lifecycle collection in step with
 * the app. If ChooseLanguage.LaunchSplash has already set HasChooseLanguage, Start restores the
 * language, city, achievement flags, requirements and the four exercise lists from PlayerPrefs
 * into PersistentData and loads SplashScreen; otherwise it loads the ChooseLanguage scene. Awake
 * sets the ADBMobile context, and enable, disable and pause events start or pause lifecycle data
 * collection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using com.adobe.mobile;
using System;

public class DisclaimerCheck : MonoBehaviour
{
    public bool tempReset;

    private void Start()
    {
        // When tempReset is set in the inspector, all saved preferences are wiped, so the language
        // choice runs again.
        if (tempReset)
        {
            PlayerPrefs.DeleteAll();
        }

        if (PlayerPrefs.GetInt("HasChooseLanguage") == 1)
        {
            int j = 0;

            PersistentData.languange = PlayerPrefs.GetInt("Language");

            PersistentData.city = PlayerPrefs.GetInt("Nationality");

            DebugTest.text = string.Empty + PersistentData.city;

            // Each underscore-separated achievement entry is parsed into the same index of
            // PersistentData.achievements, in stored order.
            while (j < (PlayerPrefs.GetString("Achievements")).Split('_').Length)
            {
                PersistentData.achievements[j] = int.Parse((PlayerPrefs.GetString("Achievements")).Split('_')[j]);
                j++;
            }

            j = 0;

            while (j < (PlayerPrefs.GetString("AchievementsRequirements")).Split('_').Length)
            {
                PersistentData.achievementsRequirements[j] = int.Parse((PlayerPrefs.GetString("AchievementsRequirements")).Split('_')[j]);
                j++;
            }

            // The exercise lists replace the PersistentData arrays, so their length follows the
            // stored string: ten entries for the defaults written by LaunchSplash.
            PersistentData.individualInside = Array.ConvertAll(PlayerPrefs.GetString("IndividualInside").Split('_'), int.Parse);
            PersistentData.individualOutside = Array.ConvertAll(PlayerPrefs.GetString("IndividualOutside").Split('_'), int.Parse);
            PersistentData.dualInside = Array.ConvertAll(PlayerPrefs.GetString("DualInside").Split('_'), int.Parse);
            PersistentData.dualOutside = Array.ConvertAll(PlayerPrefs.GetString("DualOutside").Split('_'), int.Parse);

            SceneManager.LoadScene("SplashScreen");
        }
        else
        {
            DebugTest.text += "Choose";

            SceneManager.LoadScene("ChooseLanguage");
        }
    }

    public Text DebugTest;

    private void trackState()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("cdataKey", "cdataValue");

        ADBMobile.TrackState("carreracartoonstate", data);
    }

    private void Awake()
    {
        ADBMobile.SetContext();
    }

    private void OnEnable()
    {
        ADBMobile.CollectLifecycleData();
        Debug.Log("2 OnEnable called");
    }

    private void OnDisable()
    {
        ADBMobile.PauseCollectingLifecycleData();
        Debug.Log("2 OnDisable called");
    }

    /// <summary>
    /// Pausing the app pauses lifecycle collection and resuming restarts it, matching OnDisable and
    /// OnEnable.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        Debug.Log("2 OnApplicationPause called: " + isPaused);
        if (isPaused)
        {
            ADBMobile.PauseCollectingLifecycleData();
        }
        else
        {
            ADBMobile.CollectLifecycleData();
        }
    }
}
