using UnityEngine;
using Api;

/// <summary>
/// Requests the collaborative game of the player's city and keeps its name, score objective,
/// accumulated score and final date in PersistentData.
/// </summary>
public class ChargeCollaborativesGames : MonoBehaviour {

    public Api.APICollaborativeCtrl APICollaborative;

    public void GetSettingCollaboratives()
    {
        // PersistentData.city indexes this array and must stay within 0..4, in this order.
        string[] cityArray = { "Buenos Aires", "San Pablo",  "Bogotá" , "Ciudad de México", "Santo Domingo" };

        APICollaborative = new Api.APICollaborativeCtrl(APIConnector.Instance);

        Api.APICollaborativeReq myAPIReqCollaborative = new Api.APICollaborativeReq();

        myAPIReqCollaborative.cityName = cityArray[PersistentData.city];

        Debug.Log("START API COLLABORATIVE");

        APICollaborative.GetCollaborativeInfoReq(myAPIReqCollaborative, GetAPIResponse);
    }

    /// <summary>
    /// Response callback. Both branches mark the check done so the startup wait can move on; on
    /// error the values from before are kept.
    /// </summary>
    void GetAPIResponse(APIErrorMessageModel error, Api.APICollaborativeModel response)
    {
        Debug.Log("END API COLLABORATIVE");

        if (error == null)
        {
            PersistentData.isCollaborativeGameAvailable = response.status;
            PersistentData.collaborativeGameName = response.gameName;
            PersistentData.scoreObjectiveColl = response.scoreObjective;
            PersistentData.scoreAcumColl = response.totalScore;
            // The server sends "2016-10-30 08:30:00.000000"; the game shows the day as
            // "2016/10/30", the format of PersistentData's default.
            PersistentData.finishDateColl = response.finalDate.date.Substring(0, 10).Replace('-', '/');
        }
        else
        {
            Debug.Log(error.message);
        }

        PersistentData.collaborativeChecked = true;
    }
}
