using LorbeNix;
using GameUtilities;
using UnityEngine;

/// <summary>
/// Same in-out counter; here the repeating Countdown begins 3 seconds after Start.
/// </summary>
public class ExerciseGameplay_1_IN_OUT_ctrl : ExerciseGameplay_ctrl {

	public ExerciseSetup_scrObj setupExercise;

	[Header("Info APP")]

	public int exerciseNum;
	public bool isIndividual;


    [Header("GameSetup")]
	public int idExercise;
	public int ageUser;
	public int difficulty;

	[Header("Graphics Accelerometer")]
	public AnimationCurve acellmtrPosCurve; //diagrama ACELEROMETRO
	public AnimationCurve realSpeedCurve; //diagrama de velocidad REAL
	public AnimationCurve realAccelCurve; //diagrama de aceleracion REAL
	private float currentTime; //tiempo para samples
	public float oldAccelPos; //aceleracion en instante

	[Header("Audio")]
	public AudioSource exerciseAudio;

	public AudioClip detectAudio;

	[Header("Variables Acceleration")]
	[ReadOnly]
	public float realSpeed; //velocidad CORREGIDA
	
	[ReadOnly]
	public float oldSpeed; //velocidad real en el pasado necesaria para el calculo de speed real
	
	[ReadOnly]
	public float realAccel; //valor acel normalizado
	
	[Header("Time")]
	public float timeExercise; //tiempo del exercise
		
	[ReadOnly]
	public float auxTimeExercise; //segundos del exercise
	
	[ReadOnly]
	public float minutes;
	
	[ReadOnly]
	public float seconds;

	[Header("Threshold")]
	public bool flagOverThreshold;
	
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
	public bool edgeRising; // flanco de subida
	public bool isStartGame; // comienzo del juego
	
	[Header("TEST --------------------- ")]
	[TextArea(2, 20)]
	public string dDebug;

	public float samplePeriod = 0.1f;


	[Header("Filter LOW - PASS")]
	private Vector3[] lowPassBuferPos = new Vector3[20];
	private int lowPassBuferPosIx;

	private void Start () {
	
		PersistentData.isIndividual = isIndividual;
		PersistentData.exerciseNum = exerciseNum;
		// The saved difficulty overrides the inspector value and must be read before
		// SetupExercise; exerciseNum must index individualOutside.
		difficulty = PersistentData.individualOutside[PersistentData.exerciseNum];

		SetupExercise (idExercise, ageUser, difficulty);
		InvokeRepeating ("Countdown", 3 , 3 ); //llama a la función a los 3 segundos de iniciar y cada 3 segundos
		// Must follow SetupExercise so RestartExercise restores the configured duration.
		auxTimeExercise = timeExercise;

		// Prefilling avoids early averages being dragged toward zero.
		for (int i = 0; i < lowPassBuferPos.Length; i++) {
			lowPassBuferPos[i] = Input.acceleration;
		}

	}

	// Update is called once per frame
	void Update () {

		dDebug = LorbeNix.DDebug.DelegatesList (onFinishExercise?.GetInvocationList ());
		dDebug += LorbeNix.DDebug.DelegatesList (onDetectMove?.GetInvocationList ());
		

		if (isStartGame) {
			//reduce tiempo exercise			
			timeExercise -= Time.deltaTime;
			//calcula el tiempo restante del exercise 
			minutes = timeExercise / 60;
			seconds = timeExercise % 60; 
			if (timeExercise <= 0) {
				StopExercise ();
				if (onFinishExercise != null) {
					onFinishExercise ();
				}
			}
			//determina variables para la capacidad del exercise
			if (needScore) {
				//filtro de ruido exercise 
				Vector3 acc = FilterLowPass (Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

				// First frame differences against oldAccelPos's inspector value and can spike.
				realSpeed = (acc.magnitude - oldAccelPos) / Time.deltaTime; //calcula la velocidad del patron de movimiento
				oldAccelPos = acc.magnitude; //conserva la aceleración real en el instante anterior
				realAccel = (realSpeed - oldSpeed) / Time.deltaTime; //calcula la aceleracion corregida
				oldSpeed = realSpeed;
				
				currentTime += Time.deltaTime; //registra el tiempo transcurrido para guardar los valores de velocidad y aceleracion
				// Charting and detection happen at most once per samplePeriod, 0.1 s by default.
				if (currentTime >= samplePeriod) { //muestrea los datos del acelerómetro, velocidad y acel en cada periodo establecido
					acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
					realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
					realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));
					
					//funcion detecta movimiento IN - OUT
					flagOverThreshold = ((Input.acceleration).magnitude > threshold);
					
					// Rising edge only: one point per crossing, and the reading must drop back
					// before another counts.
					if (!oldFlagOverThreshold && flagOverThreshold)
					{
						Debug.Log ("Contador");
						counterPoints++;
						PlaySound.PlayOneShot(detectAudio, 1f);
						if (onDetectMove != null) {
							onDetectMove ();
						}
					}

					oldFlagOverThreshold = flagOverThreshold;

				    
				
					// Overshoot past samplePeriod is dropped, so intervals run a little long.
					currentTime = 0;
				}
				
			}

		}	
	}

	/// <summary>
	/// Ejecución de los parámetros del exercise
	/// </summary>
	/// <param name="idExercise">Identifica el número del exercise.</param>
	/// <param name="age">Edad del usuario.</param>
	/// <param name="difficultyEx">Dificultad del exercise.</param>
	public void SetupExercise(int idExercise, int age, int difficultyEx)
	{
		//---------------- NIÑOS -----------------//
		if (age <= setupExercise.ageChild) {
			// Difficulties other than 1 or 2 fall through to level3.
			switch (difficultyEx) {
				//dificultad 1 (facil)
				case 1:
					timeExercise = setupExercise.exerciseList [idExercise].child.level1.exerciseDuration;						
					firstStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].child.level1.pointsForStar3;
					break;
					//dificultad 2 (medio)
				case 2:
					timeExercise = setupExercise.exerciseList [idExercise].child.level2.exerciseDuration;
					firstStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].child.level2.pointsForStar3;
					break;
					//dificultad 3 (dificil)
				default:
					timeExercise = setupExercise.exerciseList [idExercise].child.level3.exerciseDuration;
					firstStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].child.level3.pointsForStar3;
					break;
			}
			
		} else {//---------------- ADULTOS -----------------//
			switch (difficultyEx) {
				//dificultad 1 (facil)
				case 1:
					timeExercise = setupExercise.exerciseList [idExercise].parent.level1.exerciseDuration;
					firstStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].parent.level1.pointsForStar3;
					break;
					//dificultad 2 (medio)
				case 2:
					timeExercise = setupExercise.exerciseList [idExercise].parent.level2.exerciseDuration;
					firstStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].parent.level2.pointsForStar3;
					break;
					//dificultad 3 (dificil)
				default:
					timeExercise = setupExercise.exerciseList [idExercise].parent.level3.exerciseDuration;
					firstStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar1;
					secondStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar2;
					thirdStar = setupExercise.exerciseList [idExercise].parent.level3.pointsForStar3;
					break;
			}
		}
	}	


	/// <summary>
	/// Ring-buffer moving average over 20 readings; the index wraps to 0 after the last slot.
	/// </summary>
	private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
	{
		lowPassBuffer[index] = velocity;
		index++;
		if (index >= lowPassBuffer.Length)   
			index = 0;
		
		Vector3 total = Vector3.zero;
		for (int i = 0; i < lowPassBuffer.Length; i++)
			total += lowPassBuffer[i];
		
		return (total / lowPassBuffer.Length);
	}

	public void VibrateDevice()
	{
		Handheld.Vibrate ();
	}

	/// <summary>
	/// Raises onDetectMove every 3 seconds without touching the score.
	/// </summary>
	public void Countdown ()
	{
		if (onDetectMove != null) {
			onDetectMove ();
		}
	}

	public void ReloadScene ()
	{
		Application.LoadLevel ("ExerciseJump");
	}
	public override float GetTimeLeft ()
	{
		return timeExercise;
	}

	public override float SetSeconds ()
	{
		return seconds;
	}
	// get time 
	public override float GetSeconds()
	{
		return seconds;
	}
	
	// get puntuación
	public override int GetPoints()
	{
		return counterPoints;
	}
	
	//get id exercise
	public override int GetIdExercise()
	{
		return idExercise;
	}
	
	//get points for first star
	public override float GetFirstStar()
	{
		return firstStar;
	}
	
	//get points for second star
	public override float GetSecondStar()
	{
		return secondStar;
	}
	
	//get points for third star
	public override float GetThirdStar()
	{
		return thirdStar;
	}
	
	//get true isDuoExercise (false to start duoplayer)
	public override bool DuoExercise()
	{
		return isDuoExercise;
	}
	
	public override bool NeedScoreExercise()
	{
		return needScore;
	}
	
	/// <summary>
	/// The duration and the points are reset; flags carry over.
	/// </summary>
	public override void RestartExercise()
	{
		timeExercise = auxTimeExercise;
		counterPoints = 0;
	}
	
	public override void StartExercise()
	{
		Debug.Log ("Ejercicio Inicializado");
		exerciseAudio.Play ();
		isStartGame = true;
	}
	
	public override void StopExercise()
	{
		isStartGame = false;
		exerciseAudio.Stop ();
	}
}
