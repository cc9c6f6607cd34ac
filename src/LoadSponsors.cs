/*
 * Fetches sponsor campaigns for the player's city and stores each sponsored achievement's image,
 * title and description in PersistentData. CheckSponsors starts a timeout coroutine, then sends
 * the API request with GetAPIResponse as callback. The callback asks for push subscription when
 * the device is not yet subscribed. It then either starts LoadSponsorsInfo or, on error, marks
 * sponsors checked at once. PersistentData.sponsorsChecked is set by the error branch, the end of
 * the loader and the timeout, and LoginCheck waits on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Api;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadSponsors : MonoBehaviour {

    public string url = "https://www.google.com.co/";

    public Api.APIConnector api;
    public Api.APISponsorsCtrl APISponsors;
    public PushNotificator pushNotificator;

    public const int WAIT_TIME = 5;
    private int timer;
    private bool requestEnded;
    private string DebugSponsor;
    private IEnumerator coroutineSponsor;

    // Use this for initialization
    void Start () {
        api = GameObject.FindGameObjectWithTag("APIConnector").GetComponent<Api.APIConnector>();
    }

    public void CheckSponsors()
    {
        // PersistentData.city indexes this list, so only 0 to 4 are valid. Any other value throws
        // before the request is sent.
        string[] cityArray = { "Buenos Aires", "San Pablo",  "Bogotá" , "Ciudad de México", "Santo Domingo" };

        APISponsors = new Api.APISponsorsCtrl(api);

        Api.APISponsorsReq myAPIReqSponsors = new Api.APISponsorsReq();

        myAPIReqSponsors.cityName = cityArray[PersistentData.city];

        // The timeout starts before the request, so the wait also covers a callback that never
        // arrives.
        coroutineSponsor = CheckTimeoutReqSponsor();

        StartCoroutine(coroutineSponsor);

        Debug.Log("START API SPONSOR");
        DebugSponsor += "  START API SPONSOR";

        APISponsors.GetSponsorsInfoReq(myAPIReqSponsors, GetAPIResponse);


    }

    void GetAPIResponse(APIErrorMessageModel error, Api.APISponsorsModel response)
    {

        Debug.Log("END API SPONSOR");
        DebugSponsor += "  END API SPONSOR";


        if (error == null)
        {

            //Traigo la lista de patrocinadores.
           
            //Año el campo mas al final que es la parte del URL de la imagen de la respuesta
            WWW www = new WWW(response.campaign[0].achievement[0].url);

            if (PlayerPrefs.GetInt("DeviceSubscribed") == 0)
            {
                pushNotificator.OnSubscribe(null);
            }

            StartCoroutine(LoadSponsorsInfo(www, response));
        }
        else
        {
            DebugSponsor += "  ERROR API SPONSOR";
            PersistentData.sponsorsChecked = true;

            if (PlayerPrefs.GetInt("DeviceSubscribed") == 0)
            {
                pushNotificator.OnSubscribe(null);
            }

            Debug.Log(error.message);
        }

    }

    IEnumerator LoadSponsorsInfo(WWW www, APISponsorsModel sponsorModel)
    {
        Debug.Log("Number of Campaigns " + sponsorModel.campaign.Length);
        Debug.Log("Number of Achievements per Campaign " + sponsorModel.campaign[0].achievement.Length);

        for (int i = 0; i < sponsorModel.campaign.Length; i++)
        {
            for (int j = 0; j < sponsorModel.campaign[i].achievement.Length; j++)
            {
                // Achievement ids are 1-based, so id 3 fills slot 2. Id 0, or an id past the end
                // of any of the three arrays, is logged and skipped.
                int achievementIndex = sponsorModel.campaign[i].achievement[j].achievementId - 1;

                if (achievementIndex < 0
                    || achievementIndex >= PersistentData.sponsoredAchievementImage.Length
                    || achievementIndex >= PersistentData.sponsoredAchievementTitle.Length
                    || achievementIndex >= PersistentData.sponsoredAchievementDescription.Length)
                {
                    Debug.Log("Invalid achievement id " + sponsorModel.campaign[i].achievement[j].achievementId);
                    continue;
                }

                www = new WWW("http://" + sponsorModel.campaign[i].achievement[j].url);

                // Polls once per frame until the image download finishes.
                while (!www.isDone)
                {
                    yield return null;
                }
               
                Debug.Log("http://" + sponsorModel.campaign[i].achievement[j].url);

                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                Sprite sponsorSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);

                PersistentData.sponsoredAchievementImage[achievementIndex] = sponsorSprite;

                PersistentData.sponsoredAchievementTitle[achievementIndex] = sponsorModel.campaign[i].achievement[j].title;
                PersistentData.sponsoredAchievementDescription[achievementIndex] = sponsorModel.campaign[i].achievement[j].description;


            }

            
        }

        PersistentData.sponsorsChecked = true;
    }

    public IEnumerator CheckTimeoutReqSponsor()
    {
        
        // requestEnded is set only at the end of this coroutine. So the loop waits WAIT_TIME
        // one-second steps (5 s), then marks sponsors checked even if the loader is still running.
        // timer and requestEnded are never reset, so a second call on the same component ends at
        // once.
        while (timer < WAIT_TIME && !requestEnded)
        {
            timer++;
            yield return new WaitForSeconds(1);
        }

        if (!requestEnded)
        {
            Debug.Log("GOING END SPONSOR!");
            DebugSponsor += "  GOING END SPONSOR!";
            StopCoroutine(coroutineSponsor);
            requestEnded = true;
            PersistentData.sponsorsChecked = true;
        }
        else
        {
            StopCoroutine(coroutineSponsor);
        }
    }

}
