/*
 * Runs one timed exercise round driven by the phone's accelerometer and reports it through the
 * inherited onDetectMove and onFinishExercise events. Start copies app info into PersistentData,
 * reads the stored difficulty, loads duration and star targets through SetupExercise and primes
 * the smoothing buffer. Once StartExercise sets isStartGame, each Update counts the time down.
 * When needScore is on, it also smooths the acceleration with FilterLowPass, differentiates it
 * twice and scores whenever the sampled speed leaves a fixed band. At zero time the round stops,
 * the finish event fires and points are cleared; with needScore off, a one-second Countdown timer
 * raises onDetectMove instead.
 */
using UnityEngine;

public class ExerciseDuoGameplay_5_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
{
    /// <summary>
    /// SetupExercise reads ageChild and exerciseList[idExercise] from this object, so it must be
    /// assigned before Start runs.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    public int difficulty;

    /// <summary>
    /// Holds the ten most recent raw readings that FilterLowPass averages; lowPassBuferPosIx is the
    /// slot the next reading overwrites, cycling 0 to 9.
    /// </summary>
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    float currentTime;
    public float oldAccelPos;
    /// <summary>
    /// Sets the seconds between threshold checks and curve keys. At 0.1 and 60 frames per second
    /// roughly every sixth frame is checked, and a speed spike between checks is never tested.
    /// </summary>
    public float samplePeriod = 0.1f;

    [Header("Audio")]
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
    public float thresholdUp;
    public float thresholdDown;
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
        // The stored difficulty for this exercise number replaces the Inspector value, and it is
        // read before SetupExercise so that call uses it.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so Countdown fires onDetectMove once per second from
        // one second after Start, whether or not the round has started.
        if (!needScore) InvokeRepeating("Countdown", 1.0f, 1.0f);
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Filling every slot with the Start reading makes the first averages equal that reading
        // instead of ramping up from zero vectors, which would appear as false speed.
        for (var i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    private void Update()
    {
        // Rebuilt every frame, even while stopped, from the invocation lists of both events; the
        // ?. passes null when an event has no handlers.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // minutes is a fraction, not whole minutes: 90 s left gives minutes 1.5 and seconds
            // 30. Float % keeps the sign of timeExercise, so seconds turns negative once the time
            // passes zero.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (seconds <= 0)
            {
                // Points are cleared after listeners hear of the finish, so GetPoints inside an
                // onFinishExercise handler returns the round's points.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                Vector3 lowPassFilterResultPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Speed is the change in filtered magnitude per second, e.g. 1.00 to 1.02 over a
                // 0.02 s frame gives 1.0; the acceleration below differentiates that speed the
                // same way.
                realSpeed = (lowPassFilterResultPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = lowPassFilterResultPos.magnitude;

                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // A sample outside the band from thresholdDown to thresholdUp scores when the
                    // one before was inside it, so a sustained movement scores once per crossing.
                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < 
                        thresholdDown;

                    // With thresholdDown -0.5 and thresholdUp 0.5, samples 0.2, 0.8, 0.9, 0.3,
                    // -0.7 score at 0.8 and at -0.7; 0.9 does not, because the flag was already
                    // set.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        counterPoints++;

                        GameUtilities.PlaySound.PlayOneShot(detectAudio, 1f);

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
        // A user whose age equals ageChild still gets the child settings; only older users get the
        // parent ones. The idExercise parameter hides the field of the same name.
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

                // Any difficulty other than 1 or 2, such as 0, 3 or a negative value, falls
                // through to level 3.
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
    /// Works as a moving average: the new reading replaces the oldest slot, then all ten are summed
    /// and divided by ten. With the buffer at length 1 along one axis, a reading of length 2 on
    /// that axis gives (9·1+2)/10 = 1.1.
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
    /// Raises onDetectMove only; it changes neither points nor time.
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
        // Can be negative after the round ends, since Update subtracts the frame's delta before it
        // checks for the finish.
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
        // Only the duration is restored. Points, isStartGame, the filter buffer and the sample
        // flag keep their values, so StartExercise is still needed to run again.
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
        exerciseAudio.Stop();
    }

    #endregion
}
