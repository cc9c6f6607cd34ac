/*
 * Runs a nine-screen tutorial. Start chooses the screensPor or screensEsp sprite set from
 * PersistentData.languange and shows the first localized caption. Each NextScreen call uses iTween
 * to slide the current panel out and the next one in, swaps the caption, and shows or hides the
 * hand and pop-up hints by screen number. numberScreen is the shared cursor that both methods rely
 * on. After the ninth screen, ExitTutorial sets an achievement slot and leaves, either by loading
 * Login or by adding Profile through LoadAsyncLevel and unloading Tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;






public class TutorialController : MonoBehaviour
{




    public LocalizedTextGameplay_scrObj textLocalizedTutorial;
    private int language;






    public Animator tutorialAnim;
    public GameObject refOut, refIn;

    public int numberScreen;
    public Image[] screensLang;
    public Sprite[] screensPor;
    public Sprite[] screensEsp;

    [TextArea(2, 20)]
    public string[] textTutorial;
    public Text textTutoUI;

    public GameObject[] panelsTuto;
    public GameObject handSlide, handTouch, popUp, popUpCell, popUpCell_2;

    public AudioListener sceneAudioListener;
    public GameObject UIEventSystem;



    // Start is called before the first frame update
    void Start()
    {

        language = PersistentData.languange;

        // A language value of 1 selects screensPor; every other value falls back to screensEsp.
        if (language == 1)
        {

            // The nine screen images map to sprite indices 0,0,1,4,2,3,4,4,4, so each sprite array
            // needs at least five entries and screensLang needs nine.
            screensLang[0].sprite = screensPor[0];
            screensLang[1].sprite = screensPor[0];
            screensLang[2].sprite = screensPor[1];
            screensLang[3].sprite = screensPor[4];
            screensLang[4].sprite = screensPor[2];
            screensLang[5].sprite = screensPor[3];
            screensLang[6].sprite = screensPor[4];
            screensLang[7].sprite = screensPor[4];
            screensLang[8].sprite = screensPor[4];

        }
        else
        {

            // This branch uses the same index mapping as the one above, so both sprite arrays must
            // keep the same order.
            screensLang[0].sprite = screensEsp[0];
            screensLang[1].sprite = screensEsp[0];
            screensLang[2].sprite = screensEsp[1];
            screensLang[3].sprite = screensEsp[4];
            screensLang[4].sprite = screensEsp[2];
            screensLang[5].sprite = screensEsp[3];
            screensLang[6].sprite = screensEsp[4];
            screensLang[7].sprite = screensEsp[4];
            screensLang[8].sprite = screensEsp[4];
        }

        // NextScreen counts panels and caption indices from this cursor, so it must start at zero.
        numberScreen = 0;

        handSlide.SetActive(false);
        handTouch.SetActive(false);
        popUp.SetActive(false);
        popUpCell.SetActive(false);

        // Caption 0 belongs to panel 0, and NextScreen reads caption numberScreen + 1, so
        // textTutorial needs nine entries.
        textTutoUI.text = textLocalizedTutorial.exerciseList[0].textTutorial[0].GetLocalizedText(language);
    }

    private void Update()
    {
    }


    public void NextScreen()
    {

        // The tween stops at 8 because panelsTuto[numberScreen + 1] would otherwise need a tenth
        // panel. Trace: at 7, panel 7 leaves, panel 8 enters and caption 8 shows, then the counter
        // becomes 8. The next call skips the tween, reaches 9 and exits.
        if (numberScreen < 8)
        {
            // Both tweens last one second and start together, so the outgoing and incoming panels
            // move at the same time.
            iTween.MoveTo(panelsTuto[numberScreen], iTween.Hash("position", refOut.transform.position, "time", 1));

            iTween.MoveTo(panelsTuto[numberScreen + 1], iTween.Hash("position", refIn.transform.position, "time", 1));

            textTutoUI.text = textLocalizedTutorial.exerciseList[0].textTutorial[numberScreen + 1].GetLocalizedText(language);

            // Every advance hides handTouch, and the screen 3 and screen 5 branches show it again.
            handTouch.SetActive(false);
        }

        numberScreen++;

        // The counter is tested after the increment, so each branch reacts to the screen that has
        // just slid in.
        if (numberScreen >= 9)
        {

            PersistentData.achievementsRequirements[1] = 1;

            ExitTutorial();
        }
        else if (numberScreen == 2)
        {
            handSlide.SetActive(true);

        }
        else if (numberScreen == 3)
        {
            handSlide.SetActive(false);
            handTouch.SetActive(true);

        }
        else if (numberScreen == 5)
        {
            handTouch.SetActive(true);

        }
        else if (numberScreen == 6)
        {

            popUp.SetActive(true);

        }
        else if (numberScreen == 7)
        {

            popUpCell.SetActive(true);
            popUp.SetActive(false);

        }

    }




    public void ExitTutorial()
    {
        // When PersistentData.loadedFromProfile is set, Profile is added on top and Tutorial is
        // unloaded. Otherwise Login replaces the scene, and because LoadScene takes effect on the
        // next frame, the pref write after it still runs.
        if (PersistentData.loadedFromProfile)
        {
            StartCoroutine(LoadAsyncLevel("Profile", "Tutorial"));


        }
        else
        {

            SceneManager.LoadScene("Login");


            PlayerPrefs.SetInt("HasSeenTutorial", 1);
        }

        Debug.Log("Saliendo del Tutorial");


    }

    IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {
        // In additive mode the Tutorial scene stays open until the load finishes, so its event
        // system and audio listener are switched off as soon as the load starts.
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

        UIEventSystem.SetActive(false);
        sceneAudioListener.enabled = false;
        while (!asyncOp.isDone)
        {
            yield return null;
        }


        // An empty name skips unloading and leaves the current scene loaded.
        if (unloadLevelName != string.Empty)
        {

            SceneManager.UnloadScene(unloadLevelName);
        }
    }
}
