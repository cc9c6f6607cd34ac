/*
 * Runs one timed round scored from the accelerometer. Start loads the difficulty from
 * PersistentData, pulls duration and star targets through SetupExercise, and fills the smoothing
 * buffer. StartExercise then sets isStartGame so that Update counts time down. While needScore is
 * on, Update smooths the reading and derives per-second change values. Every samplePeriod it logs
 * those values to curves and adds a point when the raw magnitude rises above threshold. When the
 * remainder reaches zero or below, the round stops, onFinishExercise fires and the points reset.
 * The overrides expose time, points and stars, and they start, stop or rewind the round.
 */
using LorbeNix;
using GameUtilities;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ExerciseDuoGameplay_6_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{
    /// <summary>
    /// Table read by SetupExercise. It is indexed by idExercise, then split into a child or parent
    /// table by age, then by level.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Start overwrites this from PersistentData.dualInside[exerciseNum], so an inspector value
    /// does not survive into play.
    /// </summary>
    public int difficulty;

    #region other variables
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve, realAccelCurve;

    float currentTime;
    /// <summary>
    /// Smoothed magnitude from the previous frame. The first scoring frame measures its change
    /// against whatever value this starts with.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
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
    /// Flag from the previous sample. A point is scored only when this is false and the new flag is
    /// true.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Compared against the raw Input.acceleration magnitude, in the same units as that reading
    /// (about 1 for a device at rest).
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Point targets for the three stars, taken from the chosen level. The getters return them
    /// unchanged, and nothing here compares the score against them.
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

        // exerciseNum must be a valid index into PersistentData.dualInside.
        difficulty = PersistentData.dualInside[exerciseNum];

        // Without score no move is detected, so this raises onDetectMove once a second from one
        // second after start, whether or not a round is running.
        if (!needScore) InvokeRepeating("Countdown", 1.0f, 1.0f);

        // SetupExercise must run before auxTimeExercise is copied; otherwise RestartExercise would
        // rewind to the inspector value.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;
        // Filling every slot with the current reading keeps the first averages from being dragged
        // toward zero. For example, one reading of 1 plus nine empty slots would average 0.1.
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
            // Each frame subtracts its whole deltaTime, so timeExercise can end slightly below
            // zero. GetTimeLeft then returns that negative value.
            timeExercise = timeExercise - Time.deltaTime;
            minutes = timeExercise / 60f;
            // Float % keeps the sign of the dividend. With 90 s left, seconds is 30. Once time
            // falls to -0.01, seconds is -0.01, which ends the round.
            seconds = timeExercise % 60;

            // At the end, points are cleared after onFinishExercise fires, so handlers that read
            // GetPoints then get the round's points.
            if (seconds <= 0)
            {
                // StopExercise clears isStartGame, but the scoring block below still runs this
                // frame because the check was already made above.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                // Ten-sample moving average of the raw reading.
                Vector3 vel = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Change of the smoothed magnitude per second. For example, a move from 1.00 to
                // 1.02 over a 0.02 s frame gives 1.0.
                realSpeed = (vel.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = vel.magnitude;

                // Change of realSpeed per second, taken over the same frame.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;
                currentTime += Time.deltaTime;
                // currentTime is reset to 0 rather than reduced by samplePeriod, so any overshoot
                // is dropped. A slow frame still yields only one sample.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // The threshold is tested on the raw reading, not the smoothed one. The moving
                    // average feeds only the rate values.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Only the rising edge counts. With threshold 1.5 and samples 0.9, 1.6, 1.8,
                    // 0.8, 1.7, the score is two points, because 1.8 stays above the threshold and
                    // adds nothing.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints = counterPoints + 1;
                        // Plays detectAudio through effectAudioGroup at full volume.
                        PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1.0f);
                        if (onDetectMove != null) onDetectMove();
                    }
                    // Updated on every sample, so a reading held above the threshold cannot score
                    // again until it drops back to the threshold or below.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Copies the duration and three star targets from setupExercise.exerciseList[idExercise]. An
    /// age at or below ageChild picks the child table, and any older age picks the parent table.
    /// Difficulty 1 and 2 pick level1 and level2; every other value, including 0 or 3, picks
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
    /// Stores velocity at index, advances index with a wrap to 0 after the last slot, and returns
    /// the mean of all slots. For example, nine slots of 1.0 plus a new 2.0 give 11/10 = 1.1.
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
    /// InvokeRepeating in Start calls this by its string name, so renaming it silently stops that
    /// timer.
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
    /// Rewinds only the time. Points, flags, the filter buffer and isStartGame are left unchanged,
    /// so StartExercise is still needed to run the round again.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// Sets isStartGame after starting the audio, so the countdown begins on the next Update.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Update calls this when time runs out, before onFinishExercise fires.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
    #endregion Interfaces
}
