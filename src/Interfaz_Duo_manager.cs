/*
 * Drives the interface for a two-player exercise, taking it from a narrated context screen through
 * a swipe-triggered countdown, two gameplay turns and a shared feedback screen. Start wires the
 * class to the exercise controller: each detected move updates stars and character faces, and each
 * finish first tries the feedback screen and then the switch to the second player. The shared flag
 * playerDuoActive decides which player's stars, faces and messages are touched, and which of those
 * two finish handlers acts. Scene loading and unloading for leaving the exercise also lives here.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;
using LorbeNix;
using GameUtilities;

public class Interfaz_Duo_manager : MonoBehaviour
{
	public ExerciseDuoGameplay_ctrl exercise;
	public LocalizationExercise_scrObj textExercise;
	public LocalizedTextGameplay_scrObj textGameplayEx;
	public AudioLocalization_scrObj audioExercise;
	/// <summary>
	/// Index into the exercise lists of the three localization assets.
	/// </summary>
	int idExercise;

	int language;

	public string nameEx;

	[Header("Anim Contex")]
	public GameObject characterPrefab;
	public Transform parentCharacterContext;
	CharacterContx_ctrl charControllerContx;
	public string nameAnimation;

	[Header("Anim FeedBack")]
	public GameObject characterPrefabFBGood;
	public Transform parentCharacterContextFB;
	public RectTransform parentCharacterFB;
	CharacterContx_ctrl charControllerContxFBGood;
	public string nameAnimationFBGood;
	public GameObject characterPrefabFBBad;
	CharacterContx_ctrl charControllerContxFBBad;
	public string nameAnimationFBBad;

	[ReadOnly, Header("Score")]
	public int countScore;
	/// <summary>
	/// Counts moves so the faces change on every second move.
	/// </summary>
	int auxCountScore;

	[ReadOnly]
	public int countScoreP1;
	[ReadOnly]
	public int countScoreP2;

	[Header("Conditions")]
	public bool needDevice;
	public bool needRefresh;
	[ReadOnly]
	public bool isDuoExercise;
	/// <summary>
	/// False during the first player's turn and true once GoToGameplayDuo switches to the second
	/// player.
	/// </summary>
	public bool playerDuoActive;

	[Header("Score Stars")]
	public int firstStar;
	public int secondStar;
	public int thirdStar;

	[Header("Sounds")]
	public AudioSource feedBExerciseAudio;
	public AudioSource contexExerciseAudio;
	public AudioClip countdownAudio;
	public AudioClip tickTackAudio;
	public AudioClip endExcAudio;
	public AudioMixerGroup effectsAudioGroup;
	public AudioClip getStarAudio;
	bool isTickTack;
	/// <summary>
	/// Cleared after a star sound plays and set again only when the points leave every star
	/// threshold, so a star is not awarded twice while the points stay on one threshold.
	/// </summary>
	bool isGetStarAux = true;

	[Header("Narrator")]
	public AudioSource narratorAudio;

	[Header("Stars")]
	public Animator gameplayAnimCtrl;
	public int amountStar;
	public int amountStar_Duo;
	/// <summary>
	/// Highest star count of the two players, used as the index into timeSoundStarsFB.
	/// </summary>
	public int amountAux;

	public Animator star1AnimCtrl;
	public Image star1Gameplay;
	public Animator star2AnimCtrl;
	public Image star2Gameplay;
	public Animator star3AnimCtrl;
	public Image star3Gameplay;

	public Animator star1AnimCtrl_Duo;
	public Image star1Gameplay_Duo;
	public Animator star2AnimCtrl_Duo;
	public Image star2Gameplay_Duo;
	public Animator star3AnimCtrl_Duo;
	public Image star3Gameplay_Duo;

	public Image star1FB;
	public Image star2FB;
	public Image star3FB;

	public Image star1FB_Duo;
	public Image star2FB_Duo;
	public Image star3FB_Duo;

	public GameObject bgStarsFB;
	public GameObject bgStarsFBDuo;

	public Sprite emptyStar;
	public Sprite fullStar;
	/// <summary>
	/// Delay in seconds before the feedback narration, indexed by star count 0 to 3.
	/// </summary>
	float[] timeSoundStarsFB;

	[Header("Interface")]
	public float alphaSlot;
	public float duration;
	public Color slotColorOn;
	public Color slotColorOff;
	public Image slotNextScreen;
	private Vector2 startSlotScreen;

	public Text txt_TimeExercise;
	public Text txt_TimeExercise_Duo;

	public float timeExcersise;
	public GameObject panelStarsExercise;
	public GameObject panelStarsExercise_Duo;
	public GameObject msgExercise_Duo;
	public GameObject msgExercise;
	public GameObject tweenMsg;

	public Text textMsgExercise;
	public Text textMsgExercise_Duo;

	public Text secondPlayer;

	public Sprite[] facesCharacters;
	public Sprite[] facesCharacters_Duo;

	/// <summary>
	/// Last face index, shared by both players' face pickers.
	/// </summary>
	[SerializeField] int currentFace;
	public Image faceChar;
	public Image faceChar_Duo;

	bool changeTexture;
	/// <summary>
	/// Set on the move that earns a star; ShowStar plays the star sound on the following move.
	/// </summary>
	bool isGetStar;

	public Text contexText;
	public Text feedbackText;

	[Header("Panels")]

	public GameObject starsFeedback;
	public GameObject starsFeedbackDuo;

	public GameObject uiGamePlay;
	public GameObject uiGamePlay_Duo;
	public GameObject uiContextualization;
	public GameObject countDownAnim;
	public GameObject uiFeedback;
	public GameObject uiPrepareDuo;
	public GameObject uiCountDown;

	public RectTransform canvasRect;
	public RectTransform panelCountDown;

	/// <summary>
	/// True while FadeDrag is sliding the countdown panel back, so a new release does not start a
	/// second slide.
	/// </summary>
	private bool isLerping;
	/// <summary>
	/// Once true, swipes are ignored and the countdown transition cannot start again;
	/// GoToGameplayDuo clears it for the second turn.
	/// </summary>
	private bool isCountdown;

	Vector2 startPos;
	/// <summary>
	/// Used as a scale mask, not a position: (0, 1) zeroes x and keeps y.
	/// </summary>
	Vector2 endPos;

	public bool isTouched;

	IEnumerator coroutineRef;
	IEnumerator coroutineClose;
	IEnumerator coroutineAudio;

	Touch touch;

	/// <summary>
	/// Raised by FadeParameters when the countdown panel has finished sliding in.
	/// </summary>
	public Action onTransitionFinished;
	public Action onStartMovement;

	[TextArea(2, 20)]
	[Header("TEST --------------------- ")]
	public string dDebug;

	public GameObject btnFav;

	void Start()
	{
		language = PersistentData.languange;
		idExercise = exercise.GetIdExercise ();
	
		// One entry per possible star count, so amountAux values 0 to 3 are all valid indices.
		timeSoundStarsFB = new float[] { 1.1f, 1.1f, 1.3f, 1.8f };

		if (!exercise.NeedScoreExercise())
		{
			panelStarsExercise.SetActive(false);
			panelStarsExercise_Duo.SetActive(false);
		}

		// The countdown panel starts one canvas width to the right, out of view, and this becomes
		// startPos below.
		panelCountDown.anchoredPosition = new Vector2(canvasRect.rect.width, panelCountDown.anchoredPosition.y);
		parentCharacterFB.anchoredPosition = new Vector2(0, parentCharacterFB.anchoredPosition.y);

		startSlotScreen = slotNextScreen.rectTransform.sizeDelta;

		narratorAudio.clip = audioExercise.exerciseList [idExercise].contex.GetLocalizedAudio (language);
		if (coroutineAudio != null)
		{
			StopCoroutine(coroutineAudio);
		}
		// FadeOutMusic plays the context music quietly under the narrator and raises it when the
		// narration ends.
		coroutineAudio = FadeOutMusic (contexExerciseAudio, narratorAudio);
		StartCoroutine (coroutineAudio);
		contexExerciseAudio.Play();

		contexText.text = textExercise.exerciseList [idExercise].context.GetLocalizedText (language);
		secondPlayer.text = textGameplayEx.exerciseList [0].secondPlayer [0].GetLocalizedText (language);
		feedbackText.text = textExercise.exerciseList [idExercise].feedbackGood.GetLocalizedText (language);

		isTickTack = false;
		isDuoExercise = exercise.DuoExercise();

		amountStar = 0;

		charControllerContx = CreateCharacter(characterPrefab, parentCharacterContext);
		charControllerContx.startAnimation = nameAnimation;
		charControllerContx.playOnStart = true;
		characterPrefab.SetActive(true);

		// Multicast delegates run in subscription order, so ShowStar updates the stars before the
		// faces change.
		exercise.onDetectMove += ShowStar;
		exercise.onDetectMove += ChangeFaceCharacter;

		// GoToFeedback must run before GoToGameplayDuo: on the first finish it does nothing
		// because playerDuoActive is still false, then GoToGameplayDuo sets it true; in the other
		// order the first finish would go straight to feedback.
		exercise.onFinishExercise += GoToFeedback;
		exercise.onFinishExercise += GoToGameplayDuo;

		onTransitionFinished += OnStartCountDown;

		// Lists the handlers now attached to onTransitionFinished in a text field shown in the
		// inspector.
		dDebug = DDebug.DelegatesList(onTransitionFinished.GetInvocationList());

		// Animation
		startPos = panelCountDown.anchoredPosition;
		endPos = new Vector2(0f, 1f);
		isCountdown = false;
		isLerping = false;

		uiGamePlay.SetActive(false);

		timeExcersise = exercise.GetTimeLeft();
		slotColorOn = slotNextScreen.color;
		starsFeedback.SetActive(false);
		starsFeedbackDuo.SetActive(false);
		bgStarsFB.SetActive(false);
		bgStarsFBDuo.SetActive(false);
		msgExercise_Duo.SetActive(false);
		msgExercise.SetActive(false);

		firstStar = (int)exercise.GetFirstStar();
		secondStar = (int)exercise.GetSecondStar();
		thirdStar = (int)exercise.GetThirdStar();

		if (PersistentData.loadedFromProfile)
		{
			GameObject.FindGameObjectWithTag("RefreshButton").SetActive(false);
		}

		// Delayed by 2 seconds; nothing here shows why.
		Invoke("HideBtnFavorites", 2);
		StartCoroutine(ReleaseMemory());
	}

	public void HideBtnFavorites()
	{
		// Favourites are stored as exercise names joined by underscores, so an empty preference
		// gives a list holding one empty string.
		var favorites = new System.Collections.Generic.List<string>(PlayerPrefs.GetString("FavoriteExersices").Split('_'));
		if (favorites.Contains(nameEx))
		{
			btnFav = GameObject.FindGameObjectWithTag("FavoritesButton");
			if (btnFav != null)
			{
				btnFav.SetActive(false);
			}
		}
	}

	void Update()
	{
		if (exercise.GetTimeLeft() > 0)
		{
			// The braces hold argument index 0, so the floored seconds print without padding, e.g.
			// 7 rather than 07.
			txt_TimeExercise.text = string.Format("{00}", Mathf.Floor(exercise.SetSeconds()));
			txt_TimeExercise_Duo.text = txt_TimeExercise.text;
		}

		// The tick-tock plays once per turn boundary crossing; isTickTack is only reset in Start.
		if (exercise.GetTimeLeft() <= 5 && !isTickTack)
		{
			isTickTack = true;
			PlaySound.PlayOneShot(effectsAudioGroup, tickTackAudio, 0.5f);
		}
		SlicePanel(panelCountDown);
	}

	public void GoToCountDown(RectTransform objectToMove)
	{
		isCountdown = true;

		// Scaling by endPos keeps y and moves x to 0, e.g. (520, 20) becomes (0, 20), over 0.5
		// seconds.
		coroutineClose = FadeParameters(objectToMove, objectToMove.anchoredPosition, Vector2.Scale(objectToMove.anchoredPosition, endPos), 0.5f);
		StartCoroutine(coroutineClose);
	}

	public void OnStartCountDown()
	{
		contexExerciseAudio.Stop();
		narratorAudio.Stop();
		uiContextualization.SetActive(false);
		PlaySound.PlayOneShot(effectsAudioGroup, countdownAudio, 1f);
		countDownAnim.SetActive(true);
		// Moves the context character far off screen instead of disabling it.
		parentCharacterContext.position = new Vector3(-1000,0,0);
	}

	public void SlicePanel(RectTransform objectToMove)
	{
		// Only the first touch is read, and only until the countdown starts.
		if (Input.touchCount > 0 && !isCountdown)
		{
			touch = Input.GetTouch(0);

			switch (touch.phase)
			{
				case TouchPhase.Began:
					isTouched = true;
					break;
				case TouchPhase.Moved:
					// Get movement of the finger since last frame
					slotNextScreen.rectTransform.sizeDelta = new Vector2(slotNextScreen.rectTransform.sizeDelta.x - touch.deltaPosition.x * 0.2f, slotNextScreen.rectTransform.sizeDelta.y);
					// The panel moves 1.5 times the finger, while the slot width changes by 0.2
					// times the finger in the opposite direction.
					panelCountDown.anchoredPosition = new Vector3(objectToMove.anchoredPosition.x + touch.deltaPosition.x * 1.5f, objectToMove.anchoredPosition.y, 0);
					break;
				case TouchPhase.Ended:
					slotNextScreen.rectTransform.sizeDelta = startSlotScreen;
					// Releasing short of the threshold slides the panel back to startPos at 500
					// units per second; nothing happens if it never left startPos.
					if (!isLerping && startPos != objectToMove.anchoredPosition)
					{
						if (coroutineRef != null)
						{
							StopCoroutine(coroutineRef);
						}
						coroutineRef = FadeDrag(objectToMove, objectToMove.anchoredPosition, startPos, 500f);
						StartCoroutine(coroutineRef);
					}
					isTouched = false;
					break;
			}
		}
		// Checked every frame: with a 1080-wide canvas the panel starts at x 1080, so a leftward
		// drag of just over 360 finger units moves it past 540 and starts the countdown.
		if (!isCountdown)
		{
			if (panelCountDown.anchoredPosition.x < canvasRect.rect.width / 2)
			{
				GoToCountDown(objectToMove);
			}
		}
	}

	public void RefreshExercise()
	{
		// Marks the exit as a switch so ExitExercise does not record it as finished, then leaves
		// this scene to be reloaded.
		PersistentData.hasSwitchedExercise = true;
		narratorAudio.Stop();

		ExitExercise(this.gameObject.scene.name);
	}

	public void ExitExercise(string sceneName)
	{
		if (!PersistentData.hasSwitchedExercise)
		{
			PersistentData.hasFinish = true;
		}
		// From the profile, the Profile scene is loaded before this one is unloaded; otherwise
		// this scene is only unloaded.
		if (PersistentData.loadedFromProfile)
		{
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

		if (auxCountScore == 2)
		{
			LoadTexture ();
			LoadTextureDuo ();
			auxCountScore = 0;
		}
	}

	public void ChangeTextGameplay()
	{
		if (playerDuoActive)
		{
			msgExercise_Duo.SetActive(true);
		} else if (!playerDuoActive) {
			msgExercise.SetActive (true);
		}

		// Random.Range with int arguments excludes the upper bound, so msgGameplay needs at least
		// 4 entries; the two texts are picked independently.
		textMsgExercise.text = textGameplayEx.exerciseList [0].msgGameplay [UnityEngine.Random.Range (0, 4)].GetLocalizedText (language);
		textMsgExercise_Duo.text = textGameplayEx.exerciseList [0].msgGameplay [UnityEngine.Random.Range (0, 4)].GetLocalizedText (language);
	}

	public void ShowStar()
	{
		if (exercise.NeedScoreExercise())
		{
			countScore = exercise.GetPoints();
			#region StarsAnim
			// Plays the sound for a star earned on the previous move. Example with thresholds 5,
			// 10, 15: the move reaching 5 awards star 1; at the next move, with 6 points, the
			// sound plays and, since 6 is not a threshold, isGetStarAux is set again.
			if (isGetStar && isGetStarAux)
			{
				PlaySound.PlayOneShot(effectsAudioGroup, getStarAudio, 1);
				isGetStarAux = false;
				isGetStar = false;
			}

			if (countScore != (int)exercise.GetFirstStar() && countScore != (int)exercise.GetSecondStar() && countScore != (int)exercise.GetThirdStar())
			{
				isGetStarAux = true;
			}

			// Stars are awarded only when the points equal a threshold exactly; playerDuoActive
			// picks which player's star and face change.
			if (exercise.GetPoints() == (int)exercise.GetFirstStar() && isGetStarAux)
			{
				ChangeTextGameplay();

				if (playerDuoActive)
				{
					LoadTextureDuo();
					amountStar_Duo = 1;
					star1AnimCtrl_Duo.SetTrigger("GetStar");
				} else
				{
					LoadTexture();
					amountStar = 1;
					star1AnimCtrl.SetTrigger("GetStar");
				}
				isGetStar = true;
			}

			if (exercise.GetPoints() == (int)exercise.GetSecondStar() && isGetStarAux)
			{
				ChangeTextGameplay();
				
				if (playerDuoActive)
				{
					LoadTextureDuo();
					amountStar_Duo = 2;
					star2AnimCtrl_Duo.SetTrigger("GetStar");
				}
				else
				{
					LoadTexture();
					amountStar = 2;
					star2AnimCtrl.SetTrigger("GetStar");
				}
				isGetStar = true;
			}

			if (exercise.GetPoints() == (int)exercise.GetThirdStar() & isGetStarAux)
			{
				ChangeTextGameplay();
				
				if (playerDuoActive)
				{
					LoadTextureDuo();
					amountStar_Duo = 3;
					star3AnimCtrl_Duo.SetTrigger("GetStar");
				}
				else
				{
					LoadTexture();
					amountStar = 3;
					star3AnimCtrl.SetTrigger("GetStar");
				}
				isGetStar = true;
			}
			#endregion
		} else if (!exercise.NeedScoreExercise())
		{
			ChangeTextGameplay ();
		}
	}

	public void GoToFeedback()
	{
		if (playerDuoActive)
		{
			PersistentData.hasFinish = true;

			// Example: first player 2 stars, second 3, so amountAux is 3 and the narration starts
			// after 1.8 seconds.
			if (amountStar > amountStar_Duo)
			{
				amountAux = amountStar;
			} else
			{
				amountAux = amountStar_Duo;
			}

			Invoke("PlayAudioFeedback", timeSoundStarsFB [amountAux]);

			// Good feedback is shown when the exercise has no score or either player reached at
			// least 2 stars, as PlayAudioFeedback narrates.
			if (!exercise.NeedScoreExercise() || amountStar >= 2 || amountStar_Duo >= 2)
			{
				charControllerContxFBGood = CreateCharacter(characterPrefabFBGood, parentCharacterContextFB);
				charControllerContxFBGood.startAnimation = nameAnimationFBGood;
				charControllerContxFBGood.playOnStart = true;

				feedbackText.text = textExercise.exerciseList [idExercise].feedbackGood.GetLocalizedText (language);

			} else
			{
				charControllerContxFBBad = CreateCharacter(characterPrefabFBBad, parentCharacterContextFB);
				charControllerContxFBBad.startAnimation = nameAnimationFBBad;
				charControllerContxFBBad.playOnStart = true;
				
				feedbackText.text = textExercise.exerciseList [idExercise].feedbackBad.GetLocalizedText (language);
			}

			countScoreP2 = countScore;
			PlaySound.PlayOneShot(effectsAudioGroup, endExcAudio, 1f);
			uiFeedback.SetActive(true);
			iTween.MoveTo(uiFeedback, iTween.Hash("position", uiGamePlay.transform.position, "time", 1));
			uiGamePlay_Duo.SetActive(false);

			if (exercise.NeedScoreExercise())
			{
				bgStarsFB.SetActive(true);
				bgStarsFBDuo.SetActive(true);
				starsFeedback.SetActive(true);
				starsFeedbackDuo.SetActive(true);
				
			}
			else
			{
				feedbackText.text = textExercise.exerciseList [idExercise].feedbackGood.GetLocalizedText (language);
			}

			// A count of 0 also falls to the else branch and fills the first star, so each player
			// shows at least one star; amountStar keeps the first player's result because ShowStar
			// wrote the second turn into amountStar_Duo.
			if (amountStar == 1)
			{
				star1FB.sprite = fullStar;
			} else if (amountStar == 2)
			{
				star1FB.sprite = fullStar;
				star2FB.sprite = fullStar;
			} else if (amountStar == 3)
			{
				star1FB.sprite = fullStar;
				star2FB.sprite = fullStar;
				star3FB.sprite = fullStar;
			}
			else
			{
				star1FB.sprite = fullStar;
			}

			if (amountStar_Duo == 1)
			{
				star1FB_Duo.sprite = fullStar;
			} else if (amountStar_Duo == 2)
			{
				star1FB_Duo.sprite = fullStar;
				star2FB_Duo.sprite = fullStar;
			} else if (amountStar_Duo == 3)
			{
				star1FB_Duo.sprite = fullStar;
				star2FB_Duo.sprite = fullStar;
				star3FB_Duo.sprite = fullStar;
			}
			else
			{
				star1FB_Duo.sprite = fullStar;
			}

			UnlockAchievement();
		}
	}

	/// <summary>
	/// Uses the same rule as the character choice in GoToFeedback: no score, or at least 2 stars
	/// for either player, gives the good narration.
	/// </summary>
	private void PlayAudioFeedback()
	{
		if (exercise.NeedScoreExercise())
		{
			if (amountStar >= 2 || amountStar_Duo >= 2)
			{
				narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackGood.GetLocalizedAudio (language);
			}
			else
			{
				narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackBad.GetLocalizedAudio (language);
			}
		} else
		{
			narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackGood.GetLocalizedAudio (language);
		}

		if (coroutineAudio != null)
		{
			StopCoroutine(coroutineAudio);
		}
		coroutineAudio = FadeOutMusic(feedBExerciseAudio, narratorAudio);
		StartCoroutine(coroutineAudio);
	}

	public void GoToGameplayDuo()
	{
		// Runs on every finish; the rest only on the first.
		gameplayAnimCtrl.Play("ExrPan_Entrace", -1, 0);

		if (!playerDuoActive)
		{
			PlaySound.PlayOneShot(effectsAudioGroup, endExcAudio, 1f);
			contexExerciseAudio.Play();
			slotNextScreen.rectTransform.sizeDelta = startSlotScreen;

			// Saves the first player's score and clears the shared counter before the second turn,
			// while amountStar keeps the first player's stars.
			countScoreP1 = countScore;
			countScore = 0;

			uiPrepareDuo.SetActive(true);

			uiGamePlay.SetActive(false);

			star1Gameplay.sprite = emptyStar;
			star2Gameplay.sprite = emptyStar;
			star3Gameplay.sprite = emptyStar;
			// A star sound still due from the first player's last move is not played on the second
			// player's first move.
			isGetStar = false;

			// Puts the countdown panel back off screen and clears isCountdown so the swipe works
			// again for the second player.
			panelCountDown.anchoredPosition = startPos;

			countDownAnim.SetActive(false);
			uiCountDown.SetActive(true);

			isCountdown = false;
			exercise.RestartExercise();
			playerDuoActive = true;

			iTween.MoveTo(uiPrepareDuo, iTween.Hash("position", uiGamePlay.transform.position, "time", 1));
		}
	}

	public void GoToMenu(string currentSceneName)
	{
		narratorAudio.Stop();

		StartCoroutine(LoadAsyncLevel("MainMenu", currentSceneName));

		// The Profile scene is unloaded at once, while this scene is unloaded by LoadAsyncLevel
		// after the menu finishes loading.
		if (PersistentData.loadedFromProfile)
		{
			PersistentData.loadedFromProfile = false;

			SceneManager.UnloadScene("Profile");
		}
	}

	IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
	{
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
		// The parent must have children named camera_UI and EventSystem; both are switched off
		// before the new scene finishes loading.
		transform.parent.FindChild("camera_UI").GetComponent<AudioListener>().enabled = false;
		transform.parent.FindChild("EventSystem").gameObject.SetActive(false);

		while (!asyncOp.isDone)
		{
			yield return null;
		}

		// The old scene is unloaded only after the new one is fully loaded.
		SceneManager.UnloadScene(unloadLevelName);

		System.GC.Collect();
	}

	IEnumerator ReleaseMemory()
	{
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets();

		while (!asyncOp.isDone)
		{
			yield return null;
		}

		System.GC.Collect();

	}

	public void AddToFavorites()
	{
	}

	public void LoadTexture () {
		int lastTimeFace = currentFace;
		// Rolls again until the face differs from the last one, so the face array needs at least
		// two entries for the retry to end.
		currentFace = UnityEngine.Random.Range (0, facesCharacters.Length);
		if (currentFace == lastTimeFace) {
			LoadTexture ();
		} else {
			faceChar.sprite = facesCharacters [currentFace];
		}
	}

	public void LoadTextureDuo () {
		// Same as LoadTexture but for the second player's faces, sharing currentFace.
		int lastTimeFace = currentFace;
		currentFace = UnityEngine.Random.Range (0, facesCharacters_Duo.Length);
		if (currentFace == lastTimeFace) {
			LoadTextureDuo ();
		} else {
			faceChar_Duo.sprite = facesCharacters_Duo [currentFace];
		}
	}

	IEnumerator FadeParameters(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float duration)
	{
		float elapsedTime = 0;
		float t = 0;

		// Runs one frame past the duration so the last step has t of at least 1; Vector2.Lerp
		// clamps t, so the object lands on toPos.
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

	IEnumerator FadeOutMusic(AudioSource bgAudio, AudioSource narratorAudio)
	{
		// The background drops to 0.05 while the narrator plays, then returns to 0.5 when the clip
		// stops.
		bgAudio.volume = 0.05f;
		bgAudio.Play();
		narratorAudio.Play();
		while (narratorAudio.isPlaying)
		{
			yield return null;
		}
		narratorAudio.Stop();
		bgAudio.volume = 0.5f;
	}

	IEnumerator FadeDrag(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float speed)
	{
		isLerping = true;
		float elapsedTime = 0;
		float t = 0;

		// Example: 250 units at 500 units per second gives a 0.5 second slide.
		float duration = Vector3.Distance(fromPos, toPos) / speed;
		duration = Mathf.Abs(duration);

		if (duration < 0)
		{
			yield break;
		}

		while (elapsedTime <= duration + Time.deltaTime)
		{
			t = elapsedTime / duration;
			objectToMove.anchoredPosition = Vector2.Lerp(fromPos, toPos, t);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		isLerping = false;
	}

	#region QueueAnimation

	private CharacterContx_ctrl CreateCharacter(GameObject original, Transform parenCharacter)
	{
		// The copy keeps its local layout under the new parent and is placed at the parent's
		// origin; callers set the returned controller's fields right after this returns.
		GameObject NewCharacter = Instantiate(original);
		NewCharacter.transform.SetParent(parenCharacter, false);
		NewCharacter.transform.localPosition = Vector3.zero;
		NewCharacter.name = "CharacterContext";
		return NewCharacter.GetComponent<CharacterContx_ctrl>();
	}

	#endregion QueueAnimation

	public void UnlockAchievement ()
	{
		// These counters rise once per completed duo exercise.
		PersistentData.achievementsRequirements[2] ++;
		PersistentData.achievementsRequirements[6] ++;
		PersistentData.achievementsRequirements[19] ++;
		PersistentData.achievementsRequirements[27] ++;

		// Each player with 3 stars adds one more to the three-star counters, so two perfect
		// players add 2.
		if (amountStar == 3)
		{
			PersistentData.achievementsRequirements[4] += 1;
			PersistentData.achievementsRequirements[14] += 1;
			PersistentData.achievementsRequirements[25] += 1;
		}

		if (amountStar_Duo == 3)
		{
			PersistentData.achievementsRequirements[4] += 1;
			PersistentData.achievementsRequirements[14] += 1;
			PersistentData.achievementsRequirements[25] += 1;
		}
		// Each exercise id is recorded only once.
		if (!PersistentData.exercisesDone.Contains(idExercise))
		{
			PersistentData.exercisesDone.Add(idExercise);
		}
	}
}
