/*
 * Runs a round in the MiniGame_2 scene: it localizes texts, counts the timer down, starts both
 * spawners after a countdown, and freezes remaining food and shows the score when time is up.
 * BeginPlay must come first, because Countdown sets beginPlay, and that flag enables the timer in
 * Update. points and foodOnLevel are shared state, written by AthleteHitInfo, AthleteSpawner and
 * AthleteFoodInfo. Pause and leaving the scene work through time scale, mixer volumes and additive
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class AthleteGameInfo_manager : MonoBehaviour 
{
	public bool beginPlay = false;
	public AthleteSpawner[] AS;
	public float gameTime;
	public Text gameTimeText;
	public bool gameOver = false;
	public int points = 0;
	public List<GameObject> foodOnLevel;
	public Text pointsText;	
	public AudioSource music, countdown, timeUp, newRecord;
	public AudioMixerGroup sfxMixer, musicMixer;	
	public Animator[] animationStart;
	public GameObject results;
	public Text scoreResult;
	public Sprite pausedIcon, playIcon;	
	public GameObject pauseBackground;		
	public GameObject countdownScreen;
	public AchievementBehaviour achievementPanel;
	public GameObject mainCam, UIEventSystem;
		
	public LocalizationInfoSet_scrObj localizationInfo;
    public Text[] tutorialTexts;
    public string pointsString;
    public Text scoreText;

    public GameObject favoriteButton;
    public Image endGameButton;
    public Sprite endGameIcon;
	
	void Start () 
	{	
		tutorialTexts[0].text = localizationInfo.miniGameInfo_2.tutorial[PersistentData.languange];
	    tutorialTexts[1].text = localizationInfo.miniGameInfo_2.info_1[PersistentData.languange];
	    tutorialTexts[2].text = localizationInfo.miniGameInfo_2.info_2[PersistentData.languange];
        pointsString = localizationInfo.miniGameInfo_1.points[PersistentData.languange];
        scoreText.text = localizationInfo.miniGameInfo_1.scores[PersistentData.languange];
        pointsText.text = 0 + pointsString;
	    if (PersistentData.loadedFromProfile)
        {
            favoriteButton.SetActive(false);
            endGameButton.sprite = endGameIcon;
        }
        // FavoriteGames holds underscore-separated flags, and index 1 belongs to this game: "0_1"
        // hides the button. The string must hold an integer at that index, or the parse or the
        // index throws.
        if(int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[1]) == 1)
        {
            favoriteButton.SetActive(false);
        }
	    	
		StartCoroutine(ReleaseMemory());
	}
	
	void Update () 
	{
		if (beginPlay && !gameOver) 
		{
			// seconds is read before this frame's decrement and wraps above 60, so a gameTime of
			// 75.4 shows 15.
			int seconds = (int)(gameTime % 60);

			gameTime -= Time.deltaTime;
			gameTimeText.text = string.Empty + seconds;

			if (gameTime <= 0) 
			{
				GameOverFunction();
			}
		}

		// Pressing A calls ShowAchievement(1) in any round state.
		if (Input.GetKeyDown(KeyCode.A))
		{
            achievementPanel.ShowAchievement(1);
		}
	}

	public void GameOverFunction() 
	{
	    PersistentData.hasFinish = true;
	    gameOver = true;

	   	// Stopping each food's tween freezes it in place when time runs out. The spawner adds
	   	// entries to the list and AthleteFoodInfo removes them.
	   	if (foodOnLevel.Count > 0) 
	   	{
	   		foreach (GameObject obj in foodOnLevel) 
	   		{
	   			if (obj.GetComponent("iTween") as iTween) 
	   			{
	   				iTween.Stop(obj);
	   			}
	   		}	
	   	}

		timeUp.Play();
		StartCoroutine(ShowScore());
	}

	IEnumerator ShowScore() 
	{
		yield return new WaitForSeconds(2);

		results.SetActive(true);
		scoreResult.text = string.Empty + points;

		// PlayerPrefs.GetInt returns 0 for a missing key, so any positive first score counts as a
		// new record.
		if (points > PlayerPrefs.GetInt("KarateScore")) 
		{
			newRecord.Play();
			PlayerPrefs.SetInt("KarateScore", points);
		}
	}

	public void BeginPlay(GameObject tutorial) 
	{
		tutorial.SetActive(false);
		iTween.AudioTo(music.gameObject, iTween.Hash("volume", 0, "time", 1));
		countdown.Play();
		countdownScreen.SetActive(true);
		StartCoroutine(Countdown());
	}

	IEnumerator Countdown() 
	{
		yield return new WaitForSeconds(3);
		beginPlay = true;

		// Each spawner's first wait is drawn between its min and max spawn time. SpawnRandomObject
		// then reschedules itself until gameOver.
		StartCoroutine(AS[0].SpawnRandomObject(AS[0].foodParts[Random.Range(0, AS[0].foodParts.Length)], Random.Range(AS[0].minSpawnTime, AS[0].maxSpawnTime)));
		StartCoroutine(AS[1].SpawnRandomObject(AS[1].foodParts[Random.Range(0, AS[1].foodParts.Length)], Random.Range(AS[1].minSpawnTime, AS[1].maxSpawnTime)));

		foreach (Animator obj in animationStart) 
		{
			obj.SetBool("beginPlay", true);			
		}
	}

	//\\ Load and Unload Level /// 

	public void LoadHome() 
	{
		// This may be called while paused, with time scale 0 and the mixers muted, so both are
		// restored first.
		Time.timeScale = 1;
		sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
		musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
		DestroySpawnedObjects();

		if (PersistentData.loadedFromProfile)
		{
			PersistentData.loadedFromProfile = false;
		}

		StartCoroutine(LoadAsyncLevel("MainMenu", "MiniGame_2"));
	}

	public void CloseGame() 
	{
	    PersistentData.achievementsRequirements[8] = 1;
		Time.timeScale = 1;
		sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
		musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
		DestroySpawnedObjects();

		if (PersistentData.loadedFromProfile) 
		{
			StartCoroutine(LoadAsyncLevel("Profile", "MiniGame_2"));
		}else 
		{
			// Outside the profile flow, this scene is unloaded and no other scene is loaded.
			SceneManager.UnloadScene("MiniGame_2");
		}
	}

	IEnumerator LoadAsyncLevel (string levelName, string unloadLevelName) 
	{	
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

		// The new scene loads additively while this one is still present, so this scene's audio
		// listener and event system are switched off to avoid duplicates during the overlap.
		mainCam.GetComponent<AudioListener>().enabled = false;
		UIEventSystem.SetActive(false);

		while(!asyncOp.isDone) {
			yield return null;
		}

		// An empty unloadLevelName skips the unload.
		if (unloadLevelName != string.Empty) 
		{
			SceneManager.UnloadScene(unloadLevelName);
		}
	}

	IEnumerator ReleaseMemory() 
	{
		// Unused assets are released before a garbage collection is forced.
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets ();
		while(!asyncOp.isDone) 
		{
			yield return null;
		}
		System.GC.Collect();
	}

	void DestroySpawnedObjects() 
	{
		GameObject[] goodFoods = GameObject.FindGameObjectsWithTag("GoodFood");
		foreach (GameObject obj in goodFoods) 
		{
			Destroy (obj);
		}

		GameObject[] badFoods = GameObject.FindGameObjectsWithTag("BadFood");
		foreach (GameObject obj in badFoods) 
		{
			Destroy (obj);
		}
	}

	public void PauseGame(Image icon) 
	{
		if (beginPlay) 
		{
			// Pause state is read from time scale, where exactly 1 means running. Time scale 0
			// makes deltaTime 0 and holds scaled WaitForSeconds, so the timer and the spawn chains
			// freeze too.
			if (Time.timeScale == 1) 
			{
				sfxMixer.audioMixer.SetFloat("FXVolume", -80);
				musicMixer.audioMixer.SetFloat("MusicVolume", -80);
				pauseBackground.SetActive(true);

				icon.GetComponent<Image> ().sprite = playIcon;
				Time.timeScale = 0;

			}else 
			{
				sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
				musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
				pauseBackground.SetActive(false);

				icon.GetComponent<Image> ().sprite = pausedIcon;
				Time.timeScale = 1;
			}
		}
	}
}
