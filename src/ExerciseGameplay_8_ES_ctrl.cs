/*
 * Manages an accelerometer exercise with a countdown timer and movement scoring. Start pulls the
 * duration and star scores for the user's age band and difficulty from the setup asset, prefills a
 * ten-reading average buffer and schedules Countdown every second. While isStartGame is set by
 * StartExercise, Update runs the timer down and, at zero, calls StopExercise before raising
 * onFinishExercise. If needScore is set, Update also smooths the readings, computes speed and
 * acceleration of the magnitude, and every samplePeriod seconds records curve keys and adds a
 * point when the speed first moves outside the threshold band. The base-class overrides report
 * timer, points and star values to callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGameplay_8_ES_ctrl : ExerciseGameplay_ctrl
{

    /// <summary>
    /// Read by SetupExercise during Start, so it needs to be assigned before then.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header ("Info Exercise")]
    public int                      idExercise;
    public int                      ageUser;
    public int                      difficulty;


    [Header("Graphics Accelerometer")]
    public AnimationCurve           acellmtrPosCurve;
    public AnimationCurve           realSpeedCurve;
    public AnimationCurve           realAccelCurve;
    /// <summary>
    /// Accumulates frame time between samples; zeroed after each sample.
    /// </summary>
    float                           currentTime;
    /// <summary>
    /// Filtered magnitude from the previous frame. Its starting value (0 unless set in the
    /// inspector) makes the first scored frame's speed the step from that value.
    /// </summary>
    public float                    oldAccelPos;

    [Header("Audio")]
    public AudioSource              exerciseAudio;
    
    [Header("Variables Acceleration")]
    [ReadOnly]
    public float                    realSpeed;
    [ReadOnly]
    public float                    oldSpeed;
    [ReadOnly]
    public float                    realAccel;

    [Header("Time")]
    public float                    timeExercise;
    /// <summary>
    /// Captured in Start from the configured duration so RestartExercise can reset the timer.
    /// </summary>
    [ReadOnly]
    public float                    auxTimeExercise;
    [ReadOnly]
    public float                    minutes;
    [ReadOnly]
    public float                    seconds;

    [Header("Threshold")]
    public bool                     flagOverThreshold;
    public bool                     oldFlagOverThreshold;
    public float                    thresholdUp;
    public float                    thresholdDown;
    public float                    thresholdAcce;

    [Header ("State Exercise")]
    public int                      counterPoints;
    public float                    firstStar;
    public float                    secondStar;
    public float                    thirdStar;
    public bool                     needScore;
    public bool                     isDuoExercise;
    public bool                     edgeRising;
    public bool                     isStartGame;
    public float                    samplePeriod = 0.1f; // Periodo para la gráfica en segundos

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string                   dDebug; // log test delegates - ojo

    [Header("Filter LOW - PASS")]
    Vector3[]                   lowPassBuferPos = new Vector3[10]; // lowpass buffer for speed filtering
    int                         lowPassBuferPosIx = 0;


    void Start()
    {
        // Must come before the auxTimeExercise copy so the restore value is the configured
        // duration.
        SetupExercise(idExercise, ageUser, difficulty);
        // Calls Countdown by name after 1 s and every 1 s afterwards, whether or not the exercise
        // is running. A rename of Countdown is not caught by the compiler.
        InvokeRepeating("Countdown", 1, 1);
        auxTimeExercise = timeExercise;

        // Prefilling avoids averages that start near zero while the buffer fills.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

	void Update ()
    {
        // Updated each frame, even before the start, from the subscriber lists; an empty delegate
        // passes null.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // Fractional minutes: 45 s left gives minutes 0.75 and seconds 15.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (timeExercise <= 0)
            {
                // isStartGame is cleared before the event, so the event is raised only once; this
                // frame's scoring still runs.
                StopExercise();

                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
            }

            if (needScore)
            {
                // The ref index keeps the buffer position on the component across frames.
                Vector3 accPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                realSpeed = (accPos.magnitude - oldAccelPos) / Time.deltaTime;  // velocidad de la aceleracion
                oldAccelPos = accPos.magnitude;                                 // guardamos la antigua accleracion

                // Per-second change of realSpeed from the previous frame.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;            // aceleración de los cambios de velocidad
                oldSpeed = realSpeed;                                           // Guardamos el antiguo cambio de velocidad

                currentTime += Time.deltaTime;

                // The curves and scoring run once about every samplePeriod seconds, testing only
                // the latest frame's speed.
                if (currentTime >= samplePeriod) 
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    Debug.Log(realSpeed);


                    // With thresholdUp 2, samples 2.5, 2.8, 1.0, 2.1 give flags T, T, F, T, which
                    // scores two points, at 2.5 and 2.1.
                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown; // si la velocidad se pasa del umbral

                    if (flagOverThreshold && !oldFlagOverThreshold)
                    {
                        counterPoints++;
                        // The same delegate is raised every second by Countdown, so subscribers
                        // get both moves and ticks.
                        if (onDetectMove != null) onDetectMove();
                    }

                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
	}

    
    /// <summary>
    /// At or below setupExercise.ageChild the child data is used, and above it the parent data.
    /// Difficulty 1 or 2 chooses level1 or level2, and any other number chooses level3. The
    /// idExercise parameter hides the field and must be a valid exerciseList index.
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

   
    //LowPassFilter
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        // Replaces the oldest reading, moves the index with wrap-around (9 to 0 for ten slots) and
        // returns the average of every slot.
        lowPassBuffer[index] = velocity;
        index = index + 1;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }
        Vector3 filteredVelocity = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; ++i)
        {
            filteredVelocity += lowPassBuffer[i];
        }
        return (filteredVelocity / (float)lowPassBuffer.Length);
    }

    //LLamar al invoke para el conteo en el Ejercicio de Salto
    public void Countdown()
    {
        // Called once per second by the schedule from Start; it does nothing without subscribers.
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
        // Loads a scene by name; the scene must be included in the build.
        Application.LoadLevel("ExerciseJump");
    }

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

    public override int GetPoints() {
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

    /// <summary>
    /// Resets the remaining time to the configured duration and clears the points. Curves, speeds,
    /// filter state and isStartGame are untouched, so after the timer runs out, StartExercise is
    /// needed again.
    /// </summary>
    public override void RestartExercise()
    { 
        timeExercise = auxTimeExercise; 
        counterPoints = 0;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // exerciseAudio must be assigned; the timer starts on the next Update.
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise() {
        isStartGame = false;
        exerciseAudio.Stop();
    }
        
}
