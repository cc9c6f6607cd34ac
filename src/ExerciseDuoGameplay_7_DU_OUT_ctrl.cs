/*
 * Runs a timed accelerometer exercise round and reports it through the inherited onDetectMove and
 * onFinishExercise events. Start records app info in PersistentData, pulls the saved difficulty,
 * loads duration and star targets through SetupExercise and seeds the smoothing buffer. After
 * StartExercise, Update counts the time down. When needScore is set, it also logs smoothed speed,
 * acceleration and raw magnitude on curves, and it scores one point for each rising edge of the
 * raw magnitude above threshold, with a detection sound routed through a mixer group. When time is
 * up the round stops, the finish event fires and points reset.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ExerciseDuoGameplay_7_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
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
    /// Stores ten recent raw readings averaged by FilterLowPass; lowPassBuferPosIx holds the next
    /// slot to overwrite, cycling through 0 to 9.
    /// </summary>
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    float currentTime;
    public float oldAccelPos;
    public float samplePeriod = 0.1f;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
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
    /// Tested against the unfiltered Input.acceleration magnitude at each sample, not against
    /// realSpeed.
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
        // The difficulty saved for this exercise number replaces the Inspector value and must be
        // read before SetupExercise uses it.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so this sends onDetectMove every second from one
        // second after Start, including while the round is stopped.
        if (!needScore) InvokeRepeating("Countdown", 1.0f,1.0f);
        SetupExercise(idExercise,ageUser,difficulty);
        auxTimeExercise = timeExercise;

        // Starting every slot at the current reading makes the average begin there instead of
        // rising from zero, which would otherwise look like movement.
        for (var i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    private void Update()
    {
        // Refreshed on every frame, round running or not, from the invocation lists of both
        // events; an event without handlers passes null.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // minutes keeps its fraction, so 30 s left gives 0.5. seconds follows the sign of
            // timeExercise under float %, so it reaches zero or below when the time runs out.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (seconds <= 0)
            {
                // Score is cleared after the finish event, so listeners see the round's points.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                Vector3 lowPassFilterResultPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // These derived values go only to the curves. Filtered magnitude moving from 1.05
                // to 1.03 in 0.02 s gives a speed of -1.0.
                realSpeed = (lowPassFilterResultPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = lowPassFilterResultPos.magnitude;

                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                // The check runs once per samplePeriod of summed frame time; resetting to zero
                // discards the overshoot, and readings between checks are never compared with
                // threshold.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // With threshold 1.2, samples 1.0, 1.3, 1.4, 1.1, 1.5 score at 1.3 and 1.5;
                    // 1.4 does not, because the previous sample was already above.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints++;

                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1f);

                        // The point is counted before the event, so handlers reading GetPoints get
                        // the updated total.
                        if (onDetectMove != null) onDetectMove();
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
        // Users up to and including ageChild get child values and older users get parent values;
        // the idExercise parameter hides the field of that name.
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

                // Every difficulty except 1 and 2 lands here, so 0, 3 or a negative value all load
                // level 3.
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
    /// The new reading replaces the oldest of the ten and the result is their mean: with nine
    /// readings of length 1 and one of length 2 along the same axis, the output has length 1.1.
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
    /// Repeats from Start only when needScore is off, and its single effect is to raise
    /// onDetectMove.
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
        // Only timeExercise is restored; points, the threshold flag, the filter and isStartGame
        // are untouched, so StartExercise must follow to run again.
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
        // Once isStartGame is false, later frames skip both timing and scoring, while the
        // Countdown timer from Start keeps firing.
        exerciseAudio.Stop();
    }

    #endregion
}
