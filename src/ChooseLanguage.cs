/*
 * Handles the first-run language screen: ChooseLanguageButton stores the chosen language index in
 * PersistentData and PlayerPrefs, the disclaimer popup slides in and out, and LaunchSplash writes
 * the default save data before loading the splash scene. The keys written here are the ones
 * DisclaimerCheck reads on later launches.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChooseLanguage : MonoBehaviour
{
    public void ChooseLanguageButton(int languageNum)
    {
        PersistentData.languange = languageNum;

        PlayerPrefs.SetInt("Language", languageNum);
    }

    public void AcceptDisclaimer(GameObject popUp)
    {
        iTween.MoveTo(popUp, iTween.Hash("y", 0, "islocal", true, "time", 0.5f));
    }

    public void LaunchSplash()
    {
        int j = 0;

        string temp = string.Empty;
        string temp2 = string.Empty;

        // Setting HasChooseLanguage to 1 makes DisclaimerCheck skip this screen on later starts
        // and load the saved data instead.
        PlayerPrefs.SetInt("HasChooseLanguage", 1);

        PlayerPrefs.SetFloat("SoundFX", 0.0f);
        PlayerPrefs.SetFloat("Music", 0.0f);

        // Each exercise list starts as ten entries of 1 joined by underscores, the format
        // DisclaimerCheck splits and parses.
        PlayerPrefs.SetString("IndividualInside", "1_1_1_1_1_1_1_1_1_1");
        PlayerPrefs.SetString("IndividualOutside", "1_1_1_1_1_1_1_1_1_1");

        PlayerPrefs.SetString("DualInside", "1_1_1_1_1_1_1_1_1_1");
        PlayerPrefs.SetString("DualOutside", "1_1_1_1_1_1_1_1_1_1");

        PlayerPrefs.SetString("CollGame1", "0_0_0");
        PlayerPrefs.SetString("CollGame2", "0_0_0");
        PlayerPrefs.SetString("CollGame3", "0_0_0");
        PlayerPrefs.SetString("CollGame4", "0_0_0");

        PlayerPrefs.SetString("DateColl1", "0000_0_0");
        PlayerPrefs.SetString("DateColl2", "0000_0_0");
        PlayerPrefs.SetString("DateColl3", "0000_0_0");
        PlayerPrefs.SetString("DateColl4", "0000_0_0");

        PlayerPrefs.SetString("FavoriteGames", "0_0_0_0_0");

        j = 0;

        // Builds thirty zeros joined by underscores: passes 0 to 28 append "0_" and the last
        // appends "0", giving 29 separators.
        while (j < 30)
        {
            if (j < 29)
            {
                temp += 0 + "_";
                temp2 += 0 + "_";
            }
            else
            {
                temp += 0 + string.Empty;
                temp2 += 0 + string.Empty;
            }

            j++;
        }

        PlayerPrefs.SetString("Achievements", temp);
        PlayerPrefs.SetString("AchievementsRequirements", temp2);

        // Volumes are read back from PlayerPrefs, so both start at 0.
        PersistentData.soundFXVolume = PlayerPrefs.GetFloat("SoundFX");
        PersistentData.musicVolume = PlayerPrefs.GetFloat("Music");

        SceneManager.LoadScene("SplashScreen");
    }

    public void DeclineButton(GameObject disclaimer)
    {
        iTween.MoveTo(disclaimer, iTween.Hash("y", -720, "isLocal", true, "time", 0.5f));
    }
}
