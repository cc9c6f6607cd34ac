/*
 * Measures repetitions with the device accelerometer during a timed exercise of the dualInside set
 * and reports them through the ExerciseDuoGameplay_ctrl overrides. Start reads the difficulty from
 * PersistentData.dualInside, loads duration and star thresholds through SetupExercise from the
 * ExerciseSetup_scrObj asset and seeds the smoothing buffer. While isStartGame is set by
 * StartExercise, Update runs the countdown and, if needScore is set, compares the raw magnitude
 * with threshold every samplePeriod. Each rising crossing scores a point, plays a sound and raises
 * onDetectMove. At timeout the exercise stops, onFinishExercise fires, and then the points are
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtilities;
using LorbeNix;
using UnityEngine.Audio;

public class ExerciseDuoGameplay_9_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{
    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;
    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    public int difficulty;
    public ExerciseSetup_scrObj setupExercise;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    /// <summary>
    /// Plots given one key per sample at Time.time: raw magnitude, and speed and acceleration
    /// derived from the smoothed magnitude.
    /// </summary>
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Accumulates frame time until samplePeriod; reset to 0 on each sample, which drops any
    /// overshoot.
    /// </summary>
    float currentTime;
    /// <summary>
    /// One sample per period at most, roughly every sixth or seventh frame at 0.1 s and 60 frames
    /// per second.
    /// </summary>
    public float samplePeriod = 0.1f;
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    /// <summary>
    /// Previous smoothed magnitude; starting at 0, the first scored frame sees the full magnitude
    /// as a jump, e.g. 1.0 over 0.02 s gives realSpeed 50.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioSource exerciseAudio;
    /// <summary>
    /// Played at volume 0.7 without a mixer group for each counted move.
    /// </summary>
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    /// <summary>
    /// Previous frame's realSpeed, used to derive realAccel; both rates only feed the plots.
    /// </summary>
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;

    [Header("Time")]
    public float timeExercise;
    /// <summary>
    /// Copy of the loaded duration for RestartExercise.
    /// </summary>
    [ReadOnly] public float auxTimeExercise;
    /// <summary>
    /// Derived from timeExercise every running frame; minutes is not rounded, e.g. 45 s left gives
    /// minutes 0.75 and seconds 45.
    /// </summary>
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold;
    /// <summary>
    /// Last sample's flag; scoring needs it false with the new flagOverThreshold true.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Measured against the raw Input.acceleration magnitude, which Unity reports in g, roughly 1
    /// at rest.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Star thresholds loaded by SetupExercise and returned by the getters; no comparison with
    /// counterPoints happens in this class.
    /// </summary>
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    /// <summary>
    /// When false, Update skips every sensor step and Start sets up the Countdown schedule; the
    /// countdown still runs.
    /// </summary>
    public bool needScore;
    public bool isDuoExercise;
    public bool edgeRising;
    /// <summary>
    /// While false, Update only refreshes dDebug; StartExercise sets it and StopExercise clears it.
    /// </summary>
    public bool isStartGame;
    /// <summary>
    /// Slot of lowPassBuferPos that FilterLowPass writes next, wrapping back to 0 at the end.
    /// </summary>
    int lowPassBuferPosIx = 0;
    /// <summary>
    /// dDebug lists the current handlers of onFinishExercise and onDetectMove and is rebuilt every
    /// frame.
    /// </summary>
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    void Start()
    {
        // Records the active exercise in the static PersistentData before its difficulty is
        // fetched.
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;

        // Replaces any inspector difficulty and must be set before SetupExercise reads it.
        difficulty = PersistentData.dualInside[exerciseNum];

        // Without score no move is detected, so Countdown is first called after 2 s and then
        // every 3 s, and each call raises onDetectMove, the event a detected movement raises.
        if (!needScore) InvokeRepeating("Countdown", 2.0f, 3.0f);
        // Runs before auxTimeExercise is copied, so the saved duration is the loaded one.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Starting every slot at the current reading keeps early averages from leaning toward
        // zero.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    void Update()
    {
        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        if (isStartGame)
        {
            //counter timer 
            timeExercise -= Time.deltaTime;
            minutes = timeExercise / 60;
            // C# % keeps the sign of the dividend, so seconds goes negative once timeExercise
            // passes zero and the timeout fires.
            seconds = timeExercise % 60;

            //time out
            if (seconds <= 0.0f)
            {
                // Points are cleared after onFinishExercise is raised, so GetPoints returns the
                // round's points to its handlers.
                StopExercise();
                if (onFinishExercise != null)
                    onFinishExercise();
                ResetPoints();
            }

            // Runs in the same frame as a timeout too, because isStartGame was checked before it.
            if (needScore) //has points
            {
                // Average of the last 10 scored frames' readings; only its magnitude is used
                // below.
                Vector3 accellmtrPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                // Per-second change of the smoothed magnitude, e.g. 1.00 to 1.03 over 0.03 s gives
                // realSpeed 1.
                realSpeed = (accellmtrPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = accellmtrPos.magnitude;
                // Differences realSpeed against its last value before oldSpeed is updated.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                // The sampling and counting below run at most once per samplePeriod.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // The raw magnitude decides the count; the filtered one does not.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;
                    //contador
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        // Scores only a crossing from at or below threshold to above it: with
                        // threshold 1.5, samples 1.0, 1.8, 2.0 give one point, at 1.8.
                        counterPoints++;
                        // Uses the PlaySound overload without a mixer group, at volume 0.7.
                        PlaySound.PlayOneShot(detectAudio, 0.7f);
                        if (onDetectMove != null)
                            onDetectMove();
                    }

                    // Kept on every sample, so the magnitude has to fall back to threshold or
                    // below before the next point.
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Age up to setupExercise.ageChild picks the child profile, higher ages the parent profile.
    /// Difficulty 1 picks level1, 2 picks level2, and any other value picks level3. Only duration
    /// and star thresholds change, and idExercise must be a valid exerciseList index.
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
        }
    }

    /// <summary>
    /// Moving average over the ring buffer: stores the vector at index, advances and wraps index,
    /// and returns the mean of all slots, e.g. nine slots of (0,1,0) and a new (0,0,0) give
    /// (0,0.9,0).
    /// </summary>
    private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index += 1;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }
        Vector3 velocitySmoothed = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            velocitySmoothed += lowPassBuffer[i];
        }
        return velocitySmoothed / lowPassBuffer.Length;
    }

    /// <summary>
    /// Called by name from InvokeRepeating, so renaming it breaks the schedule; it ignores
    /// isStartGame and keeps firing after StopExercise.
    /// </summary>
    public void Countdown()
    {
        if (onDetectMove != null)
            onDetectMove();
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    public void ReloadScene()
    {
    }

    #region public methods
    /// <summary>
    /// Raw time left, possibly slightly negative after timeout.
    /// </summary>
    public override float GetTimeLeft()
    {
        return timeExercise;
    }
    /// <summary>
    /// Returns the same value as GetSeconds and changes nothing.
    /// </summary>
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
    /// <summary>
    /// Resets only the duration; points stay, and nothing runs until StartExercise sets
    /// isStartGame.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }
    /// <summary>
    /// Starts the exercise audio and enables Update's timer and scoring; time and points are left
    /// unchanged.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");

        exerciseAudio.Play();

        isStartGame = true;
    }
    /// <summary>
    /// Clearing isStartGame stops the countdown and scoring from the next frame; Update calls this
    /// at timeout before onFinishExercise.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;

        exerciseAudio.Stop();
    }
    #endregion
}
