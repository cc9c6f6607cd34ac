/*
 * Runs a round in the MiniGame_1 scene, turning mouse input into two actions that place and enable
 * a shared interaction collider. An upward swipe punches and a short tap opens the mouth to eat;
 * each action ends in a coroutine that disables the collider again. InteractionCollider reports
 * hits to HitInfo, which scores them. BeginPlay starts a three-second countdown that enables play
 * and the spawner, and pause and leaving the scene work like the other mini-game's manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class CharacterBehaviour_ctrl : MonoBehaviour 
{
	public GameObject interactionCollider;
	/// <summary>
	/// Minimum seconds between punches; nextHit holds the earliest Time.time for the next punch.
	/// </summary>
	private float hitRate = 1.00f;
	private float nextHit = 0.00f;
	private float holdRate = 0.25f;
	private float holdTime = 0.00f;

	public Button beginGameButton;
	public bool beginPlay = false;
	public SpawnerBehaviour SB;
	public bool isEating, isHitting;
	public int points;
	public Text pointsText, gameTimeText;
	public float gameTime;
	public bool gameOver = false;

	public AudioSource music;
	public AudioSource countdown, finish, newRecord;
	public AudioSource hitSound, openMouthSound, eatingSound;
	public AudioClip[] punchClip;
	public AudioClip eatClip;

	public GameObject countdownScreen;
	public GameObject results;
	public Text scoreResult;
	public Sprite pausedIcon, playIcon;
	public AudioMixerGroup sfxMixer, musicMixer;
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

	public Vector3 startPosition = Vector3.zero;
    public Vector3 endPosition = Vector3.zero;
	

	void Start () 
	{
	    tutorialTexts[0].text = localizationInfo.miniGameInfo_1.tutorial_1[PersistentData.languange];
	    tutorialTexts[1].text = localizationInfo.miniGameInfo_1.tutorial_2[PersistentData.languange];
        pointsString = localizationInfo.miniGameInfo_1.points[PersistentData.languange];
        scoreText.text = localizationInfo.miniGameInfo_1.scores[PersistentData.languange];
        pointsText.text = 0 + pointsString;

		nextHit = Time.time + hitRate;


        if (PersistentData.loadedFromProfile)
        {
            favoriteButton.SetActive(false);
            endGameButton.sprite = endGameIcon;
        }
        // Index 0 of the underscore-separated FavoriteGames flags belongs to this game, and a 1
        // there hides the favorite button. The preference must hold an integer at that index, or
        // parsing throws.
        if(int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[0]) == 1)
        {
            favoriteButton.SetActive(false);
        }

		StartCoroutine(ReleaseMemory());
	}
	
	void Update () 
	{
		if (beginPlay && !gameOver)
        {
		    int seconds = (int)(gameTime % 60);

		    gameTime -= Time.deltaTime;

		    gameTimeText.text = string.Empty + seconds;       

            // Swipes are read only while not eating, so a swipe during the one-second eat window
            // cannot punch.
            if (!isEating)
            {
		        if (Input.GetMouseButtonDown(0))
		        {
                    // resetting the end position and storing the input position in world units
                    endPosition = Vector3.zero;
                    startPosition = mainCam.ScreenToWorldPoint(Input.mousePosition);
                }
		        if(Input.GetMouseButtonUp(0))
		        {
                    endPosition = mainCam.ScreenToWorldPoint(Input.mousePosition);
                }
            
		        // while we have a first position and the mouse button is released
		        if(startPosition != endPosition && startPosition != Vector3.zero && endPosition != Vector3.zero)
		        {            
		            // Positions are in world units, and a punch needs an upward move of more than
		            // 3 units. For example, start y −2 and end y 1.5 give swipeY 3.5, which
		            // punches if the one-second cooldown has passed.
		            float swipeX = endPosition.x - startPosition.x;
		            float swipeY = endPosition.y - startPosition.y;
                    if(!isHitting)
                    { 
		                if(swipeY > 3 || swipeY < - 3)
		                {
		                    if(swipeX >= -1 || swipeX <= 1)
		                    {
		                        if (startPosition.y < endPosition.y && Time.time > nextHit)
		                        {					            
		                            isHitting = true;
                                    GetComponent<Animator>().SetBool("isHitting", true);
					                // Integer Random.Range excludes its upper bound, so only
					                // punchClip[0] and punchClip[1] are used.
					                hitSound.clip = punchClip[Random.Range(0, 2)];
                                    hitSound.Play();
                                    // Child 1 marks the punch point and child 0 the mouth. The
                                    // collider moves to the right point, and its isEating flag
                                    // selects how InteractionCollider handles hits.
                                    interactionCollider.transform.position = transform.GetChild(1).position;
                                    interactionCollider.GetComponent<InteractionCollider>().isEating = false;
                                    interactionCollider.SetActive(true);
		                            nextHit = Time.time + hitRate;
		                            holdTime = 0;
                                    StartCoroutine(EndPunch());
		                        }
		                    }
		                }
                    }
                    // Both positions are cleared after every completed swipe, qualifying or not,
                    // so the next press starts fresh.
                    startPosition = endPosition = Vector3.zero;
                }
            }
            // holdTime adds up press time; a release before 0.25 s counts as a tap.
            if (Input.GetMouseButton(0)) 
            {
                holdTime+= Time.deltaTime;            
            }
            else if (Input.GetMouseButtonUp(0) && !isEating && !isHitting)
            {
                if(holdTime < holdRate)
                {		
		            isEating = true;
                    GetComponent<Animator>().SetBool("isEating", true);

                    // openMouthSound starts only when neither sound is playing, and it is stopped
                    // if the gulp is still playing.
                    if (!openMouthSound.isPlaying && !eatingSound.isPlaying)
                    {
                        openMouthSound.Play();
                    }
                    else if(eatingSound.isPlaying)
                    {
                        openMouthSound.Stop();
                    }
                
                    
                    interactionCollider.transform.position = transform.GetChild(0).position;
                    interactionCollider.GetComponent<InteractionCollider>().isEating = true;                    
                    interactionCollider.SetActive(true);
                    isEating = true; 
                    StartCoroutine(EndEat());
                }
                holdTime= 0;
            }
		    // GameOver ends the round once the time runs out.
		    if(gameTime <= 0)
		    {
                GameOver();
		    }
        }
		// Runs every frame, including before play and after game over.
		pointsText.text = points + pointsString;
	}

    /// <summary>
    /// After one second the mouth closes: the eat flag, the sound, both animator flags and the
    /// collider are reset.
    /// </summary>
    IEnumerator EndEat()
    {         
		yield return new WaitForSeconds(1);
		isEating = false;
        openMouthSound.Stop();
        GetComponent<Animator>().SetBool("isEating", false);
        GetComponent<Animator>().SetBool("isSwallowing", false);
        interactionCollider.SetActive(false);            
    }
    
    /// <summary>
    /// A punch lasts half a second before the collider is disabled.
    /// </summary>
    IEnumerator EndPunch()
    {         
		yield return new WaitForSeconds(0.5f);
		isHitting = false;
        GetComponent<Animator>().SetBool("isHitting", false);
        interactionCollider.SetActive(false);            
    }


	/// <summary>
	/// Hits from an AI collider never change points. Fish while eating gives +10; Wood while eating
	/// gives −10, clamped at 0; Wood while punching gives +10; Fish while punching and any other
	/// tag give nothing.
	/// </summary>
	public void HitInfo(GameObject other, bool isAI) 
	{
		if (other.tag == "Fish") 
		{
			if (isEating) 
			{
				if (!isAI)
				{
					points += 10;
				}		        
			}		
		}else if(other.tag == "Wood")
		{
			if(isEating) 
			{
				if (!isAI)
				{
					points -= 10;
					if (points < 0) 
					{
						points = 0;
					}
				}
			}else 
			{
				if (!isAI)
				{
					points += 10;
				}
			}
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

		// The first spawn comes 2 s after play starts and uses the first falling object.
		StartCoroutine (SB.SpawnRandomObject (SB.fallingObjects[0], 2));
	}

	void GameOver() 
	{
	    PersistentData.hasFinish = true;
		gameOver = true;
        finish.Play();
		StartCoroutine(ShowScore());

	}

	IEnumerator ShowScore() 
	{
		yield return new WaitForSeconds(2);

		results.SetActive(true);
		scoreResult.text = string.Empty + points;

		// A missing KarateScore preference reads as 0, so any positive first score is a record.
		if (points > PlayerPrefs.GetInt("KarateScore")) 
		{
			newRecord.Play();
			PlayerPrefs.SetInt("KarateScore", points);
		}
	}

	
	//\\ Load and Unload Level /// 

	public void LoadHome() 
	{
		// This may run while paused, so time scale and mixer volumes are restored before switching
		// scenes.
		Time.timeScale = 1;
		sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
		musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
		DestroySpawnedObjects();

		if (PersistentData.loadedFromProfile)
		{
			PersistentData.loadedFromProfile = false;
		}

		StartCoroutine(LoadAsyncLevel("MainMenu", "MiniGame_1"));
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
			StartCoroutine(LoadAsyncLevel("Profile", "MiniGame_1"));
		}else 
		{
			SceneManager.UnloadScene("MiniGame_1");
		}
	}

	IEnumerator LoadAsyncLevel (string levelName, string unloadLevelName) 
	{	
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

		// While both scenes are loaded, this scene's audio listener and event system are off, so
		// they do not clash with the new scene's.
		mainCam.GetComponent<AudioListener>().enabled = false;
		UIEventSystem.SetActive(false);

		while(!asyncOp.isDone) {
			yield return null;
		}

		// An empty unloadLevelName keeps the current scene loaded.
		if (unloadLevelName != string.Empty) 
		{
			SceneManager.UnloadScene(unloadLevelName);
		}
	}

	IEnumerator ReleaseMemory() 
	{
		// Unused assets are released first, then a garbage collection is forced.
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets ();
		while(!asyncOp.isDone) 
		{
			yield return null;
		}
		System.GC.Collect();
	}

	void DestroySpawnedObjects() 
	{
		GameObject[] tempFishList = GameObject.FindGameObjectsWithTag("Fish");
		foreach (GameObject obj in tempFishList) 
		{
			Destroy (obj);
		}

		GameObject[] tempWoodList = GameObject.FindGameObjectsWithTag("Wood");
		foreach (GameObject obj in tempWoodList) 
		{
			Destroy (obj);
		}
	}

	public void PauseGame(Image icon) 
	{
		if (beginPlay) 
		{
			// Pause state is read from time scale. Setting it to 0 makes deltaTime 0, so the round
			// timer and holdTime stop advancing, and scaled waits in the coroutines pause too.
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
