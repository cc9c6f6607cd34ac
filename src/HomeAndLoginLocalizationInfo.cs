/*
 * Sets the text of home and login UI elements once, at Start. Each text comes from the
 * per-language string arrays in a LocalizationInfoSet_scrObj, taking the entry at
 * PersistentData.languange. Sign-up and sign-in texts are set only when a scene named Login is
 * loaded. The play-together text is set only when this object sits in MainMenu, and the countdown,
 * race and where-are-you texts are set every time. Language index 1 also moves the letsRun label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HomeAndLoginLocalizationInfo : MonoBehaviour
{
    /// <summary>
    /// Every array read from this asset needs an entry at the current language index. Otherwise
    /// Start throws IndexOutOfRangeException and every text after that point stays unset.
    /// </summary>
    public LocalizationInfoSet_scrObj localizationInfo;

    /// <summary>
    /// Each Text below is filled from the array of the same name, except where Start combines or
    /// reuses entries.
    /// </summary>
    public Text sessionStart;
    public Text registry;
    public Text alreadyUser;
    public Text newUser;
    public Text registrySign_1;
    public Text registrySign_2;
    public Text registrySign_3;
    public Text registrySign_4;
    public Text registrySign_5;
    public Text registrySign_6;
    public Text registrySign_7;
    public Text registrySign_8;
    public Text registrySign_9;
    public Text signUpWarning_1;
    public Text signUpWarning_2;
    public Text uploadPhoto;
    public Text playerAge_1;
    public Text playerAge_2;
    public Text pass;
    public Text passConfirm;
    public Text whereDoYouLive;
    /// <summary>
    /// Only the first option of this dropdown is relabelled, with the same country prompt used for
    /// whereDoYouLive.
    /// </summary>
    public Dropdown countryFirstOption;
    public Text playerName_1;
    public Text playerName_2;
    public Text email;
    public Text emailConfirm;
    public Text warning_1;
    public Text warning_2;
    public Text warning_3;
    public Text warning_4;
    public Text warning_5; 
    public Text signInUserName;
    public Text signInPass;
    public Text rememberPass;
    public Text recoverPass;
    public Text signInSessionStart;
    public Text days;
    public Text hours;
    public Text minutes;
    public Text seconds;
    public Text letsRun;
    public Text comeOn;
    public Text playTogether;
    public Text noInternetWarning;
    public Text raceDay;
    public Text duringRace;
    public Text whereAreYou;

    public float test;
    // Use this for initialization
    void Start ()
    {
        // GetSceneByName looks at every loaded scene, so this branch also runs when Login is
        // loaded alongside the scene holding this object. When it does not run, the Text fields
        // used only inside it are never read and may stay unassigned.
        if (SceneManager.GetSceneByName("Login").isLoaded)
        {
            sessionStart.text = localizationInfo.homeAndLoginInfo.sessionStart[PersistentData.languange];
            registry.text = localizationInfo.homeAndLoginInfo.registry[PersistentData.languange];
            alreadyUser.text = localizationInfo.homeAndLoginInfo.alreadyUser[PersistentData.languange];
            newUser.text = localizationInfo.homeAndLoginInfo.newUser[PersistentData.languange];
            registrySign_1.text = localizationInfo.homeAndLoginInfo.registrySign_1[PersistentData.languange];
            registrySign_2.text = localizationInfo.homeAndLoginInfo.registrySign_2[PersistentData.languange];
            registrySign_3.text = localizationInfo.homeAndLoginInfo.registrySign_3[PersistentData.languange];
            registrySign_4.text = localizationInfo.homeAndLoginInfo.registrySign_4[PersistentData.languange];
            registrySign_5.text = localizationInfo.homeAndLoginInfo.registrySign_5[PersistentData.languange];
            registrySign_6.text = localizationInfo.homeAndLoginInfo.registrySign_6[PersistentData.languange];
            registrySign_7.text = localizationInfo.homeAndLoginInfo.registrySign_7[PersistentData.languange];
            registrySign_8.text = localizationInfo.homeAndLoginInfo.registrySign_8[PersistentData.languange];
            registrySign_9.text = localizationInfo.homeAndLoginInfo.registrySign_9[PersistentData.languange];
            signUpWarning_1.text = localizationInfo.homeAndLoginInfo.signUpWarning_1[PersistentData.languange];
            signUpWarning_2.text = localizationInfo.homeAndLoginInfo.signUpWarning_2[PersistentData.languange];
            uploadPhoto.text = localizationInfo.homeAndLoginInfo.uploadPhoto[PersistentData.languange];
            // One playerAge entry serves both age labels, which differ only by the " 1" or " 2"
            // suffix. For example, an entry "Age" gives "Age 1" and "Age 2".
            playerAge_1.text = localizationInfo.homeAndLoginInfo.playerAge[PersistentData.languange] + " 1";
            playerAge_2.text = localizationInfo.homeAndLoginInfo.playerAge[PersistentData.languange] + " 2";
            pass.text = localizationInfo.homeAndLoginInfo.pass[PersistentData.languange];
            passConfirm.text = localizationInfo.homeAndLoginInfo.passConfirm[PersistentData.languange];
            whereDoYouLive.text = localizationInfo.homeAndLoginInfo.country[PersistentData.languange];
            countryFirstOption.options[0].text = localizationInfo.homeAndLoginInfo.country[PersistentData.languange];
            playerName_1.text = localizationInfo.homeAndLoginInfo.playerName[PersistentData.languange] + " 1";
            playerName_2.text = localizationInfo.homeAndLoginInfo.playerName[PersistentData.languange] + " 2";
            email.text = localizationInfo.homeAndLoginInfo.email[PersistentData.languange];
            emailConfirm.text = localizationInfo.homeAndLoginInfo.emailConfirm[PersistentData.languange];
            // The sign-in labels reuse other entries: the user name uses the first player's name
            // label, and the password and button texts use pass and sessionStart.
            signInUserName.text = localizationInfo.homeAndLoginInfo.playerName[PersistentData.languange] + " 1";
            signInPass.text = localizationInfo.homeAndLoginInfo.pass[PersistentData.languange];
            rememberPass.text = localizationInfo.homeAndLoginInfo.rememberPass[PersistentData.languange];
            recoverPass.text = localizationInfo.homeAndLoginInfo.recoverPass[PersistentData.languange];
            signInSessionStart.text = localizationInfo.homeAndLoginInfo.sessionStart[PersistentData.languange];
            warning_1.text = localizationInfo.homeAndLoginInfo.warning_1[PersistentData.languange];
            warning_2.text = localizationInfo.homeAndLoginInfo.warning_2[PersistentData.languange];
            warning_3.text = localizationInfo.homeAndLoginInfo.warning_3[PersistentData.languange];
            warning_4.text = localizationInfo.homeAndLoginInfo.warning_4[PersistentData.languange];
            warning_5.text = localizationInfo.homeAndLoginInfo.warning_5[PersistentData.languange];
        }
        // These lines run in every scene. So days, letsRun, comeOn, noInternetWarning, raceDay,
        // duringRace and whereAreYou must be assigned wherever this component is used.
        days.text = localizationInfo.homeAndLoginInfo.days[PersistentData.languange];
        letsRun.text = localizationInfo.homeAndLoginInfo.letsRun[PersistentData.languange];
        comeOn.text = localizationInfo.homeAndLoginInfo.comeOn[PersistentData.languange];
        noInternetWarning.text = localizationInfo.homeAndLoginInfo.noInternetWarning[PersistentData.languange];
        raceDay.text = localizationInfo.homeAndLoginInfo.raceDay[PersistentData.languange];
        duringRace.text = localizationInfo.homeAndLoginInfo.duringRace[PersistentData.languange];

        // Unlike the Login check, this tests the scene this object belongs to, so playTogether
        // only has to be assigned in MainMenu.
        if (gameObject.scene.name == "MainMenu")
        {
            playTogether.text = localizationInfo.homeAndLoginInfo.playTogether[PersistentData.languange];
        }
       

        // For language index 1, letsRun moves to local position (285, -35). Other languages keep
        // the position set in the scene.
        if (PersistentData.languange == 1)
        {
            letsRun.transform.localPosition = new Vector2(285, -35);
        }

        // This label is read from experienceInfo rather than homeAndLoginInfo.
        whereAreYou.text = localizationInfo.experienceInfo.whereAreYou[PersistentData.languange];
    }

}
