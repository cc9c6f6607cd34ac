/*
 * Runs a timed exercise scored by the device accelerometer. Start copies exerciseNum and
 * isIndividual into PersistentData, reads the stored difficulty back and has SetupExercise load
 * the duration and star thresholds from the setupExercise asset. While isStartGame is true, Update
 * counts the timer down and fires onFinishExercise once when it runs out. When needScore is set,
 * Update also smooths the acceleration and every samplePeriod scores a point on each rising
 * crossing of threshold, raising onDetectMove. A repeating Countdown call raises onDetectMove
 * every three seconds, and the overrides let the base type read this state and start, stop or
 * restart it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


#region SRP - Single Responsibility Principle - V1.0.2
public class ExerciseGameplay_1_IN_IN_ctrl : ExerciseGameplay_ctrl
{
    /// <summary>
    /// Asset with the per-exercise settings; SetupExercise indexes its exerciseList by idExercise
    /// and compares ageUser against its ageChild.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum = 0;
    public bool isIndividual = false; //If TRUE load the difficult individual, if not get difficult from list parent

    [Header("GameSetup")] //Exercise settings when use the TEST mode
    public int idExercise = 0; //id to identify the exercise
    public int ageUser; //age of a user
    /// <summary>
    /// Overwritten in Start from PersistentData.individualInside[exerciseNum], so the inspector
    /// value is replaced at runtime; any value other than 1 or 2 selects level3.
    /// </summary>
    public int difficulty; //difficulty of a exercise.  1 - easy | 2- Normal | 3 - Hard

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Time accumulated since the last sample; it is reset to 0 rather than reduced by
    /// samplePeriod, so any overshoot is dropped.
    /// </summary>
    float currentTime;
    /// <summary>
    /// Filtered magnitude from the previous frame; it starts at its serialized value (0 by
    /// default), so the first scored frame computes realSpeed as a jump from that value.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioSource exerciseAudio;
    public AudioClip wavesAudio;

    [Header("Variables Acceleration")]
    [ReadOnly]
    public float realSpeed;           //--> actual device speed
    [ReadOnly]
    public float oldSpeed;            //--> Previous device speed
    [ReadOnly]
    public float realAccel;           //--> actual device acceleration

    [Header("Time")]
    public float timeExercise;        //-->Total exercise time
    [ReadOnly]
    public float auxTimeExercise;     //-->time exercise Pre difficulty
    [ReadOnly]
    public float minutes;             //-->remain _ minute exercise
    [ReadOnly]
    public float seconds;             //-->remain _ second exercise

    [Header("Threshold")]           //-->Action or State condition
    public bool flagOverThreshold;
    /// <summary>
    /// Flag from the previous sample; paired with flagOverThreshold it detects the false-to-true
    /// edge that scores.
    /// </summary>
    public bool oldFlagOverThreshold;
    /// <summary>
    /// Compared against the raw, unfiltered Input.acceleration magnitude, not the smoothed value.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;       //-->Total _ score count
    public float firstStar;         //-->how many points win 1 Star
    public float secondStar;        //-->how many points win 2 Star
    public float thirdStar;         //-->how many points win 3 Star
    public bool needScore;          //-->if necessary count the score
    public bool isDuoExercise;      //-->All the exercise with 2 players 
    public bool edgeRising;         //-->Filter rising
    public bool isStartGame;       //-->Began the game

    /// <summary>
    /// Slot that FilterLowPass overwrites next, cycling 0 to 9.
    /// </summary>
    int lowPassBuferPosIx;    // -->filter
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    /// <summary>
    /// Seconds of accumulated frame time between threshold checks and curve keys.
    /// </summary>
    public float samplePeriod = 0.1f;

    [TextArea(2, 20), Header("TEST --------------------- ")]    
    public string dDebug;

    void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;
        // PersistentData is written first and then read with the same exerciseNum as index.
        difficulty = PersistentData.individualInside[exerciseNum];
        SetupExercise(idExercise, ageUser, difficulty);
        // Countdown is invoked by name three seconds after Start and every three seconds after,
        // whether or not the exercise has begun; renaming the method silently stops these calls.
        InvokeRepeating("Countdown",3.0f, 3.0f);        
        // Must follow SetupExercise so the saved duration is the configured one, not the inspector
        // value.
        auxTimeExercise = timeExercise;

        // Filling every slot with the current reading keeps the first averages from being pulled
        // toward zero by empty slots.
        for (int i = 0; i < lowPassBuferPos.Length; i++) lowPassBuferPos[i] = Input.acceleration;
    }

    private void Update()
    {
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame == true)
        {
            timeExercise -= Time.deltaTime;
            // minutes is fractional, not a whole count: 125.5 s left gives minutes 2.09 and
            // seconds 5.5.
            minutes = timeExercise / 60f;
            seconds = timeExercise % 60f;

            // StopExercise clears isStartGame, so the finish event fires only once; the scoring
            // below still runs for the rest of this frame.
            if (timeExercise <= 0)
            {
                StopExercise();
                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
            }

            if (needScore)
            {
                // Averaged over the last ten frames, not over ten sample periods.
                Vector3 vectorAcceleration = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);             

                //Calculo de la velocidad real
                realSpeed = (vectorAcceleration.magnitude - oldAccelPos) / Time.deltaTime;
                // realSpeed is the frame-to-frame change of the filtered magnitude over deltaTime,
                // e.g. 1.00 to 1.02 in 0.02 s gives 1.0; the stored magnitude is the baseline for
                // the next frame.
                oldAccelPos = vectorAcceleration.magnitude;

                //calculo de la acelaración real
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                // realAccel differentiates realSpeed the same way; oldSpeed keeps this frame's
                // speed for the next one.
                oldSpeed = realSpeed;

                //incremental del tiempo
                currentTime += Time.deltaTime;

                // With a 0.1 s period and frames of about 0.033 s, the fourth frame (about 0.132 s
                // accumulated) takes the sample.
                if (currentTime >= samplePeriod)
                {
                    // Only the first curve uses the raw reading; the other two come from the
                    // filtered one.
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Only a false-to-true change scores: with threshold 1.5 and samples 1.2, 1.8,
                    // 1.9, 1.3, 1.7 the count rises at 1.8 and 1.7, giving 2 points.
                    if ((oldFlagOverThreshold == false) && (flagOverThreshold == true)) // == edgeRising -> Flancos para suma un punto 
                    {
                        Debug.Log("Contador");
                        counterPoints ++;
                        GameUtilities.PlaySound.PlayOneShot(wavesAudio,1);

                        if (onDetectMove != null)
                        {
                            onDetectMove();
                        }
                    }
                    // Updated at every sample, so the reading must be at or below threshold at
                    // some sample before another point can score.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0; //reset the incremental of time 
                }//close if
            }//close if

        }//close if isStartGame == true
    }


    /// <summary>
    /// Uses the child settings when age is at most ageChild, otherwise parent; difficultyEx 1 picks
    /// level1, 2 picks level2 and any other value, including 0 or negatives, picks level3.
    /// idExercise must be a valid index into exerciseList. auxTimeExercise is not updated here, so
    /// a later call leaves RestartExercise using the older duration.
    /// </summary>
    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        if (age <= setupExercise.ageChild)
        {
            switch (difficultyEx)
            {
                case 1:
                    timeExercise = setupExercise.exerciseList[idExercise].child.level1.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].child.level1.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level1.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].child.level1.pointsForStar3;
                    break;

                case 2:
                    timeExercise = setupExercise.exerciseList[idExercise].child.level2.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].child.level2.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level2.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].child.level2.pointsForStar3;
                    break;

                default:
                    timeExercise = setupExercise.exerciseList[idExercise].child.level3.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].child.level3.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].child.level3.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].child.level3.pointsForStar3;
                    break;
            }
        }
        else
        {
            switch (difficultyEx)
            {
                case 1:
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level1.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].parent.level1.pointsForStar3;
                    break;

                case 2:
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level2.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].parent.level2.pointsForStar3;
                    break;

                default:
                    timeExercise = setupExercise.exerciseList[idExercise].parent.level3.exerciseDuration;
                    firstStar = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar1;
                    secondStar = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar2;
                    thirdStar = setupExercise.exerciseList[idExercise].parent.level3.pointsForStar3;
                    break;
            }
        }//close else age
    }


    /// <summary>
    /// Moving average over a ring buffer: stores the sample at index, advances index with
    /// wrap-around, then returns the mean of all slots. Buffer and index are passed by ref so the
    /// caller's fields carry the state between frames. With ten slots, one reading a unit above the
    /// rest shifts the result by 0.1.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;

        if (index >= lowPassBuffer.Length) index = 0;

        Vector3 filterVelocity = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++) filterVelocity += lowPassBuffer[i];

        return filterVelocity /= lowPassBuffer.Length;
    }


    //Method test to work with device
    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }


    /// <summary>
    /// Raises onDetectMove without adding a point, so its listeners also get a call every three
    /// seconds from the InvokeRepeating set up in Start.
    /// </summary>
    public void Countdown()
    {
        if (onDetectMove != null)
        {
            onDetectMove();
        }
    }


    public void ReloadScene()
    {
    }

    /// <summary>
    /// Can end slightly below zero, since the last frame's deltaTime is subtracted whole before the
    /// check.
    /// </summary>
    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    public override float SetSeconds()
    {
        return seconds;
    }

    /// <summary>
    /// Value from the last running Update; it stops changing once isStartGame is false.
    /// </summary>
    public override float GetSeconds()
    {
        return seconds;
    }

    public override int GetPoints()
    {
        return counterPoints;
    }

    public override int GetIdExercise()
    {
        return idExercise;
    }

    public override float GetFirstStar()
    {
        return firstStar;
    }

    public override float GetSecondStar()
    {
        return secondStar;
    }

    public override float GetThirdStar()
    {
        return thirdStar;
    }

    public override bool DuoExercise()
    {
        return isDuoExercise;
    }

    public override bool NeedScoreExercise()
    {
        return needScore;
    }

    /// <summary>
    /// isStartGame is left as is, so a stopped exercise stays stopped until StartExercise runs.
    /// </summary>
    public override void RestartExercise()
    {
        // The timer is restored and counterPoints cleared; the threshold edge state is kept.
        timeExercise = auxTimeExercise;
        counterPoints = 0;
    }

    /// <summary>
    /// Neither the timer nor the points are reset here; RestartExercise does that.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");

        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Update calls this when time runs out, so expiry and external stops share this path.
    /// </summary>
    public override void StopExercise()
    {
        exerciseAudio.Stop();
        isStartGame = false;
    }
}//close class
#endregion
