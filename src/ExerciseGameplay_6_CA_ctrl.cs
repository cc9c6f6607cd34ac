/*
 * Runs a timed accelerometer exercise that scores one point each time the raw reading rises past a
 * single threshold. Start loads the duration and star thresholds from setupExercise by age and
 * difficulty, captures that duration for RestartExercise and seeds the smoothing buffer.
 * StartExercise plays the music and sets isStartGame. Update then counts down and, only when
 * needScore is set, filters the reading, derives speed and acceleration, and every samplePeriod
 * logs curves and checks the threshold. When time runs out, StopExercise runs before
 * onFinishExercise, and the points stay for handlers to read through GetPoints.
 */
using LorbeNix;
using GameUtilities;
using UnityEngine;
using UnityEngine.Audio;

public class ExerciseGameplay_6_CA_ctrl : ExerciseGameplay_ctrl
{
    public ExerciseSetup_scrObj setupExercise;

    #region Variables

    [Header("Info Exercise")]
    public int idExercise = 0;
    /// <summary>
    /// ageUser and difficulty choose the child or parent block and the level in SetupExercise; they
    /// are read only in Start.
    /// </summary>
    public int ageUser = 0;
    public int difficulty = 0;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Seconds since the last sample; it is reset when it reaches samplePeriod.
    /// </summary>
    private float currentTime;
    public float oldAccelPos;

    #region Audio
    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip rightPunhAudio;
    public AudioClip leftPunhAudio;
    #endregion

    #region Acceleration

    [ReadOnly]
    [Header("Variables Acceleration")]
    public float realSpeed;
    [ReadOnly]
    public float oldSpeed = 0;
    [ReadOnly]
    public float realAccel = 0;


    [Header("Time")]
    public float timeExercise = 0;
    [ReadOnly]
    public float auxTimeExercise;
    [ReadOnly]
    public float minutes;
    [ReadOnly]
    public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold = false;
    /// <summary>
    /// Flags for the current and previous sample; only a change from false to true adds a point.
    /// </summary>
    public bool oldFlagOverThreshold = false;
    public float threshold;
    public float thresholdAcce;
    #endregion

    #region State of Exercise

    [Header("State Exercise")]
    public int counterPoints = 0;
    public float firstStar = 0;
    public float secondStar = 0;
    public float thirdStar = 0;

    /// <summary>
    /// When false, the exercise only times out, and Update does no filtering, curve logging or
    /// scoring.
    /// </summary>
    public bool needScore = false;
    public bool isDuoExercise = false;
    public bool edgeRising = false;
    public bool isStartGame = false;
    public float timerPunch = 0;
    public float oldMagnitud = 0;

    #endregion

    #region Filter Low Pass

    [Header("Filter LOW - PASS")]
    public float samplePeriod = 0.1f;
    /// <summary>
    /// Ring buffer of the last 10 raw readings averaged by FilterLowPass; lowPassBuferPosIx is the
    /// next slot to overwrite.
    /// </summary>
    Vector3[] lowPassBuferPos = new Vector3[10];
    int lowPassBuferPosIx;

    #endregion

    #region TEST
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;
    #endregion

    #endregion

    #region Start and Update

    // Use this for initialization
    void Start()
    {
        //----- SETUP EXERCISE ---------------
        SetupExercise(idExercise, ageUser, difficulty);

        //----- TIMER CLASS -----
        auxTimeExercise = timeExercise;
        //----- ACEL CLASS ------------------
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            // Seeded with the current reading so the first means start near the resting value;
            // SetupExercise and the auxTimeExercise capture run just before this, so
            // RestartExercise restores the configured duration.
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Inspector debug text listing each event's subscribers, rebuilt every frame; null is
        // passed when an event has none.
        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;

            // minutes is fractional: 75 s left gives minutes 1.25 and seconds 15.
            minutes = (timeExercise / 60);
            // seconds is the remainder past whole minutes.
            seconds = (timeExercise % 60);
            // Tests the total time rather than seconds, so it fires on the first frame at or below
            // zero; StopExercise clears isStartGame, so later frames skip this block, though the
            // scoring below still runs in this frame.
            if (timeExercise <= 0)
            {
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }

            if (needScore)
            {
                Vector3 velocity = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Change in filtered magnitude per second: going from 0.98 to 1.03 over a 0.025 s
                // frame gives realSpeed 2.0.
                realSpeed = (velocity.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = velocity.magnitude;

                //-----Velocidad real------------
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                // Stored after realAccel has used it; swapping the two lines would make realAccel
                // always 0.
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;

                // Curves and the threshold test run at most once per samplePeriod, using the raw
                // reading of that frame.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    flagOverThreshold = Input.acceleration.magnitude > threshold;
                    // Rising-edge test: with threshold 2 and samples 1.5, 2.4, 2.6, 1.1, 2.2,
                    // points are added at 2.4 and at 2.2, giving 2, so staying above the threshold
                    // counts once.
                    if (!(oldFlagOverThreshold) && (flagOverThreshold))
                    {
                        Debug.Log("Contador");
                        counterPoints++;
                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, rightPunhAudio, 1f);
                        if (onDetectMove != null) onDetectMove();
                    }
                    // Updated even when no point is scored, so a reading held above the threshold
                    // cannot score again.
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Plays the left clip without a mixer group; Update itself only plays the right clip.
    /// </summary>
    public void SecondPunch()
    {
        GameUtilities.PlaySound.PlayOneShot(leftPunhAudio, 1f);
    }

    #endregion

    /// <summary>
    /// Copies the duration and three star values from setupExercise.exerciseList[idExercise]. An
    /// age at or below ageChild uses the child block and any higher age uses parent. Difficulty 1
    /// and 2 pick level1 and level2, and any other value, including 0, picks level3. Example: age
    /// 8, ageChild 10 and difficulty 2 read child.level2. The parameter idExercise hides the field
    /// of the same name.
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
    /// Stores the reading at index, wraps index from 9 back to 0, and returns the mean of the 10
    /// slots; nine slots of (0,-1,0) and one of (0,-2,0) give (0,-1.1,0).
    /// </summary>
    private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index += 1;
        if (index >= lowPassBuffer.Length)
            index = 0;
        Vector3 velocityLow = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            velocityLow += lowPassBuffer[i];
        }
        velocityLow = velocityLow / lowPassBuffer.Length;
        return velocityLow;
    }

    #region Debug to new game

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    public void ReloadScene()
    {
        // Loads the scene named ExerciseJump through Application.LoadLevel.
        Application.LoadLevel("ExerciseJump");
    }

    #endregion

    #region Overrides

    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Returns seconds, the same value as GetSeconds.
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
        // Restores the duration captured in Start and clears the points; filter state is left as is.
        timeExercise = auxTimeExercise;
        counterPoints = 0;
    }

    public override void StartExercise()
    {
        // Resets neither time nor points, since RestartExercise does that; the music starts before
        // isStartGame lets Update run the countdown.
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Leaves counterPoints untouched, so onFinishExercise handlers, which run after this, still
    /// read the round's score.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
    #endregion
}
