/*
 * Runs one timed exercise round that scores device movement from the accelerometer. Start reads
 * the difficulty from PersistentData and loads the duration and star thresholds from the setup
 * asset. Update counts down only while StartExercise has set isStartGame. With scoring on, each
 * frame smooths the acceleration through a ten-sample moving average to get a speed and an
 * acceleration. Every samplePeriod seconds it adds curve keys and counts a point when the raw
 * magnitude rises above threshold, raising onDetectMove and playing a sound through a mixer group;
 * with scoring off, a repeating Countdown raises onDetectMove instead. When time runs out the
 * round stops, onFinishExercise runs and the points are cleared.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Audio;


public class ExerciseDuoGameplay_4_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{
    /// <summary>
    /// Asset with per-exercise durations and star thresholds for child and parent profiles at three
    /// levels; only SetupExercise reads it.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Overwritten in Start from PersistentData.dualInside, so the inspector value never reaches
    /// SetupExercise.
    /// </summary>
    public int difficulty;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Seconds since the last sample; reset to zero once it reaches samplePeriod, so at most one
    /// sample is taken per frame.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Smoothed magnitude from the previous frame, used to derive realSpeed.
    /// </summary>
    public float oldAccelPos;

    /// <summary>
    /// effectAudioGroup is the mixer group handed to PlayOneShot with the detection clip.
    /// </summary>
    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly]
    public float realSpeed;
    [ReadOnly]
    public float oldSpeed;
    [ReadOnly]
    public float realAccel;


    [Header("Time")]
    public float timeExercise;
    /// <summary>
    /// Configured duration saved in Start so RestartExercise can put it back into timeExercise.
    /// </summary>
    [ReadOnly]
    public float auxTimeExercise;
    [ReadOnly]
    public float minutes;
    [ReadOnly]
    public float seconds;

    /// <summary>
    /// flagOverThreshold holds whether the latest sample was above threshold; compared with
    /// oldFlagOverThreshold, it makes a point count only on the transition from not over to over.
    /// </summary>
    [Header("Threshold")]
    public bool flagOverThreshold;
    public bool oldFlagOverThreshold;
    public float threshold;
    public float thresholdAcce;

    /// <summary>
    /// counterPoints rises by one per rising edge and is cleared by ResetPoints after the round
    /// ends.
    /// </summary>
    [Header("State Exercise")]
    public int counterPoints;
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    public bool needScore;
    public bool isDuoExercise;

    public bool edgeRising;
    public bool isStartGame;

    /// <summary>
    /// Ring buffer of the last ten raw acceleration readings for FilterLowPass; lowPassBuferPosIx
    /// marks the slot to overwrite next.
    /// </summary>
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    int lowPassBuferPosIx;
    /// <summary>
    /// Minimum seconds between threshold checks and curve keys.
    /// </summary>
    public float samplePeriod = 0.1f;

    /// <summary>
    /// dDebug is rebuilt every frame from the delegates subscribed to onFinishExercise and
    /// onDetectMove, for inspection in the editor.
    /// </summary>
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    // Use this for initialization
    void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;
        // Must be read before SetupExercise below, which selects the level from it.
        difficulty = PersistentData.dualInside[exerciseNum];
        // Without score no move is detected, so Countdown first fires 1 s after start and then
        // every second, whether or not the exercise has started.
        if (!needScore) InvokeRepeating("Countdown", 1,1);

        SetupExercise(idExercise, ageUser, difficulty);

        // The countdown consumes timeExercise, so the configured value is kept here.
        auxTimeExercise = timeExercise;

        // Filling every slot with the current reading keeps the first averages from being dragged
        // toward zero by empty slots.
        for (int a = 0; a < lowPassBuferPos.Length; a++)
        {
            lowPassBuferPos[a] = Input.acceleration;
        }
    }


    // Update is called once per frame
    void Update()
    {
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            // minutes is fractional and seconds is the remainder by 60 with the sign of
            // timeExercise: 125 s left gives minutes 2.083 and seconds 5, and seconds is at or
            // below zero once the time is.
            timeExercise -= Time.deltaTime;
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            // Points are cleared after onFinishExercise runs, so handlers that call GetPoints see
            // the round's points.
            if (seconds <= 0)
            {
                StopExercise();
                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
                ResetPoints();
            }

            if (needScore == true)
            {
                // Runs every frame: realSpeed is the change per second in the smoothed magnitude
                // and realAccel the change per second in realSpeed, e.g. 0.98 then 1.00 over 0.02
                // s gives realSpeed 1.0.
                Vector3 filteredAccel = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                realSpeed = (filteredAccel.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = filteredAccel.magnitude;
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;
                currentTime = currentTime + Time.deltaTime;
                // Curve keys and the threshold test use the raw magnitude, and only at this
                // sampling rate.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    flagOverThreshold = (Input.acceleration.magnitude > threshold);
                    // With threshold 1.5, samples 1.2, 1.6, 1.9, 1.4, 1.7 count points at 1.6 and
                    // 1.7 only; 1.9 follows a sample that was already over.
                    if (!oldFlagOverThreshold && flagOverThreshold == true)
                    {
                        Debug.Log("Contador");
                        counterPoints++;
                        // The detection clip goes to GameUtilities.PlaySound with the mixer group
                        // and volume 0.6.
                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup,detectAudio,0.6f);
                        if (onDetectMove != null)
                        {
                            onDetectMove();
                        }
                    }
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0.0f;
                }
            }
        }
    }


    /// <summary>
    /// Ages up to and including setupExercise.ageChild select the child profile, others the parent
    /// profile. Difficulty 1 and 2 select level1 and level2, and any other value, 0 or negative
    /// included, falls to level3. The idExercise parameter indexes exerciseList and hides the field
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
    /// Writes the reading at index, advances index with a wrap to 0 past the last slot, and returns
    /// the mean of all slots. Ten slots at (0,0,1) plus a new (0,0,2) give (0,0,1.1).
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }

        Vector3 filteredVelocity = Vector3.zero;

        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            filteredVelocity += lowPassBuffer[i];
        }
        return filteredVelocity / lowPassBuffer.Length;
    }

    /// <summary>
    /// Invoked repeatedly when needScore is false; raises onDetectMove but adds no points.
    /// </summary>
    public void Countdown()
    {
        if (onDetectMove != null)
        {
            onDetectMove();
        }
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    public void ReloadScene()
    {
    }


    /// <summary>
    /// Remaining seconds, which can be slightly negative once the round has ended.
    /// </summary>
    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Returns seconds and changes no state, the same as GetSeconds.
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

    /// <summary>
    /// Update also calls this right after onFinishExercise.
    /// </summary>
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
    /// Restores only the duration; points, isStartGame and the audio are untouched, so
    /// StartExercise must be called to run again.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// Starts the exercise audio and lets Update count down and score.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }
    /// <summary>
    /// Update also calls this when time runs out, before onFinishExercise.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
}
