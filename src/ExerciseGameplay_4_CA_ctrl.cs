/*
 * Runs a timed accelerometer exercise that scores distinct movements. While isStartGame is set,
 * Update counts the timer down. With needScore set, it smooths acceleration over ten readings,
 * differentiates the magnitude into realSpeed and realAccel, and samples every samplePeriod
 * seconds. A point is awarded only when realSpeed newly leaves the band from thresholdDown to
 * thresholdUp. Start loads the duration and star values from the setup asset, stores the duration
 * for RestartExercise, and schedules Countdown, which raises onDetectMove every three seconds on
 * its own. Time-out stops the exercise and raises onFinishExercise.
 */
using UnityEngine;

/// <summary>
/// <therapeutic objective> 
/// Desarrollo de equilibrio, control muscular principalmente en miembros superiores, y relajación muscular
/// </therapeutic objective>
/// </summary>

public class ExerciseGameplay_4_CA_ctrl : ExerciseGameplay_ctrl {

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
    //Variables del Audio

    [Header("Audio")]
    public AudioSource      exerciseAudio;
    public AudioClip        shakeAudio;

    [Header("Variables Acceleration")]
    [ReadOnly]public float realSpeed;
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

    public float samplePeriod = 0.1f;

    [Header("Filter LOW - PASS")]
    
    Vector3[] lowPassBuferPos = new Vector3[10];


    // Use this for initialization
    void Start ()
    {
        SetupExercise(idExercise, ageUser, difficulty);
        // Countdown first runs 3 s after Start and then every 3 s. Nothing in this class cancels
        // it.
        InvokeRepeating("Countdown",3f,3f);
        // This depends on SetupExercise having run on the line above, so that restarts restore the
        // configured duration.
        auxTimeExercise = timeExercise;

        // Starting every slot at the current reading keeps the first filtered values from being
        // averaged against zeros.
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


        if (isStartGame)
        {

            timeExercise -= Time.deltaTime;    //Decremento exercise time en s
            minutes = timeExercise / 60;
            // With 130 s left, minutes is about 2.17 (not floored) and seconds is 10.
            seconds = timeExercise % 60;
            
            // Once StopExercise clears isStartGame, the timer stops moving, so onFinishExercise
            // fires once per run unless the exercise is restarted.
            if (timeExercise <= 0)   //Indica si se termino el tiempo del ejercicio
            {
                //Informa que el exercicio a finalizado
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }

            if(needScore){

                // Returns the mean of the last ten raw readings, this frame's included.
                Vector3 acc = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
            
                // Rate of change of the smoothed magnitude. For example, a rise of 0.03 over a
                // 0.015 s frame gives realSpeed 2.
                realSpeed = ((acc.magnitude) - (oldAccelPos)) / Time.deltaTime;
            
                oldAccelPos = acc.magnitude;
            
                // With a previous realSpeed of 1, this frame's 2 gives (2 - 1) / 0.015, about
                // 66.7.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;

                oldSpeed = realSpeed;

                //---------------- VISUAL SCORE ------------------

                currentTime = currentTime + Time.deltaTime;

                // Zeroing currentTime discards overshoot, so the real spacing between samples is
                // samplePeriod rounded up to whole frames.
                if (currentTime >= samplePeriod)
                {
                    // The position curve plots the raw magnitude; the other two curves come from
                    // the filtered value.
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    Debug.Log(realSpeed);

                    // Only the last frame's realSpeed in each period is tested. With thresholdUp
                    // 1.5 and thresholdDown -1.5, a value of 2 or -1.8 is outside the band and 0.9
                    // is not.
                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown;

                    // Points are counted on rising edges only. Sampled flags false, true, true,
                    // false, true give two points. oldFlagOverThreshold starts false, so an
                    // out-of-band first sample scores.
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

        // Chooses child values when age is at or below ageChild and parent values otherwise.
        // idExercise must be a valid index into exerciseList, or the list indexer throws.
        if(age <= setupExercise.ageChild){
            
            // Difficulty 1 maps to level1 and 2 to level2; anything else, such as 0 or 3, maps to
            // level3.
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
    /// Ring-buffer average. The incoming value overwrites slot index, index wraps to 0 after 9, and
    /// all ten slots are summed and divided by 10, so one reading carries a tenth of the weight.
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
    /// Raises onDetectMove without adding to counterPoints and without checking isStartGame, so it
    /// keeps firing after StopExercise.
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
	/// The timer is restored to the duration captured in Start, and the points are cleared.
	/// </summary>
	public override void RestartExercise(){ timeExercise = auxTimeExercise; counterPoints = 0; }
    /// <summary>
    /// Does not touch the timer or points; call RestartExercise first to begin a fresh run.
    /// </summary>
    public override void StartExercise(){
        exerciseAudio.Play();
        isStartGame = true;
    }
    /// <summary>
    /// counterPoints and timeExercise keep their final values for the getters.
    /// </summary>
    public override void StopExercise(){
        isStartGame = false;
        exerciseAudio.Stop();
    }
}
