/*
 * Drives the interface of a collaborative exercise scene: a home panel with the best score of each
 * of three exercises, a context screen, a countdown, gameplay and a score feedback screen. Awake
 * loads the stored best scores for the current game from PlayerPrefs. SetScoresExercisesColl
 * highlights the top score, writes the scores back and, after a new record, posts the gain through
 * the score API. GoToContexExercise picks exercise 1–3 and sets isContex, so Update runs
 * SlicePanel each frame; dragging the countdown panel past half the canvas width slides it in, and
 * the transition's callback starts the countdown. The gameplay controller's events feed ShowScore
 * and ChangeFaceCharacter during play and GoToFeedback at the end. GoToFeedback's iTween counters
 * call back by method name into FinishPointsCount or PlayNarratorAudio, while coroutines duck or
 * cross-fade the music around narrator clips.
 */
using UnityEngine;
using System.Collections;
using GameUtilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using Api;
using LorbeNix;

public class Interfaz_Col_manager : MonoBehaviour
{
    public string debugString;
    public ExerciseCollabGameplay_ctrl exercise;

    public LocalizationCollExercise_scrObj textExercise;
    public LocalizedTextGameplay_scrObj textGameplayEx;
    public ExerciseCollSetup_scrObj textScenesColl;
    public AudioLocalizationColl_scrObj audioNarratorColl;

    public APIScoreCtrl apiScore;
    public APIRegisterDeviceCtrl apiRegisterDevice;
    public APICollaborativeCtrl apiCollaborative;
    public APIConnector api;
    /// <summary>
    /// Game index read from the gameplay controller in Awake; values 0–3 pick the PlayerPrefs key
    /// "CollGame1".."CollGame4", the achievement counter and the localization entry used
    /// throughout.
    /// </summary>
    int idExercise;

    /// <summary>
    /// Language index passed to every GetLocalizedText and GetLocalizedAudio call; it is read once
    /// in Awake, so a later change in PersistentData does not reach this scene.
    /// </summary>
    int language;

    #region CharTemplates
    [Header("Anim Contex Ex1")]
    public GameObject characterPrefabEx1;
    public Transform parentCharacterContextEx1;
    CharacterContx_ctrl charControllerContxEx1;
    public string nameAnimationEx1;

    [Header("Anim Contex Ex2")]
    public GameObject characterPrefabEx2;
    public Transform parentCharacterContextEx2;
    CharacterContx_ctrl charControllerContxEx2;
    public string nameAnimationEx2;

    [Header("Anim Contex Ex3")]
    public GameObject characterPrefabEx3;
    public Transform parentCharacterContextEx3;
    CharacterContx_ctrl charControllerContxEx3;
    public string nameAnimationEx3;

    [Header("Anim FeedBack")]
    public GameObject characterPrefabFBGood;
    public Transform parentCharacterContextFB;
    public RectTransform parentCharacterFB;
    CharacterContx_ctrl charControllerContxFBGood;
    public string nameAnimationFBGood;

    public Transform parentCharacterContextFB2;
    public Transform parentCharacterContextFB3;

    public GameObject characterPrefabFBBad;
    CharacterContx_ctrl charControllerContxFBBad;
    public string nameAnimationFBBad;
    #endregion

    [Header("Score")]
    [ReadOnly]
    public int countScore;
    /// <summary>
    /// Counts detected moves for ChangeFaceCharacter, which resets it to 0 on every second move.
    /// </summary>
    int auxCountScore;

    [Header("Conditions")]
    public bool needDevice;
    public bool needRefresh;

    [Header("Score Stars")]
    public int firstStar;
    public int secondStar;
    public int thirdStar;

    #region AudioVars
    [Header("Sounds")]
    public AudioSource feedBExerciseAudio;
    public AudioSource contexExerciseAudio;

    public AudioClip newRecordAudio;
    public AudioClip messagePopUpAudio;
    public AudioClip contxtAudio;
    public AudioClip countdownAudio;
    public AudioClip starExcAudio;
    public AudioClip scoreCounter;
    public AudioClip tickTackAudio;
    public AudioClip endExcAudio;
    public AudioClip feedbackAudio;

    public AudioMixerGroup effectsAudioGroup;

    public AudioClip getStarAudio;
    public AudioClip jumpAudio;
    /// <summary>
    /// Set the first time the timer reaches five seconds or less, so the tick-tack sound plays
    /// once; only Start clears it.
    /// </summary>
    bool isTickTack;

    [Header("Narrator")]
    public AudioSource narratorAudio;
    public AudioClip narratorContext;
    public AudioClip narratorGoodFeedBack;
    public AudioClip narratorBadFeedBack;
    #endregion

    #region ScoreVars
    [Header("Score")]
    public int points;

    public Text scoreGameplayColl;
    public Text bestScoreFB;
    public Text currentScoreFB;
    #endregion

    #region InterfazVars
    [Header("Interface")]
    public float alphaSlot;
    public float duration;

    public Color slotColorOn;
    public Color slotColorOff;

    public Image slotNextScreen;
    /// <summary>
    /// Slot image size saved in Start and restored when a drag ends, undoing the stretching done
    /// while the finger moves.
    /// </summary>
    Vector2 startSlotScreen;

    public Text txt_TimeExercise;

    public GameObject tweenMsg;
    public GameObject panelStarsExercise;
    public GameObject msgExercise;
    public Text textMsgExercise;

    public Sprite[] facesCharactersEx1;
    public Sprite[] facesCharactersEx2;
    public Sprite[] facesCharactersEx3;
    [SerializeField]
    int currentFace;
    public Image faceChar;
    bool changeTexture;
    public Text contexText;
    public Text feedbackText;

    #endregion

    #region Panels
    [Header("Panels")]
    public GameObject uiGamePlay;
    public GameObject uiContextualization;
    public GameObject countDownAnim;
    public GameObject uiFeedback;

    public RectTransform canvasRect;

    public GameObject posRefLeft;
    public GameObject posRefMid;
    public GameObject posStartFeed;
    public GameObject posRefRight;

    public GameObject panelHomeColl;
    public GameObject contexExercises;
    public GameObject[] parentsAnimContex;

    public GameObject panelCountDownObj;
    public GameObject panelParentCtrl;

    /// <summary>
    /// World and anchored positions of the context panel captured in Start; panels tween back to
    /// the world one, and FadeDrag snaps the dragged panel to the anchored one.
    /// </summary>
    Vector3 startPosContexColl;
    Vector2 startPosContexColl2D;

    public Text finalDateColl;
    public Text textScoreGameplayColl;
    public Text textCurrentScoreFB;
    public Text textHighScoreFB;
    public Text[] textHighScoreExColl;
    public GameObject[] btnShareFB;
    public Text[] textTitlesExColl;

    public Text scoreTitleFB;
    public Text highscoreTitleFB;
    public Text textFinishDate;

    public GameObject labelUpdateScore;
    public Text textLabelUpdateScore;


    /// <summary>
    /// Exercise chosen on the home panel, 1 to 3; every per-exercise array here is indexed with
    /// numberExColl - 1.
    /// </summary>
    public int numberExColl;
    /// <summary>
    /// Best score per exercise, filled from PlayerPrefs in Awake and rewritten by
    /// FinishPointsCount; SetScoresExercisesColl reads entries 0 to 2.
    /// </summary>
    public int[] currentScoreExColl;
    /// <summary>
    /// Best score seen by the previous SetScoresExercisesColl call, used to compute how much a new
    /// record adds.
    /// </summary>
    public int oldHighScore;
    /// <summary>
    /// Raised by FinishPointsCount and cleared once SetScoresExercisesColl has sent the gain, so a
    /// score is posted at most once per record.
    /// </summary>
    public bool isHighScore;

    public GameObject[] cupHighScoreHome;
    public Image[] bgHighScoreExHome;

    /// <summary>
    /// Anchored position of the first home background, used as the shifted position of the
    /// highlighted best entry.
    /// </summary>
    public Vector2 posBgHighScore;

    public Image scoreObjColl;
    public Color colorHighScore;
    public Color blueColor;
    public Color magentaColor;
    /// <summary>
    /// While true, Update lets SlicePanel read touches and check the panel position.
    /// </summary>
    bool isContex;
    #endregion

    #region PanelCountDown
    public RectTransform panelCountDown;
    /// <summary>
    /// isLerping is true while FadeDrag runs, which stops a second snap-back from starting;
    /// isCountdown stops all drag handling once the countdown has been triggered.
    /// </summary>
    bool isLerping;
    bool isCountdown;

    /// <summary>
    /// startPos is the panel's off-screen start, used to tell whether a drag moved it; endPos (0,
    /// 1) is used with Vector2.Scale to zero x and keep y.
    /// </summary>
    Vector2 startPos;
    Vector2 endPos;
    public bool isTouched;

    /// <summary>
    /// Coroutine handles kept so a running fade can be stopped before another is started on the
    /// same audio sources or panel.
    /// </summary>
    IEnumerator coroutineRef;
    IEnumerator coroutineClose;
    IEnumerator coroutineAudio;
    IEnumerator coroutineNarrator;

    Touch touch;

    /// <summary>
    /// Invoked by FadeParameters when a slide finishes; Start subscribes OnStartCountDown, so the
    /// countdown begins once the panel is in place.
    /// </summary>
    public System.Action onTransitionFinished;
    public System.Action onStartMovement;

    #endregion

    [TextArea(2, 20), Header("TEST --------------------- ")]
    public string dDebug;

    /// <summary>
    /// City names indexed by PersistentData.city when the score request is built.
    /// </summary>
    public string[] cities;

    private void Awake()
    {
        language = PersistentData.languange;
        api = GameObject.Find("APIConnector").GetComponent<APIConnector>();
        apiScore = new APIScoreCtrl(api);
        apiCollaborative = new APICollaborativeCtrl(api);
        apiRegisterDevice = new APIRegisterDeviceCtrl(api);

        // The game index must be known before the stored scores are parsed, because it selects the
        // PlayerPrefs key.
        idExercise = exercise.GetIdExerciseColl();
        if (idExercise == 0)
        {
            // The stored value has the form "a_b_c" as written by SetScoresExercisesColl; each
            // part is parsed into the slot with the same index, so "120_0_45" gives [120, 0, 45].
            // The array needs at least as many slots as there are parts.
            for (int i = 0; i < PlayerPrefs.GetString("CollGame1").Split(new char[] { '_' }).Length; i++)
            {
                currentScoreExColl[i] = int.Parse(PlayerPrefs.GetString("CollGame1").Split(new char[] { '_' })[i]);
            }
        }
        else if (idExercise == 1)
        {
            for (int i = 0; i < PlayerPrefs.GetString("CollGame2").Split(new char[] { '_' }).Length; i++)
            {
                currentScoreExColl[i] = int.Parse(PlayerPrefs.GetString("CollGame2").Split(new char[] { '_' })[i]);
            }
        }
        else if (idExercise == 2)
        {
            for (int i = 0; i < PlayerPrefs.GetString("CollGame3").Split(new char[] { '_' }).Length; i++)
            {
                currentScoreExColl[i] = int.Parse(PlayerPrefs.GetString("CollGame3").Split(new char[] { '_' })[i]);
            }
        }
        else if (idExercise == 3)
        {
            for (int i = 0; i < PlayerPrefs.GetString("CollGame4").Split(new char[] { '_' }).Length; i++)
            {
                currentScoreExColl[i] = int.Parse(PlayerPrefs.GetString("CollGame4").Split(new char[] { '_' })[i]);
            }
        }
        // Captured before SetScoresExercisesColl moves any background, so later calls can return
        // the highlighted entry to this original spot.
        posBgHighScore = bgHighScoreExHome[0].rectTransform.anchoredPosition;
        // Starts the delayed fill animation of the objective bar and shows the finish date.
        SetScoreObjective();
    }

    void Start()
    {
        points = 0;
        // Runs the score refresh with points at 0 and isHighScore false, so nothing is sent, but
        // the scores are written back and the game's achievement counter is incremented.
        SetScoresExercisesColl();
        Debug.Log(labelUpdateScore.transform.localPosition);
        // Puts the countdown panel just past the right edge of the canvas; it is slid in by
        // dragging and snaps to the centre once past half the width.
        panelCountDown.anchoredPosition = new Vector2(canvasRect.rect.width, panelCountDown.anchoredPosition.y);
        startSlotScreen = slotNextScreen.rectTransform.sizeDelta;

        #region Sounds
        contexExerciseAudio.Play();
        #endregion

        #region Interface
        textScoreGameplayColl.text = "0";

        //Textos contextualización
        contexText.text = textExercise.exerciseList[idExercise].context[0].text.GetLocalizedText(language);
        feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood[0].text.GetLocalizedText(language);

        //textos titulos
        for (int i = 0; i < textTitlesExColl.Length; i++)
        {
            // Titles and the feedback labels below come from entry 0 of textScenesColl for every
            // game, not from the idExercise entry.
            textTitlesExColl[i].text = textScenesColl.exerciseList[0].titleExercise[i].GetLocalizedText(language);
        }

        //audios
        narratorAudio.clip = audioNarratorColl.exerciseList[idExercise].contex[0].GetLocalizedAudio(language);
        Debug.Log(narratorAudio.clip.name);

        //txt feedback
        scoreTitleFB.text = textScenesColl.exerciseList[0].currentScore.GetLocalizedText(language);
        highscoreTitleFB.text = textScenesColl.exerciseList[0].highScore.GetLocalizedText(language);
        textFinishDate.text = textScenesColl.exerciseList[0].finishDate.GetLocalizedText(language);
        textLabelUpdateScore.text = textScenesColl.exerciseList[0].updateScoreGood.GetLocalizedText(language);

        parentCharacterFB.anchoredPosition = new Vector2(0, parentCharacterFB.anchoredPosition.y);

        // One animated character per exercise is created under its context parent and set to start
        // its animation when it spawns.
        charControllerContxEx1 = CreateCharacter(characterPrefabEx1, parentCharacterContextEx1);
        charControllerContxEx1.startAnimation = nameAnimationEx1;
        charControllerContxEx1.playOnStart = true;
        characterPrefabEx1.SetActive(true);

        charControllerContxEx2 = CreateCharacter(characterPrefabEx2, parentCharacterContextEx2);
        charControllerContxEx2.startAnimation = nameAnimationEx2;
        charControllerContxEx2.playOnStart = true;
        characterPrefabEx2.SetActive(true);

        charControllerContxEx3 = CreateCharacter(characterPrefabEx3, parentCharacterContextEx3);
        charControllerContxEx3.startAnimation = nameAnimationEx3;
        charControllerContxEx3.playOnStart = true;
        characterPrefabEx3.SetActive(true);

        #endregion

        #region Delegates

        // The gameplay controller calls ShowScore and ChangeFaceCharacter on every detected move
        // and GoToFeedback when the exercise ends.
        exercise.onDetectMove += ShowScore;
        exercise.onDetectMove += ChangeFaceCharacter;
        exercise.onFinishExercise += GoToFeedback;

        onTransitionFinished += OnStartCountDown;
        dDebug = LorbeNix.DDebug.DelegatesList(onTransitionFinished.GetInvocationList());

        #endregion

        #region PanelCountDownVars

        startPos = panelCountDown.anchoredPosition;
        endPos = new Vector2(0.0f, 1.0f);

        startPosContexColl = contexExercises.transform.position;
        RectTransform contxRect = contexExercises.GetComponent<RectTransform>();

        if (contxRect != null)
        {
            startPosContexColl2D = contxRect.anchoredPosition;
        }

        isCountdown = false;
        isLerping = false;
        #endregion

        // Slot colour is saved as the on colour from the image's current colour.
        uiGamePlay.SetActive(false);
        msgExercise.SetActive(false);
        slotColorOn = slotNextScreen.color;
        isTickTack = false;
    }

    void Update()
    {
        // The timer text is only refreshed while time remains, so it keeps its last value at 0.
        if (exercise.GetTimeLeft() > 0)
        {
            // Shows whole seconds: Floor turns 12.7 into 12, and "{00}" is just argument 0 with no
            // zero padding.
            txt_TimeExercise.text = string.Format("{00}", Mathf.Floor(exercise.SetSeconds()));
        }

        // Also true once time has run out, but the flag keeps this to a single sound.
        if (exercise.GetTimeLeft() <= 5 && !isTickTack)
        {
            isTickTack = true;
            PlaySound.PlayOneShot(tickTackAudio, 0.5f);
        }

        // SlicePanel is polled every frame while a context screen is open, not only on touch
        // events.
        if (isContex)
        {
            SlicePanel(panelCountDown);
        }
    }

    public void OnStartCountDown()
    {
        // Reached through onTransitionFinished after GoToCountDown's slide; it silences the home
        // music and hides the context panel before the countdown animation plays.
        contexExerciseAudio.Stop();
        FinishTweenBack();
        PlaySound.PlayOneShot(countdownAudio, 1.0f);
        countDownAnim.SetActive(true);
        Debug.Log("CUENTA REGRESIVA INICIALIZADA");
    }

    public void SlicePanel(RectTransform objectToMove)
    {
        // Only the first touch is read, and touches are ignored once the countdown has started.
        if (Input.touchCount > 0 && !isCountdown)
        {
            touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    isTouched = true;
                    break;
                case TouchPhase.Moved:
                    // Dragging left gives a negative delta, so the slot widens by 0.2 of the drag
                    // while the panel moves 1.5 times the drag; a 100-pixel swipe left moves the
                    // panel 150 pixels left and widens the slot by 20.
                    slotNextScreen.rectTransform.sizeDelta = new Vector2(slotNextScreen.rectTransform.sizeDelta.x - (touch.deltaPosition.x * 0.2f), slotNextScreen.rectTransform.sizeDelta.y);
                    panelCountDown.anchoredPosition = new Vector3(objectToMove.anchoredPosition.x + touch.deltaPosition.x * 1.5f, objectToMove.anchoredPosition.y, 0);
                    break;
                case TouchPhase.Ended:
                    slotNextScreen.rectTransform.sizeDelta = startSlotScreen;
                    // A snap-back runs only if the panel left its start and no snap-back is
                    // already running; any earlier handle is stopped first.
                    if (!isLerping && startPos != objectToMove.anchoredPosition)
                    {
                        if (coroutineRef != null)
                        {
                            StopCoroutine(coroutineRef);
                        }
                        // Moves at 500 units per second, so a panel 300 units away from the target
                        // takes 0.6 seconds.
                        coroutineRef = FadeDrag(objectToMove, objectToMove.anchoredPosition, startPosContexColl2D, 500);
                        StartCoroutine(coroutineRef);
                    }
                    isTouched = false;
                    break;
            }
        }
        // Checked every frame, even with no touch: once the panel's x is below half the canvas
        // width, for example 480 on a 1080-wide canvas, the countdown starts.
        if (!isCountdown)
        {
            if (panelCountDown.anchoredPosition.x < canvasRect.rect.width / 2)
            {
                GoToCountDown(objectToMove);
            }
        }
    }

    public void GoToCountDown(RectTransform objectToMove)
    {
        // Set first so the next frame's SlicePanel neither reads touches nor triggers this again.
        isCountdown = true;

        // Slides from the current spot to x = 0 at the same y over half a second; FadeParameters
        // then raises onTransitionFinished.
        coroutineClose = FadeParameters(objectToMove, objectToMove.anchoredPosition, Vector2.Scale(objectToMove.anchoredPosition, endPos), 0.5f);
        StopCoroutine(coroutineNarrator);
        narratorAudio.Stop();
        StartCoroutine(coroutineClose);
    }

    public void ExitExercise(string sceneName)
    {
        PersistentData.hasFinish = true;

        // When the scene was opened from the profile, the profile scene is loaded additively
        // before this one is unloaded; otherwise the scene is just unloaded.
        if (PersistentData.loadedFromProfile)
        {
            PersistentData.loadedFromProfile = false;
            StartCoroutine(LoadAsyncLevel("Profile", sceneName));
        }
        else
        {
            SceneManager.UnloadScene(sceneName);
        }
    }

    public void ChangeFaceCharacter()
    {
        auxCountScore++;
        // Acts on every second detected move: it shows a gameplay message if none is visible and
        // swaps the face of the current exercise; other exercise numbers leave the face unchanged.
        if (auxCountScore == 2)
        {
            ChangeTextGameplay();
            switch (numberExColl)
            {
                case 1:
                    LoadTexture(facesCharactersEx1);
                    break;
                case 2:
                    LoadTexture(facesCharactersEx2);
                    break;
                case 3:
                    LoadTexture(facesCharactersEx3);
                    break;
            }
            auxCountScore = 0;
        }
    }

    public void LoadTexture(Sprite[] faces)
    {
        int oldNumber = currentFace;
        // Random.Range with ints excludes the upper bound, so any sprite index can be drawn; a
        // draw equal to the old index repeats the call until it differs.
        currentFace = UnityEngine.Random.Range(0, faces.Length);

        if (currentFace == oldNumber)
        {
            LoadTexture(faces);
        }
        else
        {
            faceChar.sprite = faces[currentFace];
        }
    }

    public void ChangeTextGameplay()
    {
        // A message is only chosen while the message object is hidden, so a visible message keeps
        // its text; Range(0, 4) picks one of entries 0 to 3.
        if (!msgExercise.activeSelf)
        {
            msgExercise.SetActive(true);
            textMsgExercise.text = textGameplayEx.exerciseList[0].msgGameplay[UnityEngine.Random.Range(0, 4)].GetLocalizedText(language);
        }
    }

    public void ShowScore()
    {
        points = exercise.GetPoints();
        textScoreGameplayColl.text = points.ToString();
    }

    /// <summary>
    /// At least 30% of the maximum points counts as good. For example, with a maximum of 100, 30
    /// points is good. Each branch sets its narrator clip, which FinishPointsCount or
    /// PlayNarratorAudio plays when the count ends.
    /// </summary>
    public void GoToFeedback()
    {
        PersistentData.hasFinish = true;
        // The gameplay is restarted first, but the points field still holds the score of the run
        // that just ended and is used below.
        exercise.RestartExercise();
        if (points >= exercise.GetMaxPointsColl() * 0.3f)
        {
            // The feedback prefab is the character set by GoToContexExercise for this exercise;
            // the parent chosen here is the one whose first child GoToHomeCollFromFB and
            // RefreshExerciseColl later destroy.
            switch (numberExColl)
            {
                case 1:
                    charControllerContxFBGood = CreateCharacter(characterPrefabFBGood, parentCharacterContextFB);
                    break;
                case 2:
                    charControllerContxFBGood = CreateCharacter(characterPrefabFBGood, parentCharacterContextFB2);
                    break;
                case 3:
                    charControllerContxFBGood = CreateCharacter(characterPrefabFBGood, parentCharacterContextFB3);
                    break;
            }
            charControllerContxFBGood.startAnimation = nameAnimationFBGood;
            charControllerContxFBGood.playOnStart = true;
            feedBExerciseAudio.Play();

            narratorAudio.clip = audioNarratorColl.exerciseList[idExercise].feedbackGood[numberExColl - 1].GetLocalizedAudio(language);

            feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood[numberExColl - 1].text.GetLocalizedText(language);
        }
        else
        {
            switch (numberExColl)
            {
                case 1:
                    charControllerContxFBBad = CreateCharacter(characterPrefabFBBad, parentCharacterContextFB);
                    break;
                case 2:
                    charControllerContxFBBad = CreateCharacter(characterPrefabFBBad, parentCharacterContextFB2);
                    break;
                case 3:
                    charControllerContxFBBad = CreateCharacter(characterPrefabFBBad, parentCharacterContextFB3);
                    break;
            }
            charControllerContxFBBad.startAnimation = nameAnimationFBBad;
            charControllerContxFBBad.playOnStart = true;

            narratorAudio.clip = audioNarratorColl.exerciseList[idExercise].feedbackBad[numberExColl - 1].GetLocalizedAudio(language);

            feedbackText.text = textExercise.exerciseList[idExercise].feedbackBad[numberExColl - 1].text.GetLocalizedText(language);
        }

        uiFeedback.SetActive(true);
        // The feedback panel slides onto the gameplay panel's position over one second, and
        // HideGameplay then turns gameplay off.
        iTween.MoveTo(uiFeedback, iTween.Hash("position", uiGamePlay.transform.position, "time", 1, "oncomplete", "HideGameplay", "oncompletetarget", this.gameObject));
        PlaySound.PlayOneShot(endExcAudio, 1.0f);

        textCurrentScoreFB.text = "0";
        textHighScoreFB.text = "0";

        Debug.Log("El puntaje fue: " + points);

        // The comparison is strict, so matching the stored best, say 80 against 80, takes the
        // not-a-record branch.
        if (currentScoreExColl[numberExColl - 1] < points)
        {
            Debug.Log("New Highscore");
            // iTween calls the update and completion handlers by method name on this object, so
            // renaming any of those methods stops the counters or the follow-up steps without a
            // compile error.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", points, "time", 1.0f, "onupdatetarget", this.gameObject, "onupdate", "OnUpdateCurrentScoreFeedback"));
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", points, "time", 1.0f, "onupdatetarget", this.gameObject, "onupdate", "OnUpdateHighScoreFeedback", "oncomplete", "FinishPointsCount", "oncompletetarget", this.gameObject));
        }
        else
        {
            Debug.Log("NOT Highscore");

            // The current-score counter's completion plays the narrator here, while the best-score
            // counter counts up to the stored value with no completion step.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", points, "time", 1.0f, "onupdatetarget", this.gameObject, "onupdate", "OnUpdateCurrentScoreFeedback", "oncomplete", "PlayNarratorAudio", "oncompletetarget", this.gameObject));
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", currentScoreExColl[numberExColl - 1], "time", 1.0f, "onupdatetarget", this.gameObject, "onupdate", "OnUpdateHighScoreFeedback"));
        }

        // Clears the in-game score text for the next run once the feedback counters are set up.
        textScoreGameplayColl.text = "0";
    }

    /// <summary>
    /// Restarts the feedback music and plays the narrator clip chosen in GoToFeedback over it at
    /// reduced volume.
    /// </summary>
    void PlayNarratorAudio()
    {
        feedBExerciseAudio.Play();

        if (coroutineNarrator != null)
        {
            StopCoroutine(coroutineNarrator);
        }
        coroutineNarrator = FadeOutMusicNarrator(feedBExerciseAudio, narratorAudio);
        StartCoroutine(coroutineNarrator);
    }

    void HideGameplay()
    {
        uiGamePlay.SetActive(false);
    }

    /// <summary>
    /// Assigning the int cast back into the float drops the fraction, so 57.8 is shown as "57".
    /// </summary>
    void OnUpdateCurrentScoreFeedback(float newValue)
    {
        newValue = (int)newValue;
        textCurrentScoreFB.text = newValue.ToString();
    }

    void OnUpdateHighScoreFeedback(float newValue)
    {
        newValue = (int)newValue;
        textHighScoreFB.text = newValue.ToString();
    }

    void PlayAudioFeedback()
    {
        feedBExerciseAudio.Play();
    }

    /// <summary>
    /// Completion step of the record counter: it ducks the music for the narrator, plays the record
    /// sound on the effects mixer group, stores the new best and sets isHighScore. The refresh at
    /// the end then sends the gain and writes the scores.
    /// </summary>
    void FinishPointsCount()
    {
        if (coroutineNarrator != null)
        {
            StopCoroutine(coroutineNarrator);
        }
        coroutineNarrator = FadeOutMusicNarrator(feedBExerciseAudio, narratorAudio);
        StartCoroutine(coroutineNarrator);

        PlaySound.PlayOneShot(effectsAudioGroup, newRecordAudio, 1.0f);
        currentScoreExColl[numberExColl - 1] = points;
        isHighScore = true;
        SetScoresExercisesColl();
    }

    public void TestLoadScene()
    {
        SceneManager.LoadScene("Pre_Collaboratives");
    }

    public void GoToMenu()
    {
        StartCoroutine(LoadAsyncLevel("MainMenu", this.gameObject.scene.name));
        Debug.Log("Volviendo a menu.....");
    }

    public void GoToProfile()
    {
        StartCoroutine(LoadAsyncLevel("Profile", this.gameObject.scene.name));
        Debug.Log("Cargando Profile....");
    }

    /// <summary>
    /// Loads the target scene on top of this one and disables this scene's audio listener and event
    /// system while both are loaded; the parent must have children named "camera_UI" and
    /// "EventSystem". This scene is unloaded only after the load completes.
    /// </summary>
    IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        this.transform.parent.FindChild("camera_UI").GetComponent<AudioListener>().enabled = false;
        this.transform.parent.FindChild("EventSystem").gameObject.SetActive(false);
        while (!asyncOp.isDone)
        {
            yield return null;
        }
        SceneManager.UnloadScene(unloadLevelName);
    }

    public void GoToContexExercise(int idExerciseCol)
    {
        // Setting isContex makes Update start polling SlicePanel; points are reset for the coming
        // run.
        isContex = true;
        points = 0;
        for (int i = 0; i < parentsAnimContex.Length; i++)
        {
            parentsAnimContex[i].SetActive(false);
        }

        if (panelCountDownObj.transform.position.x == float.NaN)
        {
            panelCountDownObj.transform.position = posStartFeed.transform.position;
        }
        panelCountDownObj.SetActive(true);

        // The three cases differ only in the exercise number and the arrays used; any other value
        // leaves numberExColl unchanged and shows no context animation.
        switch (idExerciseCol)
        {
            case 1:
                numberExColl = 1;
                exercise.SetIdExerciseColl(numberExColl);
                contexText.text = textExercise.exerciseList[idExercise].context[numberExColl - 1].text.GetLocalizedText(language);
                feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood[numberExColl - 1].text.GetLocalizedText(language);
                if (!contexExercises.activeSelf)
                {
                    contexExercises.SetActive(true);
                }
                parentsAnimContex[0].SetActive(true);
                faceChar.sprite = facesCharactersEx1[0];
                // The context panel slides into the home panel's place while the home panel slides
                // out to the left, both over one second.
                iTween.MoveTo(contexExercises, iTween.Hash("position", panelHomeColl.transform.position, "time", 1));
                iTween.MoveTo(panelHomeColl, iTween.Hash("position", posRefLeft.transform.position, "time", 1));

                // Both feedback prefabs are replaced with this exercise's character, so
                // GoToFeedback shows the same character whatever the result.
                characterPrefabFBBad = characterPrefabEx1;
                characterPrefabFBGood = characterPrefabEx1;
                break;
            case 2:
                numberExColl = 2;
                exercise.SetIdExerciseColl(numberExColl);
                contexText.text = textExercise.exerciseList[idExercise].context[numberExColl - 1].text.GetLocalizedText(language);
                feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood[numberExColl - 1].text.GetLocalizedText(language);
                if (!contexExercises.activeSelf)
                {
                    contexExercises.SetActive(true);
                }
                parentsAnimContex[1].SetActive(true);
                faceChar.sprite = facesCharactersEx2[0];
                iTween.MoveTo(contexExercises, iTween.Hash("position", panelHomeColl.transform.position, "time", 1));
                iTween.MoveTo(panelHomeColl, iTween.Hash("position", posRefLeft.transform.position, "time", 1));

                characterPrefabFBBad = characterPrefabEx2;
                characterPrefabFBGood = characterPrefabEx2;
                break;
            case 3:
                numberExColl = 3;
                exercise.SetIdExerciseColl(numberExColl);
                contexText.text = textExercise.exerciseList[idExercise].context[numberExColl - 1].text.GetLocalizedText(language);
                feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood[numberExColl - 1].text.GetLocalizedText(language);
                if (!contexExercises.activeSelf)
                {
                    contexExercises.SetActive(true);
                }
                parentsAnimContex[2].SetActive(true);
                faceChar.sprite = facesCharactersEx3[0];
                iTween.MoveTo(contexExercises, iTween.Hash("position", panelHomeColl.transform.position, "time", 1));
                iTween.MoveTo(panelHomeColl, iTween.Hash("position", posRefLeft.transform.position, "time", 1));

                characterPrefabFBBad = characterPrefabEx3;
                characterPrefabFBGood = characterPrefabEx3;
                break;
        }

        // Uses numberExColl as set above; the narrator coroutine ducks the home music while the
        // clip plays.
        narratorAudio.clip = audioNarratorColl.exerciseList[idExercise].contex[numberExColl - 1].GetLocalizedAudio(language);

        if (coroutineNarrator != null)
        {
            StopCoroutine(coroutineNarrator);
        }
        coroutineNarrator = FadeOutMusicNarrator(contexExerciseAudio, narratorAudio);
        StartCoroutine(coroutineNarrator);
        Debug.Log(exercise.GetIdExerciseColl());
    }

    /// <summary>
    /// Reverses the context slide and, through the FinishTweenBack callback, clears isContex and
    /// hides the context panel.
    /// </summary>
    public void GoToHomeCollFromContex()
    {
        StopCoroutine(coroutineNarrator);
        narratorAudio.Stop();
        // Needed because stopping the narrator coroutine midway would leave the music at the
        // ducked 0.05 volume.
        contexExerciseAudio.volume = 1.0f;

        iTween.MoveTo(panelHomeColl, iTween.Hash("position", posRefMid.transform.position, "time", 1, "oncomplete", "FinishTweenBack", "oncompletetarget", this.gameObject));
        panelCountDownObj.SetActive(false);
        iTween.MoveTo(contexExercises, iTween.Hash("position", startPosContexColl, "time", 1));
    }

    /// <summary>
    /// Returns from feedback to the home panel; the feedback character created by GoToFeedback is
    /// the first child of the parent for this exercise and is destroyed here.
    /// </summary>
    public void GoToHomeCollFromFB()
    {
        switch (numberExColl)
        {
            case 1:
                Destroy(parentCharacterContextFB.transform.GetChild(0).gameObject);
                break;
            case 2:
                Destroy(parentCharacterContextFB2.transform.GetChild(0).gameObject);
                break;
            case 3:
                Destroy(parentCharacterContextFB3.transform.GetChild(0).gameObject);
                break;
        }
        StopCoroutine(coroutineNarrator);
        narratorAudio.Stop();
        feedBExerciseAudio.volume = 1.0f;

        if (coroutineAudio != null)
        {
            StopCoroutine(coroutineAudio);
        }
        // Cross-fades from the feedback music back to the home music over one second.
        coroutineAudio = FadeOutMusic(contexExerciseAudio, feedBExerciseAudio, 1.0f);
        StartCoroutine(coroutineAudio);

        panelHomeColl.SetActive(true);
        countDownAnim.SetActive(false);
        // Both flags are cleared so a new context screen can accept a drag and trigger its own
        // countdown.
        isCountdown = false;
        isContex = false;
        // The countdown panel goes back to its feedback start point, ready for the next exercise.
        panelCountDownObj.transform.position = posStartFeed.transform.position;
        // Moves the score update label back to local (0, 350), the same position GetAcumScoreRes
        // sends it to.
        iTween.MoveTo(labelUpdateScore, iTween.Hash("position", new Vector3(0, 350, 0), "time", 1, "islocal", true));
        iTween.MoveTo(panelHomeColl, iTween.Hash("position", posRefMid.transform.position, "time", 1));
        // The feedback panel is deactivated only once its slide-out finishes.
        iTween.MoveTo(uiFeedback, iTween.Hash("position", startPosContexColl, "time", 1, "oncomplete", "DesactiveFBPanel", "oncompletetarget", this.gameObject));
    }

    public void DesactiveFBPanel()
    {
        uiFeedback.SetActive(false);
    }

    /// <summary>
    /// Replays the current exercise: it clears the feedback character and audio like
    /// GoToHomeCollFromFB, but reopens the context panel with the countdown panel reset, so the
    /// player can drag again.
    /// </summary>
    public void RefreshExerciseColl()
    {
        switch (numberExColl)
        {
            case 1:
                Destroy(parentCharacterContextFB.transform.GetChild(0).gameObject);
                break;
            case 2:
                Destroy(parentCharacterContextFB2.transform.GetChild(0).gameObject);
                break;
            case 3:
                Destroy(parentCharacterContextFB3.transform.GetChild(0).gameObject);
                break;
        }
        StopCoroutine(coroutineNarrator);
        narratorAudio.Stop();
        feedBExerciseAudio.volume = 1.0f;

        if (coroutineAudio != null)
        {
            StopCoroutine(coroutineAudio);
        }
        coroutineAudio = FadeOutMusic(contexExerciseAudio, feedBExerciseAudio, 1.0f);
        StartCoroutine(coroutineAudio);

        panelHomeColl.SetActive(true);
        countDownAnim.SetActive(false);

        if (panelCountDownObj.transform.position.x == float.NaN)
        {
            panelCountDownObj.transform.position = posStartFeed.transform.position;
        }

        // Always resets the position, whatever the check above decided.
        panelCountDownObj.transform.position = posStartFeed.transform.position;
        panelCountDownObj.SetActive(true);
        contexExercises.SetActive(true);
        isCountdown = false;
        // numberExColl is unchanged, so the same exercise runs again with points reset.
        isContex = true;
        points = 0;
        iTween.MoveTo(labelUpdateScore, iTween.Hash("position", new Vector3(0, 350, 0), "time", 1, "islocal", true));
        // The feedback panel slides away but stays active.
        iTween.MoveTo(uiFeedback, iTween.Hash("position", posStartFeed.transform.position, "time", 1));
    }

    /// <summary>
    /// Used as the completion of the home slide-back and called by OnStartCountDown; both hide the
    /// context panel and stop drag polling.
    /// </summary>
    public void FinishTweenBack()
    {
        isContex = false;
        contexExercises.SetActive(false);
        Debug.Log("TWEEN FINALIZADO");
    }

    public void SetScoreObjective()
    {
        finalDateColl.text = PersistentData.finishDateColl;
        Debug.Log(PersistentData.finishDateColl);
        int scoreObj = PersistentData.scoreObjectiveColl;
        int scoreAcum = PersistentData.scoreAcumColl;
        Debug.Log(scoreObj + " / " + scoreAcum);
        // Fills the objective bar from 0 to the accumulated share after a 1.5 second delay; 250
        // accumulated against an objective of 1000 fills it to 0.25.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", (float)scoreAcum / (float)scoreObj, "time", 1.0f, "delay", 1.5, "onupdatetarget", this.gameObject,
                                                    "onupdate", "OnUpdateFunctionSlider", "easetype", "easeOutQuad"));
    }

    void OnUpdateFunctionSlider(float newValue)
    {
        scoreObjColl.fillAmount = newValue;
    }

    /// <summary>
    /// GetComponentsInChildren includes the text itself, so the entry and all its child texts get
    /// magentaColor when isHigh is true and colorHighScore otherwise.
    /// </summary>
    void UpdateColorTextColl(int index, bool isHigh)
    {
        Text[] texts = textHighScoreExColl[index].GetComponentsInChildren<Text>();

        for (int i = 0; i < texts.Length; i++)
        {
            if (isHigh)
            {
                texts[i].color = magentaColor;
            }
            else
            {
                texts[i].color = colorHighScore;
            }
        }
    }

    /// <summary>
    /// Highlights the exercise with the best score, writes all scores back to PlayerPrefs and, when
    /// a record was just set, sends the increase over the previous best to the server. The
    /// background, cup and share button arrays are indexed by the same loop, so they need equal
    /// lengths; three score texts are read.
    /// </summary>
    public void SetScoresExercisesColl()
    {
        bool updateSocios = false;
        int diferenceScore = 0;

        // On a tie FindIndex returns the first match, so [40, 90, 90] gives best 90 at index 1.
        int bestScore = Mathf.Max(currentScoreExColl);
        Debug.Log(bestScore);
        List<int> scores = new List<int>(currentScoreExColl);
        int index = scores.FindIndex(score => score == bestScore);
        Debug.Log(index);

        // Only a call coming from FinishPointsCount has isHighScore set; with an old best of 70
        // and a new record of 90 the gain sent is 20.
        if ((points >= currentScoreExColl[index]) && isHighScore)
        {
            Debug.Log("Calculando diferencia....");
            diferenceScore = currentScoreExColl[index] - oldHighScore;
            updateSocios = true;
        }

        Debug.Log("La diferencia es:    " + diferenceScore);

        // Updated on every call, so the next record's gain is measured from the current best.
        oldHighScore = currentScoreExColl[index];

        for (int i = 0; i < bgHighScoreExHome.Length; i++)
        {
            if (i == index)
            {
                // The best entry gets the highlight colour, cup, share button and the shifted
                // background position.
                bgHighScoreExHome[index].color = colorHighScore;
                cupHighScoreHome[index].SetActive(true);
                btnShareFB[index].SetActive(true);
                bgHighScoreExHome[index].rectTransform.anchoredPosition = posBgHighScore;
                UpdateColorTextColl(i, true);

                // When the best score is 0, no exercise has a score, so the best entry is drawn
                // like the others.
                if (currentScoreExColl[index] == 0)
                {
                    cupHighScoreHome[i].SetActive(false);
                    UpdateColorTextColl(i, false);
                    bgHighScoreExHome[i].rectTransform.anchoredPosition = new Vector2(0, posBgHighScore.y);
                    btnShareFB[i].SetActive(false);
                    if (i == 1)
                    {
                        bgHighScoreExHome[i].color = blueColor;
                    }
                    else
                    {
                        bgHighScoreExHome[i].color = magentaColor;
                    }
                }
            }
            else
            {
                // Non-best entries move to x = 0 at the original y and lose the cup and share
                // button; entry 1 is blue and the others magenta.
                cupHighScoreHome[i].SetActive(false);
                UpdateColorTextColl(i, false);
                bgHighScoreExHome[i].rectTransform.anchoredPosition = new Vector2(0, posBgHighScore.y);
                btnShareFB[i].SetActive(false);
                if (i == 1)
                {
                    bgHighScoreExHome[i].color = blueColor;
                }
                else
                {
                    bgHighScoreExHome[i].color = magentaColor;
                }
            }
        }

        // scores was copied from the array before any change, so this does not alter the values.
        currentScoreExColl = scores.ToArray();

        // The saved string is built from these texts, so it has the "a_b_c" form that Awake
        // parses.
        textHighScoreExColl[0].text = currentScoreExColl[0].ToString();
        textHighScoreExColl[1].text = currentScoreExColl[1].ToString();
        textHighScoreExColl[2].text = currentScoreExColl[2].ToString();

        string scoreSave = textHighScoreExColl[0].text + "_" + textHighScoreExColl[1].text + "_" + textHighScoreExColl[2].text;
        Debug.Log(scoreSave);

        // Each call, including the one from Start, saves under this game's key and adds one to
        // this game's achievement counter at index 30 to 33.
        if (idExercise == 0)
        {
            PlayerPrefs.SetString("CollGame1", scoreSave);
            PersistentData.achievementsRequirements[30]++;
        }
        else if (idExercise == 1)
        {
            PlayerPrefs.SetString("CollGame2", scoreSave);
            PersistentData.achievementsRequirements[31]++;
        }
        else if (idExercise == 2)
        {
            PlayerPrefs.SetString("CollGame3", scoreSave);
            PersistentData.achievementsRequirements[32]++;
        }
        else if (idExercise == 3)
        {
            PlayerPrefs.SetString("CollGame4", scoreSave);
            PersistentData.achievementsRequirements[33]++;
        }

        // The label slides in to local y 213 while the request runs, and isHighScore is cleared so
        // the gain is sent only once.
        if (updateSocios)
        {
            iTween.MoveTo(labelUpdateScore, iTween.Hash("position", new Vector3(0, 213, 0), "time", 1, "islocal", true));
            isHighScore = false;
            GetAcumScore(diferenceScore);
        }
    }

    public void ActiveParentControl()
    {
        panelParentCtrl.SetActive(true);
    }

    /// <summary>
    /// Sends the score gain with the player's city name; the reply arrives in GetAcumScoreRes.
    /// </summary>
    public void GetAcumScore(int score)
    {
        APIScoreReq reqObj = new APIScoreReq();
        reqObj.scoreUser = score;
        reqObj.cityName = cities[PersistentData.city];
        Debug.Log(cities[PersistentData.city]);
        apiScore.GetScoreInfoReq(reqObj, GetAcumScoreRes);
    }
    /// <summary>
    /// Shows a success or failure text depending on whether an error came back, then slides the
    /// label back to local y 350 after three seconds.
    /// </summary>
    public void GetAcumScoreRes(APIErrorMessageModel error, Api.APIScoreModel scoreObj)
    {
        if (error == null)
        {
            Debug.Log(scoreObj.status);

            textLabelUpdateScore.text = textScenesColl.exerciseList[0].updateScoreGood.GetLocalizedText(language);
        }
        else
        {
            Debug.Log(error.message);
            textLabelUpdateScore.text = textScenesColl.exerciseList[0].updateScoreFail.GetLocalizedText(language);
        }

        iTween.MoveTo(labelUpdateScore, iTween.Hash("position", new Vector3(0, 350, 0), "time", 1, "islocal", true, "delay", 3));
    }

    #region AudioCorutines

    /// <summary>
    /// Ducks the background to 0.05 while the narrator plays, polling each frame, then leaves it at
    /// 0.5. Stopping this coroutine early skips the restore, which is why the callers that stop it
    /// reset the volume themselves.
    /// </summary>
    IEnumerator FadeOutMusicNarrator(AudioSource bgAudio, AudioSource narratorAudio)
    {
        bgAudio.volume = 0.05f;
        narratorAudio.Play();

        while (narratorAudio.isPlaying)
        {
            yield return null;
        }
        narratorAudio.Stop();
        bgAudio.volume = 0.5f;
    }

    /// <summary>
    /// Cross-fades by changing both volumes by 1 per second of frame time, so with the 1-second
    /// duration both callers pass, the context music rises from 0 to about 1 as the feedback music
    /// falls to about 0. The feedback source is then stopped and reset to full volume for its next
    /// Play; neither caller passes onComplete.
    /// </summary>
    IEnumerator FadeOutMusic(AudioSource contexAudio, AudioSource FBAudio, float duration, System.Action onComplete = null)
    {
        contexAudio.volume = 0.0f;
        contexAudio.Play();
        float elapsedTime = 0.0f;
        while (elapsedTime < duration)
        {
            contexAudio.volume += Time.deltaTime;
            FBAudio.volume -= Time.deltaTime;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        FBAudio.Stop();
        FBAudio.volume = 1.0f;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    #endregion

    #region TransitionWithDragUI
    /// <summary>
    /// Moves the panel linearly over the given duration, then raises onTransitionFinished.
    /// </summary>
    IEnumerator FadeParameters(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float duration)
    {
        float elapsedTime = 0.0f;
        float t = 0.0f;
        // The loop runs one frame past the duration so t reaches at least 1; Vector2.Lerp clamps
        // t, so the panel ends exactly on toPos. A 0.5 second slide at 60 frames per second takes
        // about 31 frames.
        while (elapsedTime <= duration + Time.deltaTime)
        {
            t = elapsedTime / duration;
            objectToMove.anchoredPosition = Vector2.Lerp(fromPos, toPos, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        if (onTransitionFinished != null)
        {
            onTransitionFinished();
        }
    }

    /// <summary>
    /// The duration comes from distance over speed, so the snap-back moves at a constant speed
    /// however far the panel was dragged.
    /// </summary>
    IEnumerator FadeDrag(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float speed)
    {
        isLerping = true;
        float elapsedTime = 0.0f;
        float t = 0.0f;
        float duration = Vector3.Distance(fromPos, toPos) / speed;
        duration = Mathf.Abs(duration);

        // A zero distance gives a zero duration, which would make t = 0 / 0; the coroutine clears
        // isLerping and ends instead.
        if (duration <= 0.0f)
        {
            Debug.Log("DURACION NEGATIVA");
            isLerping = false;
            yield break;
        }

        // Same end-of-loop rule as FadeParameters: the last step lands on toPos, then isLerping is
        // cleared so another drag can snap back.
        while (elapsedTime <= duration + Time.deltaTime)
        {
            t = elapsedTime / duration;
            Debug.Log("En la corutina");
            objectToMove.anchoredPosition = Vector2.Lerp(fromPos, toPos, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        isLerping = false;
    }
    #endregion

    /// <summary>
    /// Instantiates the prefab under the given parent, keeping local coordinates so it sits at the
    /// parent's origin, renames it and returns its animation controller for the caller to
    /// configure.
    /// </summary>
    CharacterContx_ctrl CreateCharacter(GameObject original, Transform parenCharacter)
    {
        GameObject character = Instantiate(original);

        character.transform.SetParent(parenCharacter, false);
        character.transform.localPosition = Vector3.zero;
        character.name = "CharacterContext";

        return character.GetComponent<CharacterContx_ctrl>();
    }
}
