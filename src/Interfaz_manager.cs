/*
 * Runs the single-player exercise screen through its stages: context narration with a character, a
 * drag-to-start panel that sets off a countdown, the gameplay HUD that reacts to each detected
 * move, and a feedback screen with stars. Start subscribes ShowStar and ChangeFaceCharacter to the
 * exercise's onDetectMove, GoToFeedback to onFinishExercise, and OnStartCountDown to
 * onTransitionFinished. Each frame Update refreshes the timer and polls touch through SlicePanel.
 * Dragging the panel past half the canvas runs FadeParameters, and when it ends the countdown
 * begins. amountStar rises as points hit thresholds, and it decides the feedback result, the
 * narration delay and the achievement counters.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System;
using GameUtilities;
using LorbeNix;
using System.Collections.Generic;

public class Interfaz_manager : MonoBehaviour
{
	//HudControll
	public ExerciseGameplay_ctrl exercise;
	public LocalizationExercise_scrObj textExercise;
	public LocalizedTextGameplay_scrObj textGameplayEx;
	public AudioLocalization_scrObj audioExercise;
	/// <summary>
	/// Index into every text and audio localization list; read once in Start from the exercise.
	/// </summary>
	private int idExercise;
	/// <summary>
	/// Language code passed to every GetLocalizedText and GetLocalizedAudio call.
	/// </summary>
	private int language;
	public string nameEx;

	[Header("Anim Contex")]
	public GameObject characterPrefab;
	public Transform parentCharacterContext;
	private CharacterContx_ctrl charControllerContx;
	public string nameAnimation;

	[Header("Anim FeedBack")]
	public GameObject characterPrefabFBGood;
	public Transform parentCharacterContextFB;
	public RectTransform parentCharacterFB;
	private CharacterContx_ctrl charControllerContxFBGood;
	public string nameAnimationFBGood;

	public GameObject characterPrefabFBBad;
	private CharacterContx_ctrl charControllerContxFBBad;
	public string nameAnimationFBBad;

	[Header("Score")]
	[ReadOnly]
	public int countScore;
	/// <summary>
	/// Counts detected moves up to 2, so the face changes on every second move.
	/// </summary>
	private int auxCountScore;
	
	[Header("Conditions")]
	public bool needDevice;
	public bool needRefresh;

	[Header("Score Stars")]
	public int firstStar;
	public int secondStar;
	public int thirdStar;

	[Header("Sounds")]
	public AudioMixerGroup effectsAudioGroup;
	public AudioSource feedBExerciseAudio;
	public AudioSource contexExerciseAudio;
	public AudioClip countdownAudio;
	public AudioClip tickTackAudio;
	public AudioClip endExcAudio;
	public AudioClip getStarAudio;
	bool isTickTack = false;

	[Header("Narrator")]
	public AudioSource narratorAudio;

	[Header("Stars")]
	public int amountStar;
	public Animator star1AnimCtrl;
	public Animator star2AnimCtrl;
	public Animator star3AnimCtrl;
	public Image star1FB;
	public Image star2FB;
	public Image star3FB;
	public GameObject bgStarsFB;
	public Sprite emptyStar;
	public Sprite fullStar;

	/// <summary>
	/// Delays in seconds before the feedback narration, indexed by amountStar (0 to 3).
	/// </summary>
	private float[] timeSoundStarsFB;

	[Header("Interface")]
	public float alphaSlot;
	public float duration;
	public Color slotColorOn;
	public Color slotColorOff;
	public Image slotNextScreen;
	/// <summary>
	/// Slot size recorded in Start and restored whenever a drag ends.
	/// </summary>
	Vector2 startSlotScreen;
	public Text txt_TimeExercise;
	public GameObject tweenMsg;
	public GameObject panelStarsExercise;
	public GameObject btnRefresh;

	public GameObject msgExercise;
	public Text textMsgExercise;

	public Sprite[] facesCharacters;
	[SerializeField]
	int currentFace;

	public Image faceFinn;
	bool changeTexture = false;

	/// <summary>
	/// isGetStar marks a star just reached, so the next move plays its sound. isGetStarAux blocks
	/// awarding again while the score still sits on a threshold.
	/// </summary>
	bool isGetStar = false;
	bool isGetStarAux = true;

	public Text contexText;
	public Text feedbackText;

	[Header("Panels")]
	public GameObject starsFeedback;
	public GameObject uiGamePlay;
	public GameObject uiContextualization;
	public GameObject countDownAnim;
	public GameObject uiFeedback;
	public RectTransform canvasRect;
	public RectTransform panelCountDown;
	/// <summary>
	/// isLerping is true while FadeDrag returns the panel and blocks a second return. isCountdown,
	/// once set, stops drag input and the half-canvas check.
	/// </summary>
	bool isLerping;
	bool isCountdown;
	/// <summary>
	/// startPos is the panel's resting place off the right edge. endPos is a multiplier that zeroes
	/// x and keeps y.
	/// </summary>
	Vector2 startPos;
	Vector2 endPos;
	public bool isTouched;

	/// <summary>
	/// Handles of running coroutines, kept so a new run can stop the previous one first.
	/// </summary>
	IEnumerator coroutineRef = null;
	IEnumerator coroutineClose = null;
	IEnumerator coroutineAudio = null;

	Touch touch;

	//Aqui se agregan los metodos que se van suscribir a el delegado
	//en esta misma clase o desde otra clase
	//se usa Action en lugar de delegate debido a que es optimizado
	public Action onTransitionFinished;
	public Action onStartMovement;

	[Header("TEST --------------------- ")]
	[TextArea(2,20)]
	public string dDebug;

	void Start()
	{
		language = PersistentData.languange;
		idExercise = exercise.GetIdExercise();
		// One delay per star count; for example three stars waits 1.8 s before the feedback
		// narration.
		timeSoundStarsFB = new float[4]{1.1f, 1.1f, 1.3f, 1.8f};	

		if (needRefresh==false) {
			btnRefresh.SetActive(false);
		}
		// Taken before any drag resizes the slot.
		startSlotScreen = slotNextScreen.rectTransform.sizeDelta;
		narratorAudio.clip = audioExercise.exerciseList[idExercise].contex.GetLocalizedAudio (language);
		// Stops an earlier narration coroutine so two of them don't both set the background
		// volume.
		if(coroutineAudio != null)
		{
			StopCoroutine(coroutineAudio);
		}
		coroutineAudio = FadeOutMusic(contexExerciseAudio, narratorAudio);
		StartCoroutine(coroutineAudio);
		contexText.text = textExercise.exerciseList[idExercise].context.GetLocalizedText(language);
		feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood.GetLocalizedText(language);

		// Without a score the feedback character is centred horizontally and the stars panel is
		// hidden.
		if(exercise.NeedScoreExercise()==false)
		{
			parentCharacterFB.anchoredPosition = new Vector2(0, parentCharacterFB.anchoredPosition.y);
            panelStarsExercise.SetActive(false);
		}
		// Parks the countdown panel at x = canvas width, off to the right; startPos is taken from
		// this position below, so a released drag returns here.
		panelCountDown.anchoredPosition = new Vector2(canvasRect.rect.width, panelCountDown.anchoredPosition.y);
		amountStar = 0;
		charControllerContx = this.CreateCharacter(characterPrefab, parentCharacterContext); 
		charControllerContx.startAnimation = nameAnimation;
		charControllerContx.playOnStart = true;
		
		characterPrefab.SetActive(true);
		// Subscription order matters: on each move ShowStar runs before ChangeFaceCharacter.
		exercise.onDetectMove += this.ShowStar; 
		exercise.onDetectMove += this.ChangeFaceCharacter;
		exercise.onFinishExercise += this.GoToFeedback;
		onTransitionFinished += this.OnStartCountDown;
		dDebug = LorbeNix.DDebug.DelegatesList(onTransitionFinished.GetInvocationList());
		startPos = panelCountDown.anchoredPosition;
		endPos = new Vector2 (0, 1);
		isCountdown = false;
		isLerping = false;
		isTickTack = false;
		uiGamePlay.SetActive(false);
		slotColorOn = slotNextScreen.color;
		starsFeedback.SetActive(false);
		bgStarsFB.SetActive(false);
		msgExercise.SetActive(false);

		// These fields are truncated to int; ShowStar compares against the exercise's getters
		// directly, not these fields.
		firstStar = (int)exercise.GetFirstStar();
		secondStar = (int)exercise.GetSecondStar();
		thirdStar = (int)exercise.GetThirdStar();

		if(PersistentData.loadedFromProfile)
		{
			GameObject.FindGameObjectWithTag("RefreshButton").SetActive(false);
		}

        // deshabilitar boton de favoritos si el ejercicio ya es favorito
        List<string> favoriteExercises = new List<string>(PlayerPrefs.GetString("FavoriteExersices")
			.Split('_'));

		if(favoriteExercises.Contains(nameEx))
		{
			GameObject.FindGameObjectWithTag("FavoritesButton").SetActive(false);
		}

		// Unloads unused assets once at start, then forces a garbage collection.
		StartCoroutine(ReleaseMemory());
	}
	
	// Update is called once per frame
	void Update () {

		if(exercise.GetTimeLeft()>0)
		{
			// Written only while time remains, so the last nonzero value stays on screen after
			// time runs out.
			txt_TimeExercise.text = string.Format("{00}", Mathf.Floor(exercise.SetSeconds()));
		}
		// isTickTack latches, so the tick sound plays once, on the first frame with 5 or fewer
		// seconds left.
		if(exercise.GetTimeLeft()<=5 && isTickTack==false){
			isTickTack = true;
			GameUtilities.PlaySound.PlayOneShot(effectsAudioGroup,tickTackAudio, 0.5f);
		}
		SlicePanel(panelCountDown);
	}

	public void GoToCountDown(RectTransform objectToMove)
	{
		// Set first so SlicePanel ignores touch and doesn't restart this transition; for example
		// (400, 120) slides to (0, 120) over 0.5 s, then onTransitionFinished calls
		// OnStartCountDown.
		isCountdown = true;
		coroutineClose = FadeParameters(objectToMove, objectToMove.anchoredPosition, Vector2.Scale( objectToMove.anchoredPosition, endPos), 0.5f);
		StartCoroutine(coroutineClose);

	}

	public void OnStartCountDown()
	{
		contexExerciseAudio.Stop();
		narratorAudio.Stop();
		uiContextualization.SetActive(false);
		GameUtilities.PlaySound.PlayOneShot(effectsAudioGroup, countdownAudio, 1);
		countDownAnim.SetActive(true);
		// The context character is moved far off-screen rather than destroyed.
		parentCharacterContext.position = new Vector3(-1000, 0, 0);
	}

	public void SlicePanel(RectTransform objectToMove)
	{
		// Reads only the first touch, and only before the countdown has started.
		if (Input.touchCount > 0 && isCountdown == false)
		{
			touch = Input.GetTouch(0);
			switch (touch.phase) {
			case TouchPhase.Began:
				isTouched = true;
				break;
			case TouchPhase.Moved:                     
				// Example: a drag of −10 px in x widens the slot by 2 and moves the panel 15 px
				// left.
				slotNextScreen.rectTransform.sizeDelta = new Vector2(slotNextScreen.rectTransform.sizeDelta.x - touch.deltaPosition.x*0.2f, 
				                                                     slotNextScreen.rectTransform.sizeDelta.y);
				panelCountDown.anchoredPosition = new Vector3 (objectToMove.anchoredPosition.x + touch.deltaPosition.x*1.5f, 
				                                               objectToMove.anchoredPosition.y, 0);
				break;
			case TouchPhase.Ended:  
				slotNextScreen.rectTransform.sizeDelta = startSlotScreen;
				// Returns the panel only if no return is running and it has left its rest
				// position, so the distance FadeDrag divides is nonzero.
				if (isLerping==false && startPos != objectToMove.anchoredPosition) {
					if(coroutineRef != null){
						StopCoroutine(coroutineRef);
					}
					coroutineRef = FadeDrag(objectToMove, objectToMove.anchoredPosition, startPos, 500);
					StartCoroutine(coroutineRef);
					
				} 
				isTouched = false;
				break;
			}
		} 
		// Checked every frame, not only while touching; with a 1080-wide canvas, any x below 540
		// starts the countdown transition.
		if (isCountdown==false){
			if (panelCountDown.anchoredPosition.x < canvasRect.rect.width/2) {
				GoToCountDown(objectToMove);
			}
		}
	}

	public void RefreshExercise()
	{
		// This flag stops ExitExercise from marking the exercise finished; the exercise's own
		// scene is then unloaded, or swapped for Profile.
		PersistentData.hasSwitchedExercise = true;
		narratorAudio.Stop ();

		ExitExercise(this.gameObject.scene.name);
	}

	public void ExitExercise(string sceneName)
	{
		if(!PersistentData.hasSwitchedExercise)
		{
			PersistentData.hasFinish = true;
		}

		// From the profile, Profile loads additively and the given scene unloads only after that
		// load completes; otherwise the scene unloads at once.
		if(PersistentData.loadedFromProfile)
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
		auxCountScore ++;
		// Moves 1 and 2: on the second the face changes and the counter restarts.
		if (auxCountScore == 2) {
			LoadTexture();
			auxCountScore = 0;
		}
	}

	public void ChangeTextGameplay()
	{
		msgExercise.SetActive(true);
		// Range with ints excludes the upper bound, so one of four messages (0 to 3) is picked,
		// always from the first exerciseList entry.
		textMsgExercise.text = textGameplayEx.exerciseList[0].msgGameplay[UnityEngine.Random.Range(0,4)].GetLocalizedText(language);
	}

	public void ShowStar()
	{
		if(exercise.NeedScoreExercise())
		{
			countScore = exercise.GetPoints();
			// The sound for a star reached on an earlier call plays here, on the next move, and
			// both flags clear.
			if (isGetStar==true && isGetStarAux==true) { 
				GameUtilities.PlaySound.PlayOneShot(effectsAudioGroup, getStarAudio, 1);
				isGetStarAux = false;
				isGetStar = false; }

			// Once the points leave all three thresholds, a star may be awarded again.
			if (this.countScore != exercise.GetFirstStar () && this.countScore != exercise.GetSecondStar () && this.countScore != exercise.GetThirdStar ()) {
				isGetStarAux = true;
			}
			
			// Example with thresholds 5, 10, 15: at 5 points star 1 fires and amountStar becomes
			// 1; the next move at 6 plays the sound, and isGetStarAux turns true again.
			if (exercise.GetPoints () == exercise.GetFirstStar () && isGetStarAux == true){
				this.LoadTexture ();
				ChangeTextGameplay();
				amountStar = 1;
				isGetStar = true;
				star1AnimCtrl.SetTrigger("GetStar");
			}
			if (exercise.GetPoints () == exercise.GetSecondStar () && isGetStarAux == true){
				this.LoadTexture ();
				ChangeTextGameplay();
				amountStar = 2;
				isGetStar = true;
				star2AnimCtrl.SetTrigger("GetStar");
			}
			if (exercise.GetPoints () == exercise.GetThirdStar () & isGetStarAux == true){
				this.LoadTexture ();
				ChangeTextGameplay();
				amountStar = 3;
				isGetStar = true;
				star3AnimCtrl.SetTrigger("GetStar");
			}
		}
		else if(!exercise.NeedScoreExercise())
		{
			ChangeTextGameplay();
		}
	}

	public void GoToFeedback(){

		PersistentData.hasFinish = true;
		// Narration delay by star count; for example two stars wait 1.3 s.
		Invoke("PlayAudioFeedback", timeSoundStarsFB[amountStar]);
		// Two or more stars count as a good result, fewer than two as a bad one.
		// An exercise without a score always ends with the good result.
		if(amountStar >= 2 || !exercise.NeedScoreExercise())
		{
			charControllerContxFBGood = this.CreateCharacter(characterPrefabFBGood, parentCharacterContextFB);
			charControllerContxFBGood.startAnimation = nameAnimationFBGood;
			charControllerContxFBGood.playOnStart = true;
			feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood.GetLocalizedText(language);
		}
		else
		{
			charControllerContxFBBad = this.CreateCharacter(characterPrefabFBBad, parentCharacterContextFB);
			charControllerContxFBBad.startAnimation = nameAnimationFBBad;
			charControllerContxFBBad.playOnStart = true;
			feedbackText.text = textExercise.exerciseList[idExercise].feedbackBad.GetLocalizedText(language);
		}

		GameUtilities.PlaySound.PlayOneShot(effectsAudioGroup, endExcAudio, 1);
		uiFeedback.SetActive(true);
		// The feedback panel slides to the gameplay HUD's position over 1 s, and the HUD is hidden
		// after its position is read.
		iTween.MoveTo(uiFeedback, iTween.Hash("position", uiGamePlay.transform.position, "time", 1));
		uiGamePlay.SetActive(false);

		if(exercise.NeedScoreExercise())
		{			
			bgStarsFB.SetActive(true);
			starsFeedback.SetActive(true);
		}
		else
		{
			feedbackText.text = textExercise.exerciseList[idExercise].feedbackGood.GetLocalizedText(language);
		}
		// Zero stars still shows the first star full; PlayStarsFBSingle likewise sounds the first
		// star at zero.
		if (amountStar == 1) {
			star1FB.sprite = fullStar;
		} else if (amountStar == 2) {
			star1FB.sprite = fullStar;
			star2FB.sprite = fullStar;
		} else if (amountStar == 3) {
			star1FB.sprite = fullStar;
			star2FB.sprite = fullStar;
			star3FB.sprite = fullStar;
		} else {
			star1FB.sprite = fullStar;
		}

		// Counters go up every time feedback is shown.
		UnlockAchievement();
	}

	void PlayAudioFeedback()
	{
		// Uses the same two-star rule as GoToFeedback, so the text and the narration agree.
		if(exercise.NeedScoreExercise())
		{
			if (amountStar >= 2) {
				narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackGood.GetLocalizedAudio (language);
			} else {
				narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackBad.GetLocalizedAudio (language);
			}
		}
		else
		{
			narratorAudio.clip = audioExercise.exerciseList [idExercise].feedbackGood.GetLocalizedAudio (language);
		}
		if(coroutineAudio != null)
		{
			StopCoroutine(coroutineAudio);
		}
		// The background is ducked while the feedback narration plays.
		coroutineAudio = FadeOutMusic(feedBExerciseAudio, narratorAudio);
		StartCoroutine(coroutineAudio);
	}

	public void GoToMenu(string currentSceneName)
    {
		StartCoroutine (LoadAsyncLevel ("MainMenu", currentSceneName));
		// Profile is unloaded straight away while MainMenu loads, and the flag is cleared so later
		// exits unload directly.
		if(PersistentData.loadedFromProfile)
		{
			PersistentData.loadedFromProfile = false;
			SceneManager.UnloadScene("Profile");
		}
    }

    IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
    {
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
		// Expects siblings named camera_UI (with an AudioListener) and EventSystem under this
		// object's parent; both are switched off while the new scene loads alongside.
		this.transform.parent.FindChild ("camera_UI").GetComponent<AudioListener> ().enabled = false;
		this.transform.parent.FindChild ("EventSystem").gameObject.SetActive(false);
		while(!asyncOp.isDone)
        {
            yield return null;
        }
        // The old scene is unloaded only once the new one has finished loading.
        SceneManager.UnloadScene(unloadLevelName);
        GC.Collect();
    }

	IEnumerator ReleaseMemory()
	{
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets();
		
		while(!asyncOp.isDone)
		{
			yield return null;
		}
		
		GC.Collect();
	}

	public void AddToFavorites()
	{

	}

	public void LoadTexture(){
		int auxCurrentFace = currentFace;
		// Draws again until the face differs from the current one; for example, with three faces
		// on face 1, a draw of 1 retries.
		currentFace = UnityEngine.Random.Range(0, facesCharacters.Length);
		if(currentFace == auxCurrentFace){
			LoadTexture();
		}else{
			faceFinn.sprite = facesCharacters[currentFace];
		}
	}

	//Metodo de la corrutina para transiciones de paneles
	IEnumerator FadeParameters(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float duration){
		float elapsedTime = 0f;
		float t = 0;
		// Runs one frame past duration, so t can exceed 1; Vector2.Lerp clamps t, so the last
		// frame lands exactly on toPos.
		while(elapsedTime <= duration+ Time.deltaTime)
		{
			t = elapsedTime / duration;
			objectToMove.anchoredPosition = Vector2.Lerp(fromPos, toPos, t);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		// Fires after any completed run; GoToCountDown is what starts it.
		if (onTransitionFinished != null){
			onTransitionFinished();
		}

	}

	IEnumerator FadeDrag(RectTransform objectToMove, Vector2 fromPos, Vector2 toPos, float speed){

		isLerping = true;
		float elapsedTime = 0f;
		float t = 0;
		// Speed is in units per second; for example a distance of 250 at 500 gives 0.5 s.
		float duration = Vector3.Distance(fromPos, toPos) / speed; 
		duration = Mathf.Abs(duration);
		if(duration <0) yield break;
		while(elapsedTime <= duration+ Time.deltaTime)
		{
			t = elapsedTime / duration;
			objectToMove.anchoredPosition = Vector2.Lerp(fromPos, toPos, t);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		isLerping = false;
	}

	IEnumerator FadeOutMusic(AudioSource bgAudio, AudioSource narratorAudio){
		// The background drops to 0.05 while the narrator plays and returns to 0.5 once it stops.
		bgAudio.volume = 0.05f;
		bgAudio.Play();
		narratorAudio.Play();
		while(narratorAudio.isPlaying){
			yield return null;
		}
		narratorAudio.Stop();
		bgAudio.volume = 0.5f;
	}

	CharacterContx_ctrl CreateCharacter(GameObject original, Transform parenCharacter)
	{
		GameObject go = GameObject.Instantiate (original);
		// Passing false keeps the prefab's local values relative to the new parent; callers set
		// startAnimation and playOnStart right after this returns.
		go.transform.SetParent (parenCharacter, false);
		go.transform.localPosition = Vector3.zero;
		go.name = "CharacterContext";

		return go.GetComponent<CharacterContx_ctrl>();
	}

    public void UnlockAchievement()
    {
        // Two counters rise every time; more rise for ids 40 to 49, ids 50 to 59, and three-star
        // results.
        PersistentData.achievementsRequirements[2]++;
        PersistentData.achievementsRequirements[22]++;

        if (idExercise >= 40 && idExercise <= 49)
        {
            PersistentData.achievementsRequirements[3]++;
            PersistentData.achievementsRequirements[17]++;
        }

        if (amountStar == 3)
        {
            PersistentData.achievementsRequirements[4]++;
            PersistentData.achievementsRequirements[14]++;
            PersistentData.achievementsRequirements[25]++;
        }

        if (idExercise >= 50 && idExercise <= 59)
        {
            PersistentData.achievementsRequirements[5]++;
            PersistentData.achievementsRequirements[11]++;
        }

        // Each list receives the exercise id at most once.
        if(!PersistentData.warmUpsDone.Contains(idExercise))
        {
            PersistentData.warmUpsDone.Add(idExercise);
        }

        if(!PersistentData.stretchingsDone.Contains(idExercise))
        {
            PersistentData.stretchingsDone.Add(idExercise);
        }

        if(!PersistentData.exercisesDone.Contains(idExercise))
        {
            PersistentData.exercisesDone.Add(idExercise);
        }
    }
}
