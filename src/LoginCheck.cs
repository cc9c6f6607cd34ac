/*
 * Probes connectivity with a web request to url, then runs the startup checks and leaves the
 * LoginCheck scene when they finish. On success it starts the sponsor check and the
 * collaborative-games settings request. On failure, or after about 6 s, it marks all three
 * PersistentData flags as done. Update waits for the flags, then loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoginCheck : MonoBehaviour
{
    public string url = "https://www.google.com.co/";
    public PushNotificator pushNotificator;
    public ChargeCollaborativesGames loadCollaborativeGames;
    public LoadSponsors loadSponsors;
    public float auxTime;
    private IEnumerator WWWRequest;
    public bool debugDeviceCheck;
    public bool failNet;

 
    void Start()
    {
        WWW request = new WWW(url);
        failNet = false;
        // Wait for to request to finish

        WWWRequest = WaitForRequest(request);
        StartCoroutine(WWWRequest);


    }

    private IEnumerator WaitForRequest(WWW www)
    {

        // Wait for www.isDone return true

        while (!www.isDone)
        {
            Debug.Log(www.isDone);
            // auxTime adds up frame times, so the probe gives up after 6 s and failNet sends it
            // down the offline branch.
            auxTime += Time.deltaTime;
            if (auxTime > 6)
            {
                failNet = true;
                break;
            }
            yield return null;
        }

        Debug.Log(www.isDone);

        if (www.error == null && !failNet)
        {
            loadSponsors.CheckSponsors();
            // Both branches call GetSettingCollaboratives, but only the else sets deviceRegistred
            // here. On the logged-in, unsubscribed path that flag must come from other code or
            // from debugDeviceCheck.
            if (PlayerPrefs.GetInt("IsLoggedIn") == 1 && PlayerPrefs.GetInt("DeviceSubscribed") == 0)
            {
                SendToken();
            }
            else
            {
                loadCollaborativeGames.GetSettingCollaboratives();
                PersistentData.deviceRegistred = true;
            }
        }
        else
        {
            PersistentData.deviceRegistred = true;
            PersistentData.collaborativeChecked = true;
            PersistentData.sponsorsChecked = true;
        }

    }

    public void LoadScene()
    {
        if (PlayerPrefs.GetInt("IsLoggedIn") == 1)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else if (PlayerPrefs.GetInt("HasSeenTutorial") == 1)
        {
            SceneManager.LoadScene("Login");
        }
        else
        {
            SceneManager.LoadScene("Tutorial");
        }
    }

    public void SendToken()
    {
        loadCollaborativeGames.GetSettingCollaboratives();
    }

 
    private void Update()
    {
        if (gameObject.scene.name == "LoginCheck")
        {
            if (PersistentData.deviceRegistred || debugDeviceCheck)
            {
                if (PersistentData.collaborativeChecked && PersistentData.sponsorsChecked)
                {
                    // The flags are cleared before loading, so a later return to this scene waits
                    // for fresh checks.
                    PersistentData.deviceRegistred = false;
                    PersistentData.collaborativeChecked = false;
                    PersistentData.sponsorsChecked = false;
                    LoadScene();
                }
            }
        }

    }

}
