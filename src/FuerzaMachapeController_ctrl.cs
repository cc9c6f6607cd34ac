/*
 * Runs the raccoon hop minigame. After the spawner's countdown sets beginPlay, Update runs the
 * timer, the camera follow and the tap input, Direction performs each hop using xValue and yValue,
 * and trigger contacts with food add or remove points. Edge checks in Update and the
 * FuerzaMapacheLimits triggers reverse the hop steps near the field borders. When time reaches
 * zero, GameOver shows the results after two seconds and stores any new high score. LoadHome and
 * CloseGame restore the time scale and mixer volumes, clear the pickups and swap scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FuerzaMachapeController_ctrl : MonoBehaviour
{
    public bool beginPlay;
    public bool gameOver;
    public Vector3 startPosition = Vector3.zero;
    public Vector3 endPosition = Vector3.zero;
    public bool isFront;
    public bool isRight;
    public int point;
    public Text pointsText;
    public float time;
    public Text timeText;
    public AudioSource music;
    public AudioSource jump;
    public AudioSource egg;
    public AudioSource correctIncorrect;
    public AudioSource countdown;
    public AudioSource finish;
    public AudioSource newRecord;
    public AudioClip[] eggAudioClips;
    public AudioClip correctClip;
    public AudioClip IncorrectClip;
    public AudioMixerGroup sfxMixer;
    public AudioMixerGroup musicMixer;
    public GameObject countdownScreen;
    public GameObject results;
    public Text scoreResult;
    public FuerzaMapacheSpawner spawner;
    public bool canSpawn;
    public GameObject pauseBackground;
    public Camera mainCam;
    public GameObject UIEventSystem;
    public LocalizationInfoSet_scrObj localizationInfo;
    public Text[] tutorialTexts;
    public string pointsString;
    public Text scoreText;
    public GameObject favoriteButton;
    public Image endGameButton;
    public Sprite endGameIcon;

    //swipe directions
    public bool inputEnabled = true;
    /// <summary>
    /// Horizontal step per hop. Its sign picks the side; taps set it and the borders flip it.
    /// </summary>
    public float xValue = 2.4f;
    /// <summary>
    /// Vertical step per hop: positive moves up the field, negative moves down.
    /// </summary>
    public float yValue = 2f;
    public float transitionTime = 1f;
    /// <summary>
    /// Camera target offset from the player's y. It is -7 while hopping down and 7 after the bottom
    /// turnaround, so the camera stays ahead in the direction of travel.
    /// </summary>
    float cameraDirection = -7f;

    // Start is called before the first frame update
    void Start()
    {
        // Localized texts are picked by the PersistentData.languange index, so each localized
        // array needs an entry at that index.
        tutorialTexts[0].text = localizationInfo.miniGameInfo_5.tutorial[PersistentData.languange];
        tutorialTexts[1].text = localizationInfo.miniGameInfo_5.info_1[PersistentData.languange];
        tutorialTexts[2].text = localizationInfo.miniGameInfo_5.info_2[PersistentData.languange];
        pointsString = localizationInfo.miniGameInfo_1.points[PersistentData.languange];
        scoreText.text = localizationInfo.miniGameInfo_1.scores[PersistentData.languange];
        pointsText.text = 0 + pointsString;
        // When the game is opened from the profile, the favorite button is hidden and the close
        // button shows the end-game icon.
        if (PersistentData.loadedFromProfile)
        {
            favoriteButton.SetActive(false);
            endGameButton.sprite = endGameIcon;
        }
        // FavoriteGames is split on underscores and segment 4 is parsed as an integer; a value of
        // 1 also hides the favorite button. The string needs at least five segments, or the index
        // throws.
        if (int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[4]) == 1)
        {
            favoriteButton.SetActive(false);
        }
        // Starts unloading assets that are no longer referenced, followed by a garbage collection.
        StartCoroutine(ReleaseMemory());
    }

    public void BeginMovement()
    {
        GetComponent<Animator>().SetBool("isBack", false);
        GetComponent<Animator>().SetBool("isFront", true);
    }

    private void Update()
    {
        //begin game
        if (beginPlay && !gameOver)
        {
            // Seconds are taken before the decrement and modulo 60, so a time of 75.4 shows 15.
            var seconds = (int)(time % 60);
            time -= Time.deltaTime;
            timeText.text = string.Empty + seconds;
            pointsText.text = point + pointsString;

            //move input
            if (inputEnabled)
            {
                // The camera eases toward the player's y plus cameraDirection, clamped to [-19,
                // 19], at a fixed x of 0 and z of -10. Using Time.deltaTime as the factor closes
                // only a small fraction of the gap each frame.
                mainCam.transform.position = Vector3.Lerp(mainCam.transform.position, new Vector3(0, Mathf.Clamp(transform.position.y + cameraDirection, -19f, 19f), -10), Time.deltaTime);
                
                // A press on the right half of the screen makes the next hops go right (xValue
                // 2.4, sprite flipped), and a press on the left half makes them go left. Either
                // press sets isFront.
                if (Input.GetMouseButtonDown(0))
                {
                    endPosition = Vector3.zero;
                    startPosition = mainCam.ScreenToWorldPoint(Input.mousePosition);

                    if (Input.mousePosition.x > Screen.width * 0.5f)
                    {
                        xValue = 2.4f;
                        isFront = true;
                        isRight = true;
                    }
                    else
                    {
                        xValue = -2.4f;
                        isFront = true;
                        isRight = false;
                    }
                }
            }
                
            // The release position is recorded even while input is disabled.
            if (Input.GetMouseButtonUp(0))
            {
                endPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            //check gameover 
            if (time <= 0)
            {
                GameOver();
            }
        }

        //Movimiento desde borde en PC
        if (transform.position.x <= -9f) 
        {
            // Border checks run every frame, whether or not play has begun. Only the first
            // matching case applies, so the x borders win over the y borders. Crossing x = -9 or 9
            // forces hops back toward the middle and locks taps, so the player can't steer further
            // out.
            isRight = true;
            inputEnabled = false;
            xValue = 2.4f;
        }
        else if (transform.position.x >= 9f)
        {
            isRight = false;
            inputEnabled = false;
            xValue = -2.4f;
        }
        else if (transform.position.y <= -25f) 
        {
            // Below y = -25 the hops turn upward and the camera leads from above; above y = 11
            // they turn downward with the camera below.
            isFront = false;
            inputEnabled = false;
            yValue = 2f;
            cameraDirection = 7f;
        }
        else if (transform.position.y >= 11f)
        {
            isFront = true;
            inputEnabled = false;
            yValue = -2f;
            cameraDirection = -7f;
        }
        else
        {
            // Inside all borders, taps are accepted again.
            inputEnabled = true;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
  
        // Good food awards 10 points. Each food contact plays a sound, triggers the pickup's
        // explode animation and destroys the pickup one second later.
        if (other.tag == "GoodFood")
        {
            correctIncorrect.clip = correctClip;
            correctIncorrect.Play();
            other.GetComponent<Animator>().SetBool("explode",true);
            Destroy(other.gameObject, 1f);
            point += 10;
        }
        else if (other.tag == "BadFood")
        {
            correctIncorrect.clip = IncorrectClip;
            correctIncorrect.Play();
            // Integer Random.Range excludes the upper bound, so clip 0 or 1 plays and
            // eggAudioClips needs at least two clips.
            egg.clip = eggAudioClips[UnityEngine.Random.Range(0, 2)];
            egg.Play();
            other.GetComponent<Animator>().SetBool("explode", true);
            Destroy(other.gameObject, 1f);
            point -= 10;
            // Bad food costs 10 points, but the score never drops below zero, so a hit at 0 leaves
            // it at 0.
            if (point <= 0) 
            {
                point = 0;
            }
        }
    }

    void GameOver()
    {
        // Setting gameOver stops Update's timer and input handling and makes Direction ignore
        // further hops.
        PersistentData.hasFinish = true;
        gameOver = true;
        finish.Play();
        StartCoroutine(ShowScore());
    }

    IEnumerator ShowScore()
    {
        // The delay uses scaled time, so the finish sound plays before the results panel appears.
        yield return new WaitForSeconds(2f);
        results.SetActive(true);
        scoreResult.text = string.Empty + point;
        // A missing FuerzaMapacheScore key reads as 0, so any positive first score counts as a
        // record.
        if (point > PlayerPrefs.GetInt("FuerzaMapacheScore"))
        {
            newRecord.Play();
            PlayerPrefs.SetInt("FuerzaMapacheScore", point);
        }
    }
    public void LoadHome()
    {
        // Restores time and the mixers in case the player leaves while paused; otherwise the next
        // scene would stay frozen and silent.
        Time.timeScale = 1;
        sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
        musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
        DestroySpawnedObjects();
        if (PersistentData.loadedFromProfile)
        {
            PersistentData.loadedFromProfile = false;
        }
        StartCoroutine(LoadAsyncLevel("MainMenu", "MiniGame_5"));

    }

    public void CloseGame()
    {
        // Closing the game marks achievement requirement 8 as met.
        PersistentData.achievementsRequirements[8] = 1;
        Time.timeScale = 1;
        sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
        musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
        DestroySpawnedObjects();
        if (PersistentData.loadedFromProfile)
        {
            // When opened from the profile, the Profile scene is loaded and then this scene is
            // unloaded. Otherwise this scene is unloaded with no new scene loaded.
            StartCoroutine(LoadAsyncLevel("Profile", "MiniGame_5"));
        }
        else
        {
            SceneManager.UnloadScene("MiniGame_5");
        }
    }

    IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {
        // The target scene loads additively while this one remains. This scene's audio listener
        // and event system are switched off right away, so the two scenes don't run duplicates
        // while both are loaded.
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
        mainCam.GetComponent<AudioListener>().enabled = false;
        UIEventSystem.SetActive(false);
        while (!asyncOp.isDone)
        {
            yield return null;
        }
        // Passing an empty name loads the target without unloading anything.
        if (unloadLevelName != string.Empty)
        {
            SceneManager.UnloadScene(unloadLevelName);
        }
    }

    IEnumerator ReleaseMemory()
    {
        AsyncOperation asyncOp = Resources.UnloadUnusedAssets();
        while (!asyncOp.isDone)
        {
            yield return null;
        }
        // The collection runs only after the asset unload has finished.
        GC.Collect();
    }

    void DestroySpawnedObjects()
    {
        // Removes every tagged pickup before the scene changes.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("GoodFood"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("BadFood"))
        {
            Destroy(go);
        }
    }

    public void Direction()
    {
        // Each hop tweens the player by (xValue, yValue) over 0.1 s, flips the sprite when isRight
        // is set, and switches between the front and back animations according to isFront.
        if (!gameOver)
        {
            jump.Play();
            iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(transform.position.x + xValue, transform.position.y + yValue, 0f), "time", 0.1f, "easetype", "easeOutQuad"));
            GetComponent<SpriteRenderer>().flipX = isRight;
            if (isFront)
            {
                GetComponent<Animator>().SetBool("isBack", false);
                GetComponent<Animator>().SetBool("isFront", true);
            }
            else
            {
                GetComponent<Animator>().SetBool("isBack", true);
                GetComponent<Animator>().SetBool("isFront", false);
            }

            // The position is read before the tween moves the player, so this tests the row where
            // the hop starts. At y 12 or -26 the spawner clears and regenerates the pickups.
            if (transform.position.y == 12f || transform.position.y == -26f)
            {
                canSpawn = false;
                spawner.Spawner(0f);
            }
        }
    }
}
