/*
 * Drives a timed exercise with two audio sources playing together. While started, Update
 * decrements the timer. With needScore on, it smooths acceleration over ten readings, derives
 * realSpeed and realAccel from the magnitude, and every samplePeriod seconds plots them and counts
 * a point when realSpeed moves from inside to outside the thresholdDown to thresholdUp band. Start
 * configures duration and stars from the setup asset, stores the duration for RestartExercise, and
 * schedules Countdown to raise onDetectMove every three seconds. Reaching zero stops both sounds
 * and raises onFinishExercise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGameplay_5_CA_ctrl : ExerciseGameplay_ctrl {
	
    /// <summary>
    /// SetupExercise reads this asset during Start, so it must be assigned before the scene runs.
    /// </summary>
    public ExerciseSetup_scrObj    setupExercise;

	[Header("Info Exercise")]
    public int   idExercise;
    public int   ageUser;
    public int   difficulty;

    //****************************[VISUAL SCORE] ********************************//
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    private float currentTime;

    public float oldAccelPos;

    //*************************[ END VISUAL SCORE] *******************************//
    [Header("Audio")]
    //Variables del Audio
    public AudioSource      exerciseAudio;
    /// <summary>
    /// Started and stopped together with exerciseAudio.
    /// </summary>
    public AudioSource      antAudio;
    
    [ReadOnly][Header("Variables Acceleration")]
    public float realSpeed;
    [ReadOnly]public float oldSpeed;
    [ReadOnly]public float realAccel;
    
    [Header("Time")]
    public float            timeExercise;
    [ReadOnly]public float  auxTimeExercise;
    [ReadOnly]public float  minutes;
    [ReadOnly]public float  seconds;

    [Header("Threshold")]
    //Threshold (Up Down Steps)
    public bool             flagOverThreshold;
    public bool             oldFlagOverThreshold;
    public float            thresholdUp;
    public float            thresholdDown;
    public float            thresholdAcce;

    //Variables State of the Exercise
    [Header("State Exercise")]
    public int              counterPoints;

    public float            firstStar;
    public float            secondStar;
    public float            thirdStar;

    public bool             needScore;
    public bool             isDuoExercise;
    public bool             edgeRising;
    public bool             isStartGame;

    //---------------------- ESTOS SON DEL FILTRO PASO BAJO

    private int lowPassBuferPosIx;

    [TextArea(2, 20)]
    [Header("TEST --------------------- ")]
    public string dDebug;

    /// <summary>
    /// Minimum seconds between samples; a sample happens on the first frame where at least this
    /// much time has built up.
    /// </summary>
    public float samplePeriod = 0.1f;

    [Header("Filter LOW - PASS")]
    
    Vector3[] lowPassBuferPos = new Vector3[10];
    
    // Use this for initialization
    void Start ()
    {
        SetupExercise(idExercise, ageUser, difficulty);
        // Starts a repeating call every 3 s after an initial 3 s wait. It is independent of
        // isStartGame.
        InvokeRepeating("Countdown",3f,3f);
        auxTimeExercise = timeExercise;

        for (int i = 0; i < lowPassBuferPos.Length; ++i)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame){

            timeExercise -= Time.deltaTime;    //Decremento exercise time en s
            minutes = timeExercise / 60;
            // For example, 45.25 s left gives minutes 0.754 and seconds 45.25.
            seconds = timeExercise % 60;
            
            // The timer is not clamped, so it may end slightly below zero before the stop takes
            // effect.
            if (timeExercise <= 0)   //Indica si se termino el tiempo del ejercicio
            {
                //Informa que el exercicio a finalizado
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }

            if(needScore){

                Vector3 acc = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
            
                // The per-second change of the filtered magnitude. For example, 0.98 to 1.02 in
                // 0.02 s gives realSpeed 2.
                realSpeed = ((acc.magnitude) - (oldAccelPos)) / Time.deltaTime;
            
                oldAccelPos = acc.magnitude;
            
                // oldSpeed holds the previous frame's realSpeed, so this is its change per second.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;

                oldSpeed = realSpeed;

                //---------------- VISUAL SCORE ------------------

                currentTime = currentTime + Time.deltaTime;

                // Resetting to zero instead of subtracting samplePeriod loses the extra time. At
                // 60 fps with a 0.1 period, samples land every seventh frame.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    Debug.Log(realSpeed);

                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown;

                    // Scores only the transition into the out-of-band state. Holding realSpeed
                    // outside the band for several samples earns one point until a sample falls
                    // back inside.
                    if (flagOverThreshold && !oldFlagOverThreshold)
                    {
                        counterPoints++;
                        if (onDetectMove != null) onDetectMove();
                    }

                    oldFlagOverThreshold = flagOverThreshold;
 
                    currentTime = 0;
                }
            }
        }
    }

    //Setup the Exercise according to Age and Difficulty
    public void SetupExercise(int idExercise, int age, int difficultyEx){

        // An age equal to ageChild still counts as child. Higher ages read the parent profile for
        // the same idExercise.
        if(age <= setupExercise.ageChild){
            
            // Values other than 1 and 2 select level3.
            switch(difficultyEx){
                
                case 1:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].child.level1.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].child.level1.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level1.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].child.level1.pointsForStar3;
                    break;
                case 2:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].child.level2.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].child.level2.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level2.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].child.level2.pointsForStar3;
                    break;
                default:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].child.level3.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].child.level3.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level3.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].child.level3.pointsForStar3;
                    break;
            }
        }
        else{
            
            switch(difficultyEx){
                
                case 1:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level1.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar3;
                    break;
                case 2:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level2.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar3;
                    break;
                default:
                    //Setup
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level3.exerciseDuration;
                    firstStar  = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar2;
                    thirdStar  = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar3;
                    break;
            }
        }
    }

    /// <summary>
    /// Averages the ten most recent readings. Each call replaces the oldest slot and advances
    /// index, wrapping from 9 to 0. The buffer was pre-filled in Start, so all ten slots always
    /// hold readings.
    /// </summary>
    private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        
        if (index >= lowPassBuffer.Length){
            index = 0;
        }

        // average
        Vector3 averageValue = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; ++i){
            averageValue += lowPassBuffer[i];
        }

        return averageValue / (float)lowPassBuffer.Length;

    }

    /// <summary>
    /// Fires onDetectMove on its 3 s schedule without changing counterPoints.
    /// </summary>
    public void Countdown(){
        if (onDetectMove != null){
            onDetectMove();
        }
    }
    
    public void VibrateDevice(){
        Handheld.Vibrate();
    }

    public void ReloadScene(){
    }



    //---------------------- IPlayExercise_ctrl ----------------------//

    public override float GetTimeLeft(){ return timeExercise; }
    public override float SetSeconds(){ return seconds; }
    public override float GetSeconds(){ return seconds; }
    public override int   GetPoints(){ return counterPoints; }
    public override int   GetIdExercise(){ return idExercise; }

    public override float  GetFirstStar(){ return firstStar; }
    public override float  GetSecondStar(){ return secondStar; }
    public override float  GetThirdStar(){ return thirdStar; }

    public override bool  DuoExercise(){ return isDuoExercise; }
    public override bool  NeedScoreExercise(){ return needScore; }
    
	/// <summary>
	/// Resets timeExercise to the duration captured in Start and clears counterPoints. The filter
	/// buffer, the curves and isStartGame stay as they are.
	/// </summary>
	public override void RestartExercise(){ timeExercise = auxTimeExercise; counterPoints = 0; }
    /// <summary>
    /// Leaves the timer and points untouched; RestartExercise should come first for a new run.
    /// </summary>
    public override void StartExercise(){
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        antAudio.Play();
        isStartGame = true;
    }
    public override void StopExercise(){
        isStartGame = false;
        antAudio.Stop();
        exerciseAudio.Stop();
    }
}
