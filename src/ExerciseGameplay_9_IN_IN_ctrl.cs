/*
 * Drives a timed exercise whose score comes from the accelerometer. Start publishes exerciseNum
 * and isIndividual to PersistentData, takes the saved difficulty from it, configures the duration
 * and star targets, and seeds a 15-slot averaging buffer. Between StartExercise and StopExercise,
 * Update runs down the timer, and on reaching zero it stops the music and raises onFinishExercise.
 * If needScore is set, it derives speed and acceleration from the averaged reading and, each
 * samplePeriod, records three curves and counts rising crossings of the raw magnitude over
 * threshold, which play detectMoveAudio and raise onDetectMove.
 */
using UnityEngine;
using UnityEngine.Audio;
using LorbeNix;
using GameUtilities;

public class ExerciseGameplay_9_IN_IN_ctrl : ExerciseGameplay_ctrl {

	public ExerciseSetup_scrObj setupExercise;

	[Header("Info APP")]
	public int exerciseNum;
	public bool isIndividual;

	[Header("GameSetup")]
	public int idExercise;
	public int ageUser;
	public int difficulty;

	[Header("Graphics Accelerometer")]
	public AnimationCurve acellmtrPosCurve;
	public AnimationCurve realSpeedCurve;
	public AnimationCurve realAccelCurve;
	/// <summary>
	/// Time since the last sample, set back to 0 after each sample so that any extra beyond
	/// samplePeriod is lost.
	/// </summary>
	float currentTime; 
	/// <summary>
	/// Smoothed magnitude from the previous frame, 0 before the first frame, so the first realSpeed
	/// equals the whole magnitude divided by deltaTime.
	/// </summary>
	public float oldAccelPos;

	[Header("Audio")]
	public AudioMixerGroup effectAudioGroup;
	public AudioSource exerciseAudio;
	public AudioClip detectMoveAudio;

	[ReadOnly]
	[Header("Variables Acceleration")]
	public float realSpeed;
	[ReadOnly]
	public float oldSpeed;
	[ReadOnly]
	public float realAccel;

	[Header("Time")]
	public float timeExercise;
	[ReadOnly]
	public float auxTimeExercise;
	[ReadOnly]
	public float minutes;
	[ReadOnly]
	public float seconds;
  
	[Header("Threshold")]
	public bool flagOverThreshold;
	/// <summary>
	/// Last sample's comparison. A point needs this to be false and the new one true.
	/// </summary>
	public bool oldFlagOverThreshold;		
	public float threshold;
	public float thresholdAcce;

	[Header("State Exercise")]
	public int counterPoints;
	public float firstStar;
	public float secondStar;
	public float thirdStar;
	public bool needScore;
	public bool isDuoExercise;
	public bool edgeRising;
	public bool isStartGame;

	// variables filtro
	int lowPassBuferPosIx;

	[TextArea(2,20)]
	[Header("TEST --------------------- ")]
	public string dDebug;

	/// <summary>
	/// Interval between samples in seconds. At 60 frames per second, 0.1 samples about every sixth
	/// frame.
	/// </summary>
	public float samplePeriod = 0.1f;

	/// <summary>
	/// Last 15 raw readings averaged by FilterLowPass. lowPassBuferPosIx is the next slot to
	/// overwrite.
	/// </summary>
	[Header("Filter LOW - PASS")]
	Vector3[] lowPassBuferPos = new Vector3[15]; 
  
	void Start () {
		PersistentData.isIndividual = isIndividual;
		PersistentData.exerciseNum = exerciseNum;
		// The saved difficulty for this exercise number overrides the Inspector value.
		difficulty = PersistentData.individualInside[exerciseNum];
		SetupExercise(idExercise, ageUser, difficulty);
		// Stores the configured duration for RestartExercise, because the countdown consumes
		// timeExercise.
		auxTimeExercise = timeExercise;
		// Seeding every slot makes the first averages equal the starting reading instead of a
		// fraction of it.
		for (int i=0; i < lowPassBuferPos.Length; i++) {
			lowPassBuferPos [i] = Input.acceleration;  
		}
	}
	
	void Update () {

		// Lists the subscribers of both events in the Inspector, refreshed every frame.
		dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
		dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

		if(isStartGame){
			
			//Tiempo
			timeExercise -= Time.deltaTime;
			// 45.25 s left gives minutes 0.754 and seconds 45.25; neither value is whole.
			minutes = timeExercise / 60;
			seconds = timeExercise % 60;
			
			// StopExercise clears isStartGame, so this fires once. The scoring block still runs
			// this frame.
			if (timeExercise <= 0) {
				StopExercise();
				if(onFinishExercise != null){
					onFinishExercise();
				}
			}
			
			if(needScore==true){
				Vector3 fixedVelocity = FilterLowPass (Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
				
				// Per-frame derivative of the smoothed magnitude. 1.00 to 1.03 over 0.03 s gives
				// realSpeed 1.0, and from a previous 2.0 realAccel becomes about -33.3.
				realSpeed = (fixedVelocity.magnitude - oldAccelPos)/ Time.deltaTime;
				oldAccelPos = fixedVelocity.magnitude;
				realAccel = (realSpeed - oldSpeed)/Time.deltaTime;
				oldSpeed = realSpeed;
				currentTime=currentTime+Time.deltaTime;
				
				// Curves and detection run only here, about 1/samplePeriod times per second.
				if(currentTime>=samplePeriod){
					
					acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
					realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
					realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));
					
					// Compares the raw reading, not the filtered one, with threshold.
					flagOverThreshold = Input.acceleration.magnitude > threshold;
					
					
					// Counts rising edges. With threshold 1.1, samples 1.0, 1.2, 1.0, 1.2, 1.3
					// score twice, at each 1.2.
					if(!oldFlagOverThreshold && flagOverThreshold){
						Debug.Log("Contador");
						counterPoints=counterPoints+1;
						PlaySound.PlayOneShot(effectAudioGroup,detectMoveAudio);
						
						if(onDetectMove!=null){
							onDetectMove();
						}
						
					}
					// Saved for the next sample's edge test, and set back to 0 to restart the
					// interval.
					oldFlagOverThreshold = flagOverThreshold;
					currentTime=0;
				}
				
			}//Fin_acelerometro
			
		} //Fin_Ejercicio
	}//Fin_Update

	/// <summary>
	/// Chooses the child table if age is at most ageChild and the parent table otherwise, then
	/// copies the duration and three star targets from the level chosen by difficultyEx.
	/// </summary>
	public void SetupExercise(int idExercise, int age,int difficultyEx){
		if (age <= setupExercise.ageChild) {
			switch (difficultyEx) {
			case 1:
				timeExercise = setupExercise.exerciseList [idExercise].child.level1.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar3;
				break;

			case 2:
				timeExercise = setupExercise.exerciseList [idExercise].child.level2.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar3;
				break;

			// Every difficulty other than 1 and 2 maps to level 3.
			default:
				timeExercise = setupExercise.exerciseList [idExercise].child.level3.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar3;
				break;
			}
		} else {
			switch (difficultyEx) {
			case 1:
				timeExercise = setupExercise.exerciseList [idExercise].parent.level1.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar3;
				break;

			case 2:
				timeExercise = setupExercise.exerciseList [idExercise].parent.level2.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar3;
				break;

			default:
				timeExercise = setupExercise.exerciseList [idExercise].parent.level3.exerciseDuration;
				firstStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar1;
				secondStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar2;
				thirdStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar3;
				break;

			}
		}
	}

	//funcion para el fltrado del accel
	Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer,ref int index)
	{
		// Stores the reading in the current slot, advances and wraps the index (14 becomes 15,
		// then 0), and returns the mean of all 15 readings.
		lowPassBuffer [index] = velocity;
		index = index + 1;
		if (index >= lowPassBuffer.Length)
		{
			index = 0;
		}
		Vector3 sum = Vector3.zero;
		for (int i=0; i < lowPassBuffer.Length; i++) {
			sum += lowPassBuffer[i];  
		}
		
		return sum/lowPassBuffer.Length;
	}
	
	public void VibrateDevice() {
		Handheld.Vibrate();
	}
	public void ReloadScene() {
		// Reloads this fixed scene by name.
		Application.LoadLevel("ExerciseJump");
	}
	public override float GetTimeLeft(){
		return timeExercise;
	}
	public override float SetSeconds()
	{
		return seconds;
	}
	public override float GetSeconds()
	{
		return seconds;
	}

	public override int GetPoints(){
		return counterPoints;
	}
	public override int GetIdExercise(){
		return idExercise;
	}
	public override float GetFirstStar(){
		return firstStar;
	}
	public override float GetSecondStar(){
		return secondStar;
	}
	public override float GetThirdStar(){
		return thirdStar;
	}

	public override bool DuoExercise(){
		return isDuoExercise;
	}

	public override bool NeedScoreExercise(){
		return needScore;
	}

	/// <summary>
	/// Restores the saved duration and clears points. The threshold flag, sample timer, speeds and
	/// filter buffer keep their values.
	/// </summary>
	public override void RestartExercise(){
		timeExercise = auxTimeExercise;
		counterPoints = 0;
	}

	/// <summary>
	/// Does not reset the timer or points; call RestartExercise first to start over from full time.
	/// </summary>
	public override void StartExercise(){
		Debug.Log("Ejercicio Inicializado");		
		exerciseAudio.Play ();
		isStartGame = true;
	}

	public override void StopExercise(){
		exerciseAudio.Stop ();
		isStartGame = false;
	}
} //Fin_Globals
