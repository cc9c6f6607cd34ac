/*
 * Runs a timed accelerometer exercise that scores one point on the first of each pair of rising
 * crossings of a single threshold, tracked by the edgeRising toggle. Start fills the duration and
 * star thresholds from setupExercise by age and difficulty, captures that duration for
 * RestartExercise and seeds the smoothing buffer. After StartExercise sets isStartGame, Update
 * counts down. When needScore is set, it also filters the reading, derives speed and acceleration,
 * and every samplePeriod logs curves and runs the edge test. When time runs out, StopExercise runs
 * before onFinishExercise, and the points stay until RestartExercise clears them.
 */
using UnityEngine;
using LorbeNix;
using UnityEngine.Audio;
using GameUtilities;

public class ExerciseGameplay_8_CA_ctrl : ExerciseGameplay_ctrl
{
    public ExerciseSetup_scrObj setupExercise;

    #region Variables
    [Header("Info Exercise")]
    public int idExercise = 0;
    /// <summary>
    /// ageUser and difficulty are read only in Start, where SetupExercise uses them to choose the
    /// child or parent block and the level.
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
    /// <summary>
    /// Filtered magnitude from the previous frame, the base for realSpeed.
    /// </summary>
    public float oldAccelPos;

    #region Audio
    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip detectMoveAudio;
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
    /// The previous sample's flag; a point is possible only when it is false and the current flag
    /// is true.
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
    /// When false, Update only counts down and finishes, with no filtering, curves or scoring.
    /// </summary>
    public bool needScore = false;
    public bool isDuoExercise = false;
    /// <summary>
    /// Flips on every rising edge: false means the next edge scores, true means it is skipped.
    /// </summary>
    public bool edgeRising = false;
    public bool isStartGame = false;

    #endregion

    #region Filter Low Pass

    [Header("Filter LOW - PASS")]
    public float samplePeriod = 0.1f;
    /// <summary>
    /// Ring buffer of the last 10 raw readings averaged by FilterLowPass; lowPassBuferPosIx is the
    /// slot the next reading overwrites.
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
            // Seeded with the current reading so early means are not pulled toward zero; this runs
            // after SetupExercise and the auxTimeExercise capture.
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Inspector debug text listing the subscribers of both events, rebuilt every frame.
        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;

            // minutes is not floored: 45 s left gives minutes 0.75 and seconds 45.
            minutes = (timeExercise / 60);
            seconds = (timeExercise % 60);
            // Fires on the first frame at or below zero; StopExercise runs first, and the scoring
            // below still runs once more in this frame.
            if (timeExercise <= 0)
            {
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }

            if (needScore)
            {
                Vector3 velocity = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Filtered magnitude per second: going from 1.10 to 1.06 over a 0.02 s frame gives
                // realSpeed -2.0.
                realSpeed = (velocity.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = velocity.magnitude;

                //-----Velocidad real------------
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                // Must follow the realAccel line, or realAccel would always be 0.
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;

                // Curve keys and the edge test run once per samplePeriod on the raw reading of
                // that frame.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    flagOverThreshold = Input.acceleration.magnitude > threshold;
                    // With threshold 1.5 and samples 1.2, 1.8, 1.0, 1.9, 0.9, 1.7 there are three
                    // rising edges; the first and third score, giving 2 points.
                    if (!(oldFlagOverThreshold) && (flagOverThreshold))
                    {
                        if (edgeRising == false)
                        {
                            counterPoints++;
                            // Routed through effectAudioGroup at volume 0.6.
                            GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, detectMoveAudio,0.6f);
                            if (onDetectMove != null) onDetectMove();
                            edgeRising = true;
                        }
                        else
                        {
                            edgeRising = false;
                        }
                    }

                    // Updated on every sample, whether or not it scored, so a held reading forms
                    // only one edge.
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Copies the duration and three star values from setupExercise.exerciseList[idExercise]. An
    /// age at or below ageChild uses child and any higher age uses parent. Difficulty 1 and 2 pick
    /// level1 and level2, and any other value, including 0, picks level3. Example: age 30, ageChild
    /// 12 and difficulty 1 read parent.level1.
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
    /// slots; nine slots of (1,0,0) and one of (2,0,0) give (1.1,0,0).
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
        // Restores the time and clears counterPoints and edgeRising.
        timeExercise = auxTimeExercise;
        counterPoints = 0;
        // Clearing the toggle makes the first rising edge of the new round score, however many
        // edges the last round ended on.
        edgeRising = false;
    }

    /// <summary>
    /// Resets neither time, points nor edgeRising, since RestartExercise does that; the music
    /// starts before isStartGame enables the countdown.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Leaves counterPoints as they are, so onFinishExercise handlers, which run after this, still
    /// read the round's score.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
    #endregion
}
