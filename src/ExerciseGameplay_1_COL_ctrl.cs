/*
 * Runs one timed accelerometer exercise, chosen through SetIdExerciseColl, and adds that
 * exercise's point value each time the reading rises past its threshold. StartExercise picks the
 * duration and music from currentExerciseColl and then sets isStartGame, which gates all work in
 * Update. While running, Update counts the timer down and smooths Input.acceleration through a
 * ring buffer to derive speed and acceleration. Every samplePeriod it also logs curves and checks
 * the threshold. When time runs out, onFinishExercise is raised before StopExercise zeroes the
 * points, and the overrides expose time, points, stars and ids to callers.
 */
using UnityEngine;
using LorbeNix;
using GameUtilities;

public class ExerciseGameplay_1_COL_ctrl : ExerciseCollabGameplay_ctrl
{
    public ExerciseSetup_scrObj setupExercise;

    #region Variables

    [Header("Info Exercise")]
    public int idExerciseColl = 0;
    public int TimeExercise1 = 0;
    public int TimeExercise2 = 0;
    public int TimeExercise3 = 0;
    public int currentExerciseColl = 0;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Seconds gathered since the last sample; it is reset to 0 each time it reaches samplePeriod.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Filtered acceleration magnitude from the previous frame, used as the base for realSpeed.
    /// </summary>
    public float oldAccelPos;

    #region Audio
    [Header("Audio")]
    public AudioClip exerciseOneAudio;
    public AudioClip exerciseTwoAudio;
    public AudioClip exerciseThreeAudio;
    public AudioClip detectAudioEx1;
    public AudioClip detectAudioEx2;
    public AudioClip detectAudioEx3;
    public AudioSource exerciseAudio;
    public AudioSource stepsAudio;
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
    public bool oldFlagOverThreshold = false;
    public float threshold_Ex1;
    public float threshold_Ex2;
    public float threshold_Ex3;
    public float thresholdAcce;
    #endregion

    #region State of Exercise

    [Header("State Exercise")]
    public int[] pointForDetect;
    public int maxPointsColl = 0;
    public int counterPointsEx = 0;
    public float firstStar = 0;
    public float secondStar = 0;
    public float thirdStar = 0;

    public bool isDuoExercise = false;
    public bool edgeRising = false;
    public bool isStartGame = false;

    #endregion

    #region Filter Low Pass

    [Header("Filter LOW - PASS")]
    public float samplePeriod = 0.1f;
    /// <summary>
    /// Ring buffer of the last 10 raw acceleration readings; the filter returns their mean, and
    /// lowPassBuferPosIx is the slot the next reading overwrites.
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
        //----- TIMER CLASS -----
        auxTimeExercise = timeExercise;
        //----- ACEL CLASS ------------------
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            // Filling every slot with the current reading makes the first means start at the
            // device's resting value rather than being pulled toward zero by empty slots.
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilt every frame from the subscribers of both events so the inspector TextArea shows
        // who is listening; the null-conditional passes null when an event has no subscribers.
        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;

            // minutes is not floored: 90 s left gives minutes 1.5 and seconds 30.
            minutes = (timeExercise / 60);
            seconds = (timeExercise % 60);
            if (seconds <= 0)
            {
                seconds = 0;
                if (onFinishExercise != null) onFinishExercise();
                // StopExercise does not leave Update, so the filtering and sampling below still
                // run once more in this frame.
                StopExercise();
            }

            // The returned vector is the mean of the last 10 Input.acceleration readings,
            // including this one.
            Vector3 velocity = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

            // Change in filtered magnitude per second: going from 1.00 to 1.02 in a 0.02 s frame
            // gives realSpeed 1.0.
            realSpeed = (velocity.magnitude - oldAccelPos) / Time.deltaTime;
            oldAccelPos = velocity.magnitude;

            //-----Velocidad real------------
            realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
            // oldSpeed must be stored after realAccel has used it: realSpeed 1.0 then 1.5 over a
            // 0.02 s frame gives realAccel 25.
            oldSpeed = realSpeed;

            currentTime += Time.deltaTime;

            // Curve keys and threshold checks happen once per samplePeriod, not every frame, and
            // the check reads the raw reading of the sampling frame rather than the filtered mean.
            if (currentTime >= samplePeriod)
            {
                acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                #region Logic for sumValueCollabs

                // Selects the threshold and point entry; any value outside 1 to 3, including the
                // default 0, scores nothing.
                switch (currentExerciseColl)
                {
                    case 1:
                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex1;
                        // Scores only on a rising edge between samples: with threshold 1.5 and
                        // samples 1.2, 1.8, 1.9, 1.3, 1.7, points are added at 1.8 and at 1.7, so
                        // a reading held above the threshold counts once.
                        if (!(oldFlagOverThreshold) && (flagOverThreshold))
                        {
                            Debug.Log("Exercise Coll 1");
                            counterPointsEx += pointForDetect[0];
                            GameUtilities.PlaySound.PlayOneShot(detectAudioEx1, 1f);
                            if (onDetectMove != null) onDetectMove();
                        }
                        break;
                    // Exercise 2 adds points and raises onDetectMove, but plays no detection
                    // one-shot.
                    case 2:
                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex2;
                        if (!(oldFlagOverThreshold) && (flagOverThreshold))
                        {
                            Debug.Log("Exercise Coll 2");
                            counterPointsEx += pointForDetect[1];
                            if (onDetectMove != null) onDetectMove();
                        }
                        break;
                    case 3:
                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex3;
                        if (!(oldFlagOverThreshold) && (flagOverThreshold))
                        {
                            Debug.Log("Exercise Coll 3");
                            counterPointsEx += pointForDetect[2];
                            GameUtilities.PlaySound.PlayOneShot(detectAudioEx3, 1f);
                            if (onDetectMove != null) onDetectMove();
                        }
                        break;
                    default:
                        break;

                }
                // Stored after the switch so the next sample compares against this one.
                oldFlagOverThreshold = flagOverThreshold;

                #endregion

                currentTime = 0;

            }
        }

    }
    #endregion

    /// <summary>
    /// Writes the reading into the slot at index, advances index with wraparound from 9 back to 0,
    /// and returns the mean of all 10 slots; nine slots of (0,0,-1) and a new (0,0,-2) give
    /// (0,0,-1.1).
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

    /// <summary>
    /// Exercises 1 and 2 get their own clips; every other value, including 0, gets the third clip.
    /// </summary>
    private void SelectExerciseAudio()
    {
        if (currentExerciseColl == 1) exerciseAudio.clip = exerciseOneAudio;
        else if (currentExerciseColl == 2) exerciseAudio.clip = exerciseTwoAudio;
        else exerciseAudio.clip = exerciseThreeAudio;
    }

    /// <summary>
    /// Uses the same mapping for the duration, and the int seconds convert to the float
    /// timeExercise.
    /// </summary>
    private void SelectTimeToExercise()
    {
        if (currentExerciseColl == 1) timeExercise = TimeExercise1;
        else if (currentExerciseColl == 2) timeExercise = TimeExercise2;
        else timeExercise = TimeExercise3;
    }

    #region Debug to new game

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    #endregion

    #region Overrides

    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Returns seconds unchanged, the same value as GetSeconds.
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
        return counterPointsEx;
    }
    public override int GetMaxPointsColl()
    {
        return maxPointsColl;
    }

    public override int GetIdExercise()
    {
        return idExerciseColl;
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
        return true;
    }

    /// <summary>
    /// Restores the value timeExercise had when Start ran, not the per-exercise time that
    /// StartExercise picks; the points are left as they are.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// The time and clip must be selected before Play and before isStartGame lets Update count
    /// down; exercise 2 also starts stepsAudio.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        SelectTimeToExercise();
        SelectExerciseAudio();
        exerciseAudio.Play();
        if (currentExerciseColl == 2) stepsAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise()
    {
        // Points are zeroed on stop, so the next round starts from 0. The timer-driven stop runs
        // after the finish event, so its handlers still read the round's points with GetPoints.
        counterPointsEx = 0;
        stepsAudio.Stop();
        isStartGame = false;
        exerciseAudio.Stop();
    }

    /// <summary>
    /// Changes only the exercise number; the switch in Update reads it at once, while duration and
    /// music follow at the next StartExercise.
    /// </summary>
    public override void SetIdExerciseColl(int idEx)
    {
        currentExerciseColl = idEx;
    }

    /// <summary>
    /// Returns the inspector field idExerciseColl, not the currentExerciseColl set by
    /// SetIdExerciseColl.
    /// </summary>
    public override int GetIdExerciseColl()
    {
        return idExerciseColl;
    }
    #endregion
}
