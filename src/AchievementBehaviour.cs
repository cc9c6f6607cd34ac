/*
 * Shows one achievement in a popup panel and records it as earned. ShowAchievement fills the
 * title, description and image, taking sponsored overrides from PersistentData for numbers below
 * 30 and localized entries otherwise. It then merges the number into the underscore-separated
 * "Achievements" string in PlayerPrefs and into PersistentData.achievements.
 * PersistentData.outsideAchievementsList works as a queue: each ShowAchievement call drops its
 * head, and CloseAchievementeButton shows the new head or, once the list is empty, slides the
 * panel away and loads the Profile scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementBehaviour : MonoBehaviour
{
    public Text achievementeNameText;
    public Text achievementDescriptionText;
    public Image achievementImage;
    public LocalizationInfoSet_scrObj localizationInfo;
    public Menu menu;
    public AudioSource achievementSound;

    public void ShowAchievement(int achievementeNumber)
    {
        int j = 0;

        int[] achievementFlags = new int[34];

        string flagsString = string.Empty;

        transform.localPosition = Vector2.zero;

		// Child 1 is animated only when it is named AchievementParent; it is collapsed to zero
		// scale so it springs back to full size after a half-second delay.
		if (transform.GetChild(1).name == "AchievementParent")
		{
			transform.GetChild(1).localScale = Vector3.zero;

            iTween.ScaleTo(transform.GetChild(1).gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "islocal", true, "delay", 0.5f, "time", 0.5f, "easetype", "easeOutElastic"));
		}

		// Sponsored arrays are consulted only below 30; a null entry there falls back to the
		// localized text for the current language index.
		if (achievementeNumber < 30 && PersistentData.sponsoredAchievementTitle[achievementeNumber] != null)
		{
			achievementeNameText.text = PersistentData.sponsoredAchievementTitle[achievementeNumber];
		}
		else
		{
	        achievementeNameText.text = localizationInfo.achievementInfo[achievementeNumber].achievementName[PersistentData.languange];
		}

		if (achievementeNumber < 30 && PersistentData.sponsoredAchievementDescription[achievementeNumber] != null)
		{
	        achievementDescriptionText.text = PersistentData.sponsoredAchievementDescription[achievementeNumber];
		}
		else
		{
	        achievementDescriptionText.text = localizationInfo.achievementInfo[achievementeNumber].achievementDescription[PersistentData.languange];
		}

        if (achievementImage != null)
        {
            if (achievementeNumber < 30 && PersistentData.sponsoredAchievementImage[achievementeNumber] != null)
            {
                achievementImage.sprite = PersistentData.sponsoredAchievementImage[achievementeNumber];
            }
            else
            {
                achievementImage.sprite = localizationInfo.achievementInfo[achievementeNumber].achievementImage;
            }

            achievementImage.SetNativeSize();
        }

        // An empty stored string leaves every flag at zero; otherwise each underscore-separated
        // entry is parsed in order, so "0_0_1" sets flags 0 and 1 to 0 and flag 2 to 1.
        if (PlayerPrefs.GetString("Achievements") != string.Empty)
        {
            j = 0;

            while (j < PlayerPrefs.GetString("Achievements").Split('_').Length)
            {
                achievementFlags[j] = int.Parse(PlayerPrefs.GetString("Achievements").Split('_')[j]);
                j++;
            }
        }

        achievementFlags[achievementeNumber] = 1;
        PersistentData.achievements[achievementeNumber] = 1;

        j = 0;

        // Rewrites all 34 flags joined by underscores with no trailing separator; showing number 0
        // over stored "0_0_1" yields "1_0_1" followed by 31 more "_0" entries.
        while (j < achievementFlags.Length)
        {
            if (j < achievementFlags.Length - 1)
            {
                flagsString += achievementFlags[j] + "_";
            }
            else
            {
                flagsString += achievementFlags[j] + string.Empty;
            }

            j++;
        }

        // The head is removed whatever number was shown, so callers that show a queued achievement
        // rely on it being the first entry.
        if (PersistentData.outsideAchievementsList.Count > 0)
        {
            PersistentData.outsideAchievementsList.RemoveAt(0);
        }

        PlayerPrefs.SetString("Achievements", flagsString);
    }

    public void ShowAchievementButton(int num)
    {
        ShowAchievement(num);
    }

    public void CloseAchievementeButton()
    {

        // ShowAchievement has already removed the previous head, so index 0 here is the next
        // pending achievement.
        if (PersistentData.outsideAchievementsList.Count > 0)
        {
            ShowAchievement(PersistentData.outsideAchievementsList[0]);
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", -720, "islocal", true, "time", 1.0f));

            if (menu != null)
            {
                StartCoroutine(menu.LoadAsyncLevel("Profile", "Profile"));
            }
        }
    }
}
