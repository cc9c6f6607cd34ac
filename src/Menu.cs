using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Main menu: unlocks the achievements whose requirements have been met and loads the next scene
/// additively.
/// </summary>
public class Menu : MonoBehaviour
{
    public AchievementBehaviour achievementPanel;

    public Camera mainCam;
    public GameObject UIEventSystem;

    /// <summary>
    /// When MainMenu opens it shows, one after another, what was earned away from it, and saves the counters.
    /// </summary>
    void Start()
    {
        AchievementsValidations();
    }

    /// <summary>
    /// Queues every achievement whose requirement counter has been raised and that is not unlocked
    /// yet, shows the head of the queue, and saves the counters as "0_1_0..." for DisclaimerCheck.
    /// </summary>
    public void AchievementsValidations()
    {
        for (int i = 0; i < PersistentData.achievementsRequirements.Length; i++)
        {
            // The code sets no thresholds, so any raised counter meets its requirement.
            if (PersistentData.achievementsRequirements[i] > 0 && PersistentData.achievements[i] == 0 && !PersistentData.outsideAchievementsList.Contains(i))
            {
                PersistentData.outsideAchievementsList.Add(i);
            }
        }

        // ShowAchievement marks the head unlocked and removes it; the panel's close button shows
        // the rest.
        if (PersistentData.outsideAchievementsList.Count > 0)
        {
            achievementPanel.ShowAchievement(PersistentData.outsideAchievementsList[0]);
        }

        PlayerPrefs.SetString("AchievementsRequirements", string.Join("_", PersistentData.achievementsRequirements));
    }

    public IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {
        // The new scene loads additively. This scene's listener and event system are turned off so
        // only the new scene's remain while both are loaded. The named scene is unloaded only if it
        // was open before, so ("Profile", "Profile") replaces an open profile and keeps the new one.
        bool unload = unloadLevelName != string.Empty && SceneManager.GetSceneByName(unloadLevelName).isLoaded;
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

        mainCam.GetComponent<AudioListener>().enabled = false;
        UIEventSystem.SetActive(false);

        while (!asyncOp.isDone)
        {
            yield return null;
        }

        if (unload)
        {
            SceneManager.UnloadScene(unloadLevelName);
        }
    }
}
