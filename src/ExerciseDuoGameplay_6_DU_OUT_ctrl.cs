/*
 * Runs one timed exercise round from the phone's accelerometer and reports it through the
 * inherited onDetectMove and onFinishExercise events. Start stores app info in PersistentData,
 * takes the saved difficulty, loads duration and star targets with SetupExercise and fills the
 * smoothing buffer. While isStartGame is set, Update counts the time down. If needScore is on, it
 * also records smoothed speed and acceleration on three curves and scores on rising edges of the
 * raw acceleration magnitude above threshold, counting only every other edge. At zero time the
 * round stops, raises onFinishExercise and clears points.
 */
using UnityEngine;

public class ExerciseDuoGameplay_6_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
{
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    public int difficulty;

    /// <summary>
    /// Keeps the last ten raw readings for FilterLowPass; lowPassBuferPosIx names the slot to
    /// overwrite next and wraps from 9 back to 0.
    /// </summary>
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];

    /// <summary>
    /// Every sample appends one key to each curve and none are removed, so they grow for as long as
    /// a scoring round runs; this first curve stores the unfiltered magnitude.
    /// </summary>
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    float currentTime;
    public float oldAccelPos;
    public float samplePeriod = 0.1f;

    [Header("Audio")]
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;

    [Header("Time")]
    public float timeExercise;
    [ReadOnly] public float auxTimeExercise;
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold;
    public bool oldFlagOverThreshold;
    /// <summary>
    /// Compared against the raw Input.acceleration magnitude, not against the derived speed.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    public bool needScore;
    public bool isDuoExercise;
    /// <summary>
    /// Here this acts as the alternation flag for scoring: it becomes true after a counted edge and
    /// false after a skipped one, and no method in this class clears it between rounds.
    /// </summary>
    public bool edgeRising;
    public bool isStartGame;
    private int lowPassBuferPosIx;

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;
        // The persisted difficulty for this exercise number overrides the Inspector field before
        // SetupExercise reads it.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so an onDetectMove tick repeats every three seconds
        // instead, and it runs before and after the round as well.
        if (!needScore) InvokeRepeating("Countdown", 3.0f, 3.0f);
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Priming all slots with the Start reading keeps the first averages at that value rather
        // than climbing up from zero vectors.
        for (var i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    private void Update()
    {
        // Runs on every frame, stopped or not, and builds the text from both events' invocation
        // lists; ?. yields null for an event with no handlers.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // With 125 s left, minutes is about 2.08 and seconds is 5. Because float % keeps the
            // dividend's sign, seconds drops to zero or below once the time is used up.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (seconds <= 0)
            {
                // Points are zeroed after onFinishExercise runs, so handlers can read the final
                // score through GetPoints.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                Vector3 lowPassFilterResultPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // In this class speed and acceleration only feed the curves. For example, filtered
                // magnitude rising from 0.98 to 1.01 over 0.03 s gives a speed of 1.0.
                realSpeed = (lowPassFilterResultPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = lowPassFilterResultPos.magnitude;

                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                // Resetting currentTime to zero after a check drops any overshoot, so checks land
                // slightly more than samplePeriod apart.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // With threshold 1.5, readings 1.0, 1.6, 1.7, 1.2, 1.8, 1.3, 1.9 give rising
                    // edges at 1.6, 1.8 and 1.9; 1.7 is no edge because the flag stayed set.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        // With edgeRising false at first, the edges above score at 1.6, only reset
                        // the flag at 1.8, and score again at 1.9.
                        if (!edgeRising)
                        {
                            counterPoints++;
                            GameUtilities.PlaySound.PlayOneShot(detectAudio, 1f);

                            if (onDetectMove != null) onDetectMove();

                            edgeRising = true;
                        }
                        else
                        {
                            edgeRising = false;
                        }
                    }
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0.0f;
                }

            }
        }
    }

    //Configuración que se hace dependiendo de la edad y el nivel de dificultad seleccionado
    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        // An age equal to ageChild counts as child, e.g. with ageChild 12 age 12 gets child values
        // and 13 gets parent values. The parameter idExercise shadows the field.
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

                // Difficulties outside 1 and 2, including 0 and negatives, all load level 3.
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
        }
    }

    /// <summary>
    /// Overwrites the oldest slot with the new reading and returns the mean of all ten, so a sudden
    /// change reaches the output in tenths and takes ten calls to settle.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }
        Vector3 resultFilter = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            resultFilter += lowPassBuffer[i];
        }
        return resultFilter / (float)lowPassBuffer.Length;
    }


    /// <summary>
    /// Scheduled from Start only when needScore is off; it touches neither the points nor the
    /// clock.
    /// </summary>
    public void Countdown()
    {
        if (onDetectMove != null) onDetectMove();
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    public void ReloadScene()
    {

    }

    #region PUBLIC FUNCTIONS

    public override float GetTimeLeft()
    {
        // May return a negative number once the round is over, since the last frame's delta is
        // subtracted before the finish check.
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

    public override int GetPoints()
    {
        return counterPoints;
    }
    public override int GetIdExercise()
    {
        return idExercise;
    }
    public override void ResetPoints()
    {
        counterPoints = 0;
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

    public override void RestartExercise()
    {
        // Rewinds only the clock: points, edgeRising, isStartGame and the filter state stay as
        // they were, and seconds keeps its last value until a running frame updates it.
        timeExercise = auxTimeExercise;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }

    #endregion
}
