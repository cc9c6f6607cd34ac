/*
 * Runs a timed accelerometer exercise. After StartExercise sets isStartGame, each Update counts
 * the timer down. When needScore is set, it also smooths the device acceleration, turns its
 * magnitude into realSpeed and realAccel, and every samplePeriod seconds plots them and awards a
 * point if realSpeed lies outside the band from thresholdDown to thresholdUp. Start loads the
 * duration and star thresholds from the ExerciseSetup_scrObj asset by age and difficulty, and
 * keeps a copy for RestartExercise. At time-out the exercise stops and raises the inherited
 * onFinishExercise; each point raises onDetectMove and plays a sound.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// <therapeutic objective> 
/// Desarrollo de equilibrio, control muscular principalmente en miembros superiores, y relajación muscular
/// </therapeutic objective>
/// </summary>

public class ExerciseGameplay_2_CA_ctrl : ExerciseGameplay_ctrl {

    /// <summary>
    /// Start dereferences this asset through SetupExercise on its first frame, so it has to be
    /// assigned in the inspector beforehand.
    /// </summary>
    public ExerciseSetup_scrObj    setupExercise;

	/// <summary>
	/// idExercise indexes setupExercise.exerciseList, ageUser picks the child or parent profile and
	/// difficulty picks the level. All three are read only in Start, so later changes matter only
	/// through another SetupExercise call.
	/// </summary>
	[Header("Info Exercise")]
    public int   idExercise;
    public int   ageUser;
    public int   difficulty;

    //****************************[VISUAL SCORE] ********************************//
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    /// <summary>
    /// While scoring, these curves and acellmtrPosCurve gain one key per sample, keyed by
    /// Time.time, and this class never clears them.
    /// </summary>
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    private float currentTime;

    public float oldAccelPos;

    //*************************[ END VISUAL SCORE] *******************************//
    // Variables de Audio

    [Header("Audio")]
    public AudioMixerGroup  effectAudioGroup;
    public AudioSource      exerciseAudio;
    public AudioClip        shakeAudio;

    [Header("Variables Acceleration")]
    [ReadOnly]public float  realSpeed;
    [ReadOnly]public float  oldSpeed;
    [ReadOnly]public float  realAccel;
    
    [Header("Time")]
    public float            timeExercise;
    [ReadOnly]public float  auxTimeExercise;
    [ReadOnly]public float  minutes;
    [ReadOnly]public float  seconds;

    [Header("Threshold")]
    //Threshold (Up Down Steps)
    public bool             flagOverThreshold;
    public bool             oldFlagOverThreshold;
    /// <summary>
    /// A sample scores when realSpeed is above thresholdUp or below thresholdDown, so speeds
    /// between the two award nothing.
    /// </summary>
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
        // This call must come before the next line; otherwise auxTimeExercise would keep the
        // inspector value instead of the configured duration.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Filling every slot with the current reading makes the first averages start from that
        // reading, not from zeros in empty slots.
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
            // minutes is fractional, not floored: with 75.5 s left it is about 1.26, and seconds
            // is 15.5.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            // StopExercise clears isStartGame, so the countdown halts and onFinishExercise is
            // raised once. If StartExercise runs again without RestartExercise, timeExercise is
            // still at or below zero and the exercise ends again on the next frame.
            if (timeExercise <= 0)   //Indica si se termino el tiempo del ejercicio
            {
                //Informa que el exercicio a finalizado
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }
                        
            if(needScore){

                Vector3 acc = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                
                // This is the change of the smoothed magnitude per second. For example, 1.00 to
                // 1.05 over a 0.02 s frame gives realSpeed 2.5.
                realSpeed = ((acc.magnitude) - (oldAccelPos)) / Time.deltaTime;
                
                oldAccelPos = acc.magnitude;
                
                // If the previous frame's realSpeed was 0.5, then (2.5 - 0.5) / 0.02 gives
                // realAccel 100.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;

                oldSpeed = realSpeed;

                //---------------- VISUAL SCORE ------------------

                currentTime = currentTime + Time.deltaTime;

                // currentTime is reset to zero rather than reduced by samplePeriod, so overshoot
                // is dropped. With 0.033 s frames and a 0.1 period, a sample falls on every fourth
                // frame, about 0.132 s apart.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                	realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                	realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));
                
                	flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown;
                    
                    // Every qualifying sample scores on its own. Speed held outside the band for
                    // 0.5 s at a 0.1 s period adds about five points.
                    if (flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints++;

                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, shakeAudio, 0.7f);

                        if (onDetectMove != null)
                        {
                            onDetectMove();
                        }
                    }

                	oldFlagOverThreshold = flagOverThreshold;

               	    currentTime = 0;
                }
            }
        }
    }

    //Setup the Exercise according to Age and Difficulty
    public void SetupExercise(int idExercise, int age, int difficultyEx){

        // The child profile is used when age is at or below ageChild. With ageChild 12, age 12
        // reads child values and 13 reads parent values. An idExercise outside exerciseList throws
        // from the list indexer.
        if(age <= setupExercise.ageChild){
            
            // Difficulty 1 and 2 map to level1 and level2; any other value, such as 0 or 4, falls
            // to level3.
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
    /// Computes a moving average over a ring buffer. The new sample replaces the oldest slot, index
    /// advances and wraps from 9 back to 0, and the mean of all ten slots is returned. A sudden
    /// jump of 1.0 on one axis therefore moves the result by only 0.1 on that frame.
    /// </summary>
    private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index){

        lowPassBuffer[index] = velocity;
        index++;
        
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }

        // average
        Vector3 averageValue = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; ++i)
        {
            averageValue += lowPassBuffer[i];
        }
        return averageValue / (float)lowPassBuffer.Length;

    }

    public void VibrateDevice(){
        Handheld.Vibrate();
    }

    public void ReloadScene(){
        Application.LoadLevel("ExerciseJump");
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
	/// Restores the timer and clears the points; the filter state is left as it is.
	/// </summary>
	public override void RestartExercise(){ timeExercise = auxTimeExercise; counterPoints = 0; }
    /// <summary>
    /// Leaves the timer and points as they are, so a fresh run needs RestartExercise first.
    /// </summary>
    public override void StartExercise(){
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }
    public override void StopExercise(){
        isStartGame = false;
        exerciseAudio.Stop();
    }
}
