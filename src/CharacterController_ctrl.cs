/*
 * Runs a timed dodge-and-collect minigame. A countdown started from the tutorial enables play. The
 * first playing frame centres the player, starts the scrolling background and has the hazard
 * spawner lay out hazards. After that, each frame counts the timer down, follows the touch and
 * moves a reference point right. Trigger hits add or remove points until time runs out, when the
 * score is shown and a best score is saved to PlayerPrefs. Pausing, going home and closing each
 * set the mixer volumes from PersistentData; going home and closing also reset timeScale and
 * remove spawned objects.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class CharacterController_ctrl : MonoBehaviour
{
	float x;
	float y;
	public Transform distanceReference;
	public float distanceSpeed = 2f;
	public Transform startPoint;
	/// <summary>
	/// HazardSpawner adds 50 on y after each Spawn call, so a later batch is placed higher than the
	/// one before.
	/// </summary>
	public Vector3 spawnOffset;	

	public Text introMessage;
	public int points;
	public Text distancePointText;

	/// <summary>
	/// Seconds left; Update subtracts frame time and ends the game once this reaches zero or below.
	/// </summary>
	public float gameTime;
	public Text gameTimeText;

	/// <summary>
	/// Stays false until the first playing frame, which sets it and does one-time setup; GameOver
	/// clears it, so the timer and touch handling stop.
	/// </summary>
	bool fingerIsOn;

	public HazardsGameInfo gameInfo;
	public HazardSpawner hazardSpawner;

	public Sprite[] PPGSprites;
	public RuntimeAnimatorController[] PPGAnimators;
	public RuntimeAnimatorController[] PPGTrails;

	public AudioSource music;
	public AudioSource hitSound;
	public AudioSource countdown;
	public AudioSource finish;
	public AudioSource newRecord;

	public AudioClip correctHit;
	public AudioClip incorrectHit;

	public AudioMixerGroup sfxMixer;
	public AudioMixerGroup musicMixer;

	public bool beginPlay;

	public Sprite pausedIcon;
	public Sprite playIcon;

	public GameObject countdownScreen;

	public GameObject results;
	public Text scoreResult;

	public GameObject shockPrefab;

	public GameObject pauseBackground;

	public Camera mainCam;

	public GameObject UIEventSystem;

	// Localizacion

	public LocalizationInfoSet_scrObj localizationInfo;
	public Text[] tutorialTexts;
	public string pointsString;
	public Text scoreText;

	public GameObject favoriteButton;
	public Image endGameButton;
	public Sprite endGameIcon;

	public GameObject movingBackground;

	
	/// <summary>
	/// Play does not start here: beginPlay is set three seconds later by Countdown, while the music
	/// fades to zero over one second.
	/// </summary>
	public void BeginPlay(GameObject tutorial)
	{
		tutorial.SetActive(false);
		iTween.AudioTo (music.gameObject, iTween.Hash ("volume", 0 ,"time", 1));
		countdownScreen.SetActive (true);
		countdown.Play ();
		StartCoroutine(Countdown());
	}

	IEnumerator Countdown()
	{
		yield return new WaitForSeconds (3);
		beginPlay = true;
	}

    void Start()
    {
		// Integer Range excludes the maximum, so this is 0, 1 or 2, and each of the three
		// character arrays needs at least three entries.
		int random = Random.Range (0, 3);

		tutorialTexts[0].text = localizationInfo.miniGameInfo_3.tutorial[PersistentData.languange];
		tutorialTexts[1].text = localizationInfo.miniGameInfo_3.info_1[PersistentData.languange];
		tutorialTexts[2].text = localizationInfo.miniGameInfo_3.info_2[PersistentData.languange];

		pointsString = localizationInfo.miniGameInfo_1.points[PersistentData.languange];
		scoreText.text = localizationInfo.miniGameInfo_1.scores[PersistentData.languange];

		distancePointText.text = 0 + pointsString;

		transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite = PPGSprites[random];
		transform.GetChild (0).GetComponent<Animator> ().runtimeAnimatorController = PPGAnimators[random];
		transform.GetChild (0).GetChild (0).GetComponent<Animator> ().runtimeAnimatorController = PPGTrails[random];

		// World position of the screen centre at depth 10; Update moves the player there when play
		// starts.
		x = mainCam.ScreenToWorldPoint (new Vector3 (Screen.width / 2, Screen.height / 2, 10)).x;
		y = mainCam.ScreenToWorldPoint (new Vector3 (Screen.width / 2, Screen.height / 2, 10)).y;

		if(PersistentData.loadedFromProfile == true)
		{
			favoriteButton.SetActive(false);
			endGameButton.sprite = endGameIcon;
		}

		// Hides the favorite button when the third underscore-separated field of the stored
		// FavoriteGames string parses to 1.
		if(int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[2]) == 1)
		{
			favoriteButton.SetActive(false);
		}

		StartCoroutine (ReleaseMemory());
    }
			
	void Update()
	{
		// Nothing runs before the countdown finishes or while PauseGame holds timeScale at 0.
		if(beginPlay == true && Time.timeScale == 1)
		{
			if (gameInfo.gameOver == false && fingerIsOn == false) {
				fingerIsOn = true;
				// A centre that maps to zero on either axis leaves the player where it is.
				if(x != 0 && y != 0)
				{
					transform.position = new Vector3(x, y, transform.position.z);
				}
				iTween.MoveTo(movingBackground, iTween.Hash("x", 8.65f, "time", 60, "easetype", "linear"));
				distanceReference.position = new Vector3 (0, transform.position.y, transform.position.z);
				// Parenting makes startPoint follow distanceReference as it moves right.
				startPoint.parent = distanceReference;
				hazardSpawner.Spawn (startPoint.position);
				introMessage.gameObject.SetActive (false);
			}

			if (fingerIsOn) {
				// Truncated and wrapped at 60, so 75.4 seconds left shows 15.
				int seconds = (int)(gameTime % 60);

				gameTime -= Time.deltaTime;

				gameTimeText.text = string.Empty + seconds;
				
				// Only a moving first touch repositions the player, at depth 10 from the camera.
				if (Input.touchCount > 0) {
					if (Input.GetTouch (0).phase == TouchPhase.Moved) {
						x = Input.mousePosition.x;
						y = Input.mousePosition.y;
						transform.position = mainCam.ScreenToWorldPoint(new Vector3(x, y, 10));
					}
				}

				// Moves distanceSpeed units per second, 2 by default.
				distanceReference.Translate (Vector3.right * (Time.deltaTime * distanceSpeed));

				if (gameTime <= 0) {
					GameOver ();
				}
			}

			distancePointText.text = points + pointsString;
		}

	}

	/// <summary>
	/// Objects named PickUp give 10 points and are destroyed; objects tagged HundredLine only lose
	/// their collider, so they never trigger again; anything else costs 10 points and shows a short
	/// shock and a two-second blink.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.name == "PickUp") {	
			points += 10;
			hitSound.clip = correctHit;
			hitSound.Play ();
			Destroy (other.gameObject);
		} else if(other.tag == "HundredLine") {
			other.GetComponent<Collider> ().enabled = false;
		} else {
			GameObject shock = Instantiate (shockPrefab, transform.position, Quaternion.identity);
			Destroy (shock, 0.25f);
			points -= 10;
			// Keeps the score from going below zero: at 0, a hit gives -10, which resets to 0.
			if (points < 0) {
				points = 0;
			}
			transform.GetChild (0).GetComponent<Animator> ().SetBool ("isBlinking", true);
			StartCoroutine (TurnOffBlink ());
			hitSound.clip = incorrectHit;
			hitSound.Play ();
		}
	}

	IEnumerator TurnOffBlink()
	{
		yield return new WaitForSeconds (2);
		transform.GetChild (0).GetComponent<Animator> ().SetBool ("isBlinking", false);
	}

	void GameOver()
	{
		// gameOver keeps Update from running its start-up block again after the game ends.
		PersistentData.hasFinish = true; 
		fingerIsOn = false;
		gameInfo.gameOver = true;
		// Stops further hits from changing the score while the results wait two seconds.
		GetComponent<SphereCollider> ().enabled = false;
		finish.Play ();
		StartCoroutine (ShowScore ());

	}

	IEnumerator ShowScore()
	{
		yield return new WaitForSeconds (2);
		results.SetActive (true);
		scoreResult.text = string.Empty + points;
		// GetInt gives 0 when no score is stored, and only a strictly higher score counts as a
		// record.
		if (points > PlayerPrefs.GetInt ("PPGScore")) {
			newRecord.Play ();
			PlayerPrefs.SetInt ("PPGScore", points);
		}
	}

	public void LoadHome()
	{
		// This resets timeScale and the mixers in case the game was paused when leaving.
		Time.timeScale = 1;
		sfxMixer.audioMixer.SetFloat ("FXVolume", PersistentData.soundFXVolume);
		musicMixer.audioMixer.SetFloat ("MusicVolume", PersistentData.musicVolume);
		DestroySpawnedObjects ();

		// Once cleared, Start no longer hides the favorite button or swaps the end icon for the
		// profile case.
		if(PersistentData.loadedFromProfile == true)
		{
			PersistentData.loadedFromProfile = false;
		}

		// Loads MainMenu additively, then unloads this minigame's scene once loading is done.
		StartCoroutine(LoadAsyncLevel("MainMenu", "MiniGame_3"));
	}

	public void CloseGame()
	{
		// Marks entry 8 of the achievement requirements on every close, whichever path follows.
		PersistentData.achievementsRequirements[8] = 1;
		Time.timeScale = 1;
		sfxMixer.audioMixer.SetFloat ("FXVolume", PersistentData.soundFXVolume);
		musicMixer.audioMixer.SetFloat ("MusicVolume", PersistentData.musicVolume);
		DestroySpawnedObjects ();

		// Coming from the profile, return there; otherwise only this scene is unloaded.
		if(PersistentData.loadedFromProfile == true)
		{
			StartCoroutine(LoadAsyncLevel("Profile", "MiniGame_3"));
		}
		else
		{
			SceneManager.UnloadScene ("MiniGame_3");
		}
	}

	private IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
	{
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

		// Turns off this scene's audio listener and UI event system at once, so they don't run
		// alongside the incoming scene's while both are loaded.
		mainCam.GetComponent<AudioListener>().enabled = false;
		UIEventSystem.SetActive(false);

		while(!asyncOp.isDone)
		{
			yield return null;
		}

		// An empty name loads without unloading anything.
		if(unloadLevelName != string.Empty)
		{
			SceneManager.UnloadScene(unloadLevelName);
		}
	}

	/// <summary>
	/// Started from Start: waits for unused assets to finish unloading, then forces a garbage
	/// collection.
	/// </summary>
	private IEnumerator ReleaseMemory()
	{
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets();

		while(!asyncOp.isDone)
		{
			yield return null;
		}

		System.GC.Collect();
	}

	void DestroySpawnedObjects()
	{
		// Only objects tagged BadFood are removed.
		GameObject[] badFoods = GameObject.FindGameObjectsWithTag ("BadFood");
		foreach(GameObject g in badFoods)
		{
			Destroy (g);
		}
	}

	/// <summary>
	/// Toggles only after the countdown; the current timeScale decides which way.
	/// </summary>
	public void PauseGame(Image icon)
	{
		if(beginPlay == true)
		{
			if(Time.timeScale == 1)
			{
				// Both mixer groups drop to -80 while paused and return to the PersistentData
				// volumes on resume.
				sfxMixer.audioMixer.SetFloat ("FXVolume", -80); 
				musicMixer.audioMixer.SetFloat ("MusicVolume", -80); 
				pauseBackground.SetActive(true);
				icon.GetComponent<Image>().sprite = playIcon;
				Time.timeScale = 0;
			}
			else
			{
				sfxMixer.audioMixer.SetFloat ("FXVolume", PersistentData.soundFXVolume);
				musicMixer.audioMixer.SetFloat ("MusicVolume", PersistentData.musicVolume);
				pauseBackground.SetActive(false);
				icon.GetComponent<Image>().sprite = pausedIcon;
				Time.timeScale = 1;
			}
		}
	}
}
