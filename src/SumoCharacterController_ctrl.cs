/*
 * Runs the kick mini-game. After BeginPlay's three-second countdown, Update counts gameTime down
 * and lets the player drag out a path of guide objects. On release it turns those guides into
 * control points on the BezierSpline and lets the ball go, until the timer reaches zero and
 * GameOver shows the score. Input is read only while both beginPlay and canKick are true, and
 * SumoSpawnerBehaviour.Spawn sets canKick back to true. PauseGame, LoadHome and CloseGame change
 * global state through Time.timeScale, the two mixer groups and PersistentData, and both exit
 * paths restore it before leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SumoCharacterController_ctrl : MonoBehaviour
{
    private float x; //position of touch in X
    private float y; //position of touch in Y
    public Vector2 dir; //vector direction for bezier curve
    public Vector2 compareDir; //compare direction of user to generate bezier points
    public Vector2 leftDirRange; //test direction in range to left
    public Vector2 rightDirRange; //test direction in range to right

    public Transform startPosition;
    public Transform endPosition;
    public GameObject guideObject;
    public Transform curveParent;

    public BezierSpline spline;

    private GameObject ballPrefab;

    public Transform character;
    public Transform ball;

    public GameObject grassFX;

    public int points;
    public Text pointsText;
    public string pointsString;
    public bool canKick = true;

    public Text scoreText;
    /// <summary>
    /// Seconds left in the round: Update subtracts Time.deltaTime during play and calls GameOver
    /// once the value is zero or below.
    /// </summary>
    public float gameTime;
    public Text gameTimeText;
    /// <summary>
    /// Set by the Countdown coroutine; it gates all of Update and PauseGame, and GameOver clears
    /// it.
    /// </summary>
    public bool beginPlay;

    public GameObject results;
    public Text scoreResult;

    public AudioSource music;
    public AudioSource countdown;
    public AudioSource finish;
    public AudioSource newRecord;

    public AudioMixerGroup sfxMixer;
    public AudioMixerGroup musicMixer;
    public Sprite pausedIcon;
    public Sprite playIcon;
    public GameObject favoriteButton;
    public Image endGameButton;
    public Sprite endGameIcon;

    public GameObject countdownScreen;
    public GameObject pauseBackground;

    public GameObject UIEventSystem;
    public Camera mainCam;

    public LocalizationInfoSet_scrObj localizationInfo;
    public Text[] tutorialTexts;

    void Start()
    {
        // PersistentData.languange is used as the index into each localized array; the tutorials
        // come from miniGameInfo_4, while the points suffix and score label come from
        // miniGameInfo_1.
        tutorialTexts[0].text = localizationInfo.miniGameInfo_4.tutorial_1[PersistentData.languange];
        tutorialTexts[1].text = localizationInfo.miniGameInfo_4.tutorial_2[PersistentData.languange];

        pointsString = localizationInfo.miniGameInfo_1.points[PersistentData.languange];
        scoreText.text = localizationInfo.miniGameInfo_1.scores[PersistentData.languange];

        // pointsString is a suffix after the number, so the label starts as 0 followed by it;
        // Update rewrites it every frame.
        pointsText.text = 0 + pointsString;

        if (PersistentData.loadedFromProfile)
        {
            favoriteButton.SetActive(false);
            endGameButton.sprite = endGameIcon;
        }

        // Parses the fourth underscore-separated field of the FavoriteGames preference, so a
        // stored 0_0_0_1 yields 1 and hides the button; with fewer than four fields the indexing
        // throws and ReleaseMemory below is not started.
        if (int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[3])==1)
        {
            favoriteButton.SetActive(false);
        }

        // Starts asset unloading and garbage collection once the scene is running.
        StartCoroutine(ReleaseMemory());
    }

    // Update is called once per frame
    void Update()
    {
        //Game:
        if (beginPlay && canKick)
        {
            // The displayed value is taken before this frame's decrement and wraps at 60: a
            // gameTime of 65.3 shows 5, and 59.9 shows 59.
            int seconds = (int)(gameTime % 60);
            gameTime -= Time.deltaTime;
            gameTimeText.text = "" + seconds;

            if (Input.GetMouseButtonDown(0))
            {
                x = Input.mousePosition.x;
                y = Input.mousePosition.y;
                // The press point, projected 10 units in front of the camera, becomes the start,
                // end and curve-parent position at once, so the first guide below sits exactly on
                // the parent's origin.
                startPosition.position = endPosition.position = curveParent.position = mainCam.ScreenToWorldPoint(new Vector3(x, y, 10));

                // Clears every Guide-tagged object left from a previous stroke before the new one
                // starts.
                var guides = GameObject.FindGameObjectsWithTag("Guide");
                foreach (GameObject guide in guides)
                {
                    Destroy(guide);
                }

                GameObject aux;
                aux = Instantiate(guideObject, startPosition.position, Quaternion.identity);
                // Assigning transform.parent keeps the world position, so this first guide's local
                // position under curveParent is zero.
                aux.transform.parent = curveParent;
            }

            if (Input.GetMouseButton(0))
            {
                x = Input.mousePosition.x;
                y = Input.mousePosition.y;
                endPosition.position = mainCam.ScreenToWorldPoint(new Vector3(x, y, 10));

                // The Vector3 difference is normalized and then narrowed to Vector2, which drops
                // z; the zero check below skips reorienting when start and end coincide.
                dir = (endPosition.position - startPosition.position).normalized;

                if (dir != Vector2.zero)
                {
                    endPosition.forward = dir;
                }


                //create a point in the curve to generate a bezier curves if the user increases direction
                //and create a points range to make possible a curve
                if (dir.y > 0 && Vector3.Distance(startPosition.position, endPosition.position) > 1f)
                {

                    // A new guide is dropped only on an upward drag more than 1 unit from the last
                    // guide; moving start to the current end makes the next distance count from
                    // this guide.
                    startPosition.position = endPosition.position;

                    GameObject aux;
                    aux =Instantiate(guideObject, endPosition.position, Quaternion.identity);
                    aux.transform.forward = endPosition.forward;
                    // Only this guide is parented to curveParent, so only these count as path
                    // points on release; the left and right guides below stay unparented.
                    aux.transform.parent = curveParent;

                    GameObject leftGuide;
                    leftGuide =Instantiate(guideObject, endPosition.position, Quaternion.identity);
                    compareDir = aux.transform.forward;
                    // The two range guides face along scaled copies of compareDir, at 20 times and
                    // 0.2 times its length.
                    leftDirRange = compareDir;
                    leftDirRange *= 20;
                    leftGuide.transform.forward = leftDirRange;

                    GameObject rightGuide;
                    rightGuide = Instantiate(guideObject, endPosition.position, Quaternion.identity);
                    rightDirRange = compareDir;
                    rightDirRange.Scale(new Vector2(0.2f, 0.2f));
                    rightGuide.transform.forward = rightDirRange;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                int i = 0;
                int index = 0;
                int j = 0;
                // At least two guides, one segment, are needed; a shorter stroke releases nothing
                // and leaves the ball as it is.
                if (curveParent.childCount >= 2)
                {
                    // Moving the parent to the origin shifts all guides together, so the first
                    // guide lands at the world origin and the rest keep their offsets from it.
                    curveParent.position = Vector3.zero;
                    foreach (Transform child in curveParent)
                    {
                        // Object.Destroy takes effect only after the current frame's updates, so
                        // these children are still counted and readable by every loop below.
                        Destroy(child.gameObject);
                    }
                    spline.Reset();

                    //create complete segments in the curve onyl for guide access
                    for (i = 0; i < curveParent.childCount - 2; i++)
                    {
                        spline.AddCurve();
                        var auxPos = spline.GetPoint(i);
                        auxPos.Set(curveParent.GetChild(i).position.x, curveParent.GetChild(i).position.y, curveParent.GetChild(i).position.z);
                    }

                    i = 0;

                    //link the guides for generate de bezier path
                    //this has to be calculated in the fisrt and last guide and in the middle ones between them too
                    for (i = 0; i < spline.ControlPointCount - 1; i += 3)
                    {
                        spline.SetControlPoint(i, curveParent.GetChild(index).position);
                        index++;
                        j = i + 1;
                        Vector2 p1, p2, newP;
                        p1 = curveParent.GetChild(index - 1).position;
                        p2 = curveParent.GetChild(index).position;
                        newP = new Vector2(((p1.x + p2.x) / 2), ((p1.y + p2.y) / 2));
                        spline.SetControlPoint(j, newP);
                        j++;
                        spline.SetControlPoint(j, newP);
                    }

                    //link the last guide direction
                    spline.SetControlPoint(spline.ControlPointCount - 1, curveParent.GetChild(curveParent.childCount - 1).position);


                    //Just to test every point of the curve
                    j = index = 0;
                    // Recomputes the same midpoints and writes them into the inner slots again,
                    // leaving the anchor points set above unchanged.
                    for (i = 0; i < spline.ControlPointCount - 1; i += 3)
                    {
                        index++;
                        j = i + 1;
                        Vector2 p1, p2, newP;
                        p1 = curveParent.GetChild(index - 1).position;
                        p2 = curveParent.GetChild(index).position;
                        newP = new Vector2(((p1.x + p2.x) / 2), ((p1.y + p2.y) / 2));
                        spline.SetControlPoint(j, newP);
                        j++;
                        spline.SetControlPoint(j, newP);
                    }

                    // The grass effect spawns at the ball; curveParent is moved onto the character
                    // only after all control points are written.
                    Instantiate(grassFX, ball.position, Quaternion.identity);

                    curveParent.position = character.position;
                    ball.GetComponent<SumoBallBehaviour>().PlayShot();
                    // Releasing every Rigidbody2D constraint hands the ball to physics; AnimEnd
                    // clears the animator's canKick flag after 0.25 s.
                    ball.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    ball.GetComponent<SpriteRenderer>().enabled = true;
                    character.GetComponent<Animator>().SetBool("canKick", true);
                    StartCoroutine(AnimEnd());
                }


            }

            //to show the guides in play
            if (curveParent.childCount > 0)
            {
                // Draws blue lines between consecutive guides; Debug.DrawLine shows only in the
                // Scene view, not in the game view.
                for (int i = 0; i < curveParent.childCount - 1; i++)
                {
                    Debug.DrawLine(curveParent.GetChild(i).position, curveParent.GetChild(i + 1).position, Color.blue);
                }
            }

            pointsText.text = points + pointsString;

            //end the game when the game time reach 0
            if (gameTime <= 0)
            {
                // GameOver clears beginPlay, so this branch runs at most once per round.
                GameOver();
            }
        }

    }

    IEnumerator AnimEnd()
    {
        // WaitForSeconds uses scaled time, so this wait stalls while PauseGame holds timeScale at
        // 0.
        yield return new WaitForSeconds(0.25f);
        character.GetComponent<Animator>().SetBool("canKick", false);

    }

    public void BeginPlay(GameObject beginPlayButton)
    {
        beginPlayButton.SetActive(false);
        // iTween fades the music volume to 0 over one second while the countdown sound plays.
        iTween.AudioTo(music.gameObject, iTween.Hash("volume", 0, "time", 1));
        countdownScreen.SetActive(true);
        countdown.Play();
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        // Input starts three scaled seconds after the button press.
        yield return new WaitForSeconds(3.0f);
        beginPlay = true;
    }

    public void LoadHome()
    {
        // timeScale and the mixers are global, so a pause left at 0 and -80 dB would carry into the
        // menu scene.
        Time.timeScale = 1;
        sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
        musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
        DestroySpawnedObjects();

        // A launch from the profile is forgotten before returning; the main menu is loaded
        // additively first, and MiniGame_4 is unloaded once that load finishes.
        if (PersistentData.loadedFromProfile)
        {
            PersistentData.loadedFromProfile = false;
        }
        StartCoroutine(LoadAsyncLevel("MainMenu", "MiniGame_4"));
    }

    public void CloseGame()
    {
        // Sets entry 8 of PersistentData.achievementsRequirements to 1, then restores timeScale
        // and volumes in the same way as LoadHome.
        PersistentData.achievementsRequirements[8] = 1;
        Time.timeScale = 1;
        sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
        musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
        DestroySpawnedObjects();

        // From a profile, the Profile scene loads before this one unloads; otherwise this scene is
        // unloaded without loading another.
        if (PersistentData.loadedFromProfile)
        {
            StartCoroutine(LoadAsyncLevel("Profile", "MiniGame_4"));
        }
        else
        {
            SceneManager.UnloadScene("MiniGame_4");
        }
    }

    /// <summary>
    /// Carga la escena con el nombre sceneName en Aditivo y en asincronico para evitar bloquear 
    /// la plataforma. Tambien esa version verifica si tiene que descragar la escena anterior.
    /// </summary>
    private IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {

        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);


        // This scene's AudioListener and UI event system are switched off while the new scene
        // loads alongside it.
        mainCam.GetComponent<AudioListener>().enabled = false;
        UIEventSystem.SetActive(false);

        while (!asyncOp.isDone)
        {
            yield return null;
        }

        // Passing string.Empty loads without unloading anything.
        if (unloadLevelName != string.Empty)
        {
            SceneManager.UnloadScene(unloadLevelName);
        }

    }

    /// <summary>
    /// Release unused game data
    /// </summary>
    private IEnumerator ReleaseMemory()
    {

        // Unused assets are released first, and the managed heap is collected only after that
        // operation has finished.
        AsyncOperation asyncOp = Resources.UnloadUnusedAssets();
        while (!asyncOp.isDone)
        {
            yield return null;
        }
        System.GC.Collect();
    }

    /// <summary>
    /// Garantiza que no queden objetos creados en memoria comprometiendo el resto del juego
    /// y evitando comportamientos anormales en el gamLoop.
    /// </summary>
    private void DestroySpawnedObjects()
    {
        var barriers = GameObject.FindGameObjectsWithTag("Barrier");

        foreach (GameObject o in barriers)
        {
            // Each barrier is removed through its parent, so the whole spawned group goes with it,
            // the same way SumoSpawnerBehaviour.Spawn clears them.
            Destroy(o.transform.parent.gameObject);
        }

        var goalkeepers = GameObject.FindGameObjectsWithTag("GoalKeeper");

        foreach (GameObject g in goalkeepers)
        {
            Destroy(g.transform.gameObject);
        }
    }

    void GameOver()
    {
        PersistentData.hasFinish = true;
        beginPlay = false;
        finish.Play();
        StartCoroutine(ShowScore());
    }

    IEnumerator ShowScore()
    {
        yield return new WaitForSeconds(2.0f);
        results.SetActive(true);
        scoreResult.text = "" + points;

        // PlayerPrefs.GetInt returns 0 for a missing key, so the first positive score is stored as
        // the record.
        if (points > PlayerPrefs.GetInt("PPGScore"))
        {
            newRecord.Play();
            PlayerPrefs.SetInt("PPGScore", points);
        }
    }

    public void PauseGame(Image icon)
    {
        // Pausing works only during play, and the current timeScale picks the direction, 1 meaning
        // running.
        if(beginPlay)
        {
            //IF THE GAME IS RUNNING WE GO TO PAUSE MODE
            if (Time.timeScale == 1)
            {
                // -80 dB silences both groups; with timeScale at 0, Time.deltaTime is 0, so
                // gameTime stops counting down.
                sfxMixer.audioMixer.SetFloat("FXVolume", (-80));
                musicMixer.audioMixer.SetFloat("MusicVolume", -80);
                pauseBackground.SetActive(true);
                icon.GetComponent<Image>().sprite = playIcon;
                Time.timeScale = 0;
            }
            else
            {
                //WE RETURN TO THE NORMAL EXECUTION MODE WHEN WE EXIT FROM PAUSE BUTTON
                sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
                // Volumes come back from the stored PersistentData settings, not from values read
                // before pausing.
                musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
                pauseBackground.SetActive(false);
                icon.GetComponent<Image>().sprite = pausedIcon;
                Time.timeScale = 1;
            }
        }
    }
}
