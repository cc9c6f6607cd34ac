/*
 * Counts movement repetitions from the device accelerometer during a timed exercise of the
 * dualOutside set and reports them through the ExerciseDuoGameplay_ctrl overrides. Start reads the
 * stored difficulty from PersistentData, loads the duration and star thresholds from the
 * ExerciseSetup_scrObj asset, and primes the smoothing buffer. After StartExercise sets
 * isStartGame, Update counts the timer down and, when needScore is set, samples acceleration every
 * samplePeriod. Each upward crossing of threshold adds a point and raises onDetectMove. At timeout
 * the exercise stops, onFinishExercise is raised and only then are the points cleared, while
 * RestartExercise puts back the duration saved in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtilities;
using LorbeNix;
using UnityEngine.Audio;

public class ExerciseDuoGameplay_10_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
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
    /// Debug plots that get one key per sample at Time.time: the raw acceleration magnitude, and
    /// the speed and acceleration derived from the smoothed magnitude.
    /// </summary>
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Seconds since the last sample; it is reset to 0 on each sample, so any overshoot past
    /// samplePeriod is dropped rather than carried into the next period.
    /// </summary>
    float currentTime;
    /// <summary>
    /// Threshold checks and plot keys run at most once per period; at 0.1 s and about 60 frames per
    /// second that is roughly every sixth or seventh frame.
    /// </summary>
    public float samplePeriod = 0.1f;
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    /// <summary>
    /// Smoothed magnitude from the previous scored frame; it starts at 0, so the first scored frame
    /// reads the whole magnitude as a jump, e.g. 1.0 over a 0.02 s frame gives realSpeed 50.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    /// <summary>
    /// realSpeed from the previous scored frame, differenced into realAccel; these rates are
    /// recomputed every scored frame and feed only the plots, not the count.
    /// </summary>
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;

    [Header("Time")]
    public float timeExercise;
    /// <summary>
    /// Duration as loaded in Start, kept so RestartExercise can put the timer back.
    /// </summary>
    [ReadOnly] public float auxTimeExercise;
    /// <summary>
    /// Both are derived from timeExercise each running frame; minutes stays fractional, e.g. 75.5 s
    /// left gives minutes 1.258 and seconds 15.5.
    /// </summary>
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold;
    /// <summary>
    /// Flag from the previous sample; a point is scored only when this is false and the new
    /// flagOverThreshold is true.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Compared with the unfiltered Input.acceleration magnitude, which Unity gives in units of g,
    /// so a device at rest reads about 1.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Star thresholds set by SetupExercise and only exposed through the getters; this class never
    /// compares counterPoints with them.
    /// </summary>
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    /// <summary>
    /// When false, Update does no sensor work and Start schedules Countdown instead; the timer
    /// still runs.
    /// </summary>
    public bool needScore;
    public bool isDuoExercise;
    public bool edgeRising;
    /// <summary>
    /// Gates the timer and the scoring in Update; set by StartExercise and cleared by StopExercise.
    /// </summary>
    public bool isStartGame;
    /// <summary>
    /// Next slot of lowPassBuferPos that FilterLowPass overwrites; it wraps back to 0 after the
    /// last slot.
    /// </summary>
    int lowPassBuferPosIx = 0;
    /// <summary>
    /// dDebug is rebuilt every frame from the handlers attached to onFinishExercise and
    /// onDetectMove, for viewing in the inspector.
    /// </summary>
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    void Start()
    {
        // Publishes which exercise is active through the static PersistentData before its stored
        // difficulty is read.
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;

        // The stored difficulty replaces any inspector value and must be set before SetupExercise
        // reads it.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so after a 1 s delay onDetectMove is raised every
        // second instead.
        if (!needScore) InvokeRepeating("Countdown", 1.0f, 1.0f);
        // Must run before the copy into auxTimeExercise, or the inspector duration would be saved
        // instead of the loaded one.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Every slot gets the current reading so the first averages are not pulled toward zero by
        // empty slots.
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
            // C# % keeps the dividend's sign, so once timeExercise drops below zero seconds turns
            // negative and the timeout branch runs.
            seconds = timeExercise % 60;

            //time out
            if (seconds <= 0.0f)
            {
                // Points are reset after the finish event, which means handlers reading GetPoints
                // see the round's points.
                StopExercise();
                if (onFinishExercise != null)
                    onFinishExercise();
                ResetPoints();
            }

            // The scoring block runs in the same frame as the timeout check, since isStartGame was
            // already tested above.
            if (needScore) //has points
            {
                // The average covers the readings of the last 10 scored frames; only its magnitude
                // feeds the speed and acceleration below.
                Vector3 accellmtrPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                // Change per second of the smoothed magnitude, e.g. a rise from 1.00 to 1.02 in a
                // 0.02 s frame gives realSpeed 1.
                realSpeed = (accellmtrPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = accellmtrPos.magnitude;
                // Second difference of the same magnitude, taken against last frame's realSpeed
                // before oldSpeed is overwritten.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // Counting uses the raw magnitude, not the smoothed one.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    //contador
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");

                        // Only an upward crossing scores, so holding the device above threshold
                        // counts once: magnitudes 0.9, 1.6, 1.8, 1.2 against threshold 1.5 give
                        // one point, at 1.6.
                        counterPoints++;
                        // Plays detectAudio through effectAudioGroup at full volume.
                        PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1.0f);
                        if (onDetectMove != null)
                            onDetectMove();
                    }

                    // Stored on every sample, so a new point needs the magnitude to fall to
                    // threshold or below first.
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Uses the child profile when age is at most setupExercise.ageChild, otherwise the parent
    /// profile, then the level: 1 and 2 map to level1 and level2, and any other value, including 0
    /// or 3, to level3. Only the duration and the three star thresholds are set, and idExercise
    /// must be a valid index into exerciseList.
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
    /// Moving average: stores the new vector at index, advances index with wrap-around, and returns
    /// the mean of all slots, e.g. nine slots at (0,0,1) plus a new (0,0,2) give (0,0,1.1).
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
    /// Called by name through InvokeRepeating in Start, so renaming it breaks the schedule; it does
    /// not check isStartGame, and StopExercise does not cancel it.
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
    /// Returns the raw remaining time, which can sit slightly below zero after timeout.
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
    /// Only the duration is restored; points and isStartGame are left as they are, so the round
    /// resumes only after StartExercise.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }
    /// <summary>
    /// Leaves the timer and the points as they are.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");

        exerciseAudio.Play();

        isStartGame = true;
    }
    /// <summary>
    /// Clearing isStartGame stops the timer and scoring from the next frame; Update calls this at
    /// timeout before raising onFinishExercise.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;

        exerciseAudio.Stop();
    }
    #endregion
}
