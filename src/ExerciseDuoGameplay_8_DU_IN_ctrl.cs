/*
 * Runs one timed accelerometer round. Start records app info in PersistentData, takes the
 * difficulty from it, loads duration and star targets with SetupExercise, and fills the smoothing
 * buffer. After StartExercise sets isStartGame, Update reduces the time left. With needScore on,
 * Update smooths the reading, computes rate values, and every samplePeriod writes curve keys and
 * scores a point when raw magnitude first exceeds threshold, playing a quieter detect sound. When
 * the remainder is zero or less, the round stops, onFinishExercise fires, and the points are
 * cleared. The overrides report time, points and stars, and start, stop or rewind the round.
 */
using GameUtilities;
using UnityEngine;
using UnityEngine.UI;
using LorbeNix;

public class ExerciseDuoGameplay_8_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{
    /// <summary>
    /// Lookup table for SetupExercise, indexed by idExercise and then split by age group and level.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Start sets this from PersistentData.dualInside[exerciseNum], overriding anything set in the
    /// inspector.
    /// </summary>
    public int difficulty;

    #region other variables
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve, realAccelCurve;

    float currentTime;
    /// <summary>
    /// Last frame's smoothed magnitude. The first realSpeed is measured from its starting value.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    #endregion other vairables

    #region library variables
    [Header("Variables Acceleration")]
    [ReadOnly]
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
    /// Flag of the prior sample. A point is given only for false here and true now.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Compared against the raw Input.acceleration magnitude, in its units (about 1 when the device
    /// is still).
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Points needed for each star at the chosen level. They are returned unchanged, and nothing
    /// here checks the score against them.
    /// </summary>
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    public bool needScore;
    public bool isDuoExercise;
    public bool edgeRising;
    public bool isStartGame;
    int lowPassBuferPosIx;

    public float samplePeriod = 0.1f;

    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    #endregion library variables

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;
    #region main methods

    void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;

        // exerciseNum must index a valid entry in PersistentData.dualInside.
        difficulty = PersistentData.dualInside[exerciseNum];

        // Without score no move is detected, so the first onDetectMove pulse comes after two
        // seconds, then every three seconds, regardless of round state.
        if (!needScore) InvokeRepeating("Countdown", 2.0f, 3.0f);

        // Has to run before auxTimeExercise is copied, or RestartExercise would go back to the
        // inspector duration.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;
        // Starting every slot at the current reading prevents early averages from sagging toward
        // zero. For example, one reading of 1 beside nine zero slots averages 0.1.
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
            // The frame's whole deltaTime is taken off before the check, so timeExercise may stop
            // just under zero, and GetTimeLeft returns it as is.
            timeExercise = timeExercise - Time.deltaTime;
            minutes = timeExercise / 60f;
            // Float % keeps the sign of the dividend. With 100 s left, seconds is 40. At -0.03,
            // seconds is -0.03, which ends the round.
            seconds = timeExercise % 60;

            // Points are cleared after onFinishExercise fires, so its handlers read the round's points.
            if (seconds <= 0)
            {
                // Clears isStartGame, yet the scoring below still runs this frame because the flag
                // was checked before this point.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();

            }

            if (needScore)
            {
                // Mean of the last ten raw readings.
                Vector3 vel = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Per-second change of the smoothed magnitude. For example, 1.05 to 1.00 in 0.05 s
                // gives -1.0.
                realSpeed = (vel.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = vel.magnitude;

                // Per-second change of realSpeed over the same frame.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;
                currentTime += Time.deltaTime;
                // currentTime is set back to 0 rather than reduced by samplePeriod, so any
                // overshoot is discarded and slow frames yield one sample each.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // Uses the raw reading. The moving average only affects the rate values and
                    // the curves.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Counts only the upward crossing. With threshold 1.3 and samples 1.0, 1.4,
                    // 1.5, 1.2, 1.4, the score is two, because 1.5 is still above the threshold
                    // and adds nothing.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints = counterPoints + 1;
                        // Plays detectAudio at 0.7 volume.
                        PlaySound.PlayOneShot(detectAudio, 0.7f);
                        if (onDetectMove != null) onDetectMove();
                    }
                    // Kept current on every sample, so a reading that stays above the threshold
                    // scores once until it drops to the threshold or below.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Takes the duration and three star targets from setupExercise.exerciseList[idExercise]. An
    /// age up to and including ageChild uses the child table, and anything older uses the parent
    /// table. Difficulty 1 and 2 map to level1 and level2; all other values, such as 0 or 4, map to
    /// level3. The parameter idExercise hides the field of the same name.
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
    #endregion main methods

    #region Custom Methods
    /// <summary>
    /// Puts velocity at index, steps index forward with a wrap to 0 past the end, and returns the
    /// average of all ten slots. For example, nine slots of 2.0 and a new 3.0 give 21/10 = 2.1.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }
        Vector3 result = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            result += lowPassBuffer[i];
        }
        return result / lowPassBuffer.Length;
    }

    /// <summary>
    /// Start's InvokeRepeating names this method as a string, so renaming it silently ends the
    /// repeating calls.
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
    #endregion Custom Methods

    #region Interfaces
    public override float GetTimeLeft()
    {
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

    /// <summary>
    /// Resets only the time. Points, flags, the buffer and isStartGame are untouched, so
    /// StartExercise must still be called to play again.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// Sets isStartGame after the audio starts; the countdown begins on the next Update.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Update calls this when time runs out, just before onFinishExercise.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
    #endregion Interfaces
}
