/*
 * Runs one timed round that scores movement from the accelerometer and plays two audio sources
 * during play. Start copies app info into PersistentData, reads the difficulty back, loads
 * duration and star targets through SetupExercise, and primes the smoothing buffer. StartExercise
 * sets isStartGame, after which Update counts time down. With needScore on, Update also smooths
 * readings and derives rate values. Every samplePeriod it stores those values in curves and scores
 * a point when raw magnitude crosses threshold upward. Once the remainder is zero or below, the
 * round stops, onFinishExercise fires and the points reset.
 */
using LorbeNix;
using GameUtilities;
using UnityEngine;
using UnityEngine.UI;

public class ExerciseDuoGameplay_7_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{
    /// <summary>
    /// Source of duration and star targets for SetupExercise, looked up by idExercise, age group
    /// and level.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Replaced in Start by PersistentData.dualInside[exerciseNum], so any inspector value is lost
    /// once play begins.
    /// </summary>
    public int difficulty;

    #region other variables
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve, realAccelCurve;

    float currentTime;
    /// <summary>
    /// Smoothed magnitude of the previous frame. Its starting value is the baseline for the first
    /// realSpeed.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioSource exerciseAudio;
    /// <summary>
    /// Started and stopped together with exerciseAudio in StartExercise and StopExercise.
    /// </summary>
    public AudioSource throwAudio;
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
    /// Previous sample's flag. A point needs this to be false while the new flag is true.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Checked against the raw Input.acceleration magnitude, in that reading's units (near 1 for a
    /// resting device).
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Star point targets from the chosen level. The getters hand them out unchanged, and no
    /// comparison with points happens here.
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

        // exerciseNum has to be a valid index into PersistentData.dualInside.
        difficulty = PersistentData.dualInside[exerciseNum];

        // Without score no move is detected, so this raises onDetectMove every second from one
        // second after start, independent of whether a round is running.
        if (!needScore) InvokeRepeating("Countdown", 1.0f, 1.0f);

        // This must come before auxTimeExercise is set; otherwise RestartExercise would restore
        // the inspector duration.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;
        // Seeding all ten slots with the current reading stops the first averages from being
        // pulled toward zero. For example, one reading of 1 among nine zero slots would average
        // 0.1.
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
            // The full frame time is subtracted before the check, so timeExercise can finish a
            // little below zero, and GetTimeLeft reports that value.
            timeExercise = timeExercise - Time.deltaTime;
            minutes = timeExercise / 60f;
            // Float % keeps the sign of timeExercise. With 75 s left, seconds is 15. Once time
            // reaches -0.02, seconds is -0.02 and the round ends.
            seconds = timeExercise % 60;

            // Points are cleared after onFinishExercise fires, so handlers see the round's points
            // from GetPoints.
            if (seconds <= 0)
            {
                // Clears isStartGame, but the scoring below still runs for this frame because
                // isStartGame was tested earlier.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                // Average of the last ten raw readings.
                Vector3 vel = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Per-second change of the smoothed magnitude. For example, 0.98 to 1.00 in a 0.02
                // s frame gives 1.0.
                realSpeed = (vel.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = vel.magnitude;

                // Per-second change of realSpeed across the same frame.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;
                currentTime += Time.deltaTime;
                // currentTime is zeroed rather than reduced by samplePeriod, so any overshoot is
                // lost and a long frame produces only one sample.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // Uses the raw reading, not the smoothed value. The moving average only feeds
                    // realSpeed and realAccel.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Scores only on the rise. With threshold 1.2 and samples 1.0, 1.3, 1.4, 1.1,
                    // 1.3, there are two points, because 1.4 is still above the threshold and adds
                    // none.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints = counterPoints + 1;
                        // Plays detectAudio at full volume through the overload that takes no
                        // mixer group.
                        PlaySound.PlayOneShot(detectAudio, 1.0f);
                        if (onDetectMove != null) onDetectMove();
                    }
                    // Stored on every sample, so a reading held above the threshold scores only
                    // once, until it falls back to the threshold or below.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Reads the duration and star targets from setupExercise.exerciseList[idExercise]. An age up
    /// to ageChild uses the child table, and any higher age uses the parent table. Difficulty 1 and
    /// 2 choose level1 and level2; every other value, such as 0 or 5, falls to level3. The
    /// parameter idExercise shadows the field with that name.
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
    /// Writes velocity into the slot at index, moves index on and wraps it to 0 after the last
    /// slot, then averages all slots. For example, nine slots of 0.5 plus a new 1.5 give 6/10 =
    /// 0.6.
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
    /// Start's InvokeRepeating refers to this by its string name, so a rename silently stops the
    /// repeating call.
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
    /// Restores the time only. Points, flags, the buffer and isStartGame stay as they were, so
    /// StartExercise is needed to play again.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// Starts both audio sources first; the countdown then runs from the next Update.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        throwAudio.Play();
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Update calls this when time is up, before onFinishExercise is raised.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        throwAudio.Stop();
        exerciseAudio.Stop();
    }
    #endregion Interfaces
}
