/*
 * Runs a timed accelerometer exercise. Start loads the duration and star thresholds from the setup
 * asset for the user's age and difficulty, fills a ten-sample moving-average buffer and schedules
 * Countdown every 3 seconds. Once StartExercise sets isStartGame, each Update counts the timer
 * down; at zero it calls StopExercise and then raises onFinishExercise. When needScore is set,
 * Update also smooths the acceleration, turns its magnitude into speed and acceleration, and every
 * samplePeriod seconds logs these to three curves and scores a point each time the speed newly
 * leaves the threshold band. The overridden getters expose this state through the
 * ExerciseGameplay_ctrl base.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGameplay_2_ES_ctrl : ExerciseGameplay_ctrl
{

    /// <summary>
    /// Source of durations and star scores. SetupExercise reads it in Start, so it must be assigned
    /// before the component starts.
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
    /// Seconds gathered since the last curve sample; set back to zero after each sample.
    /// </summary>
    float                           currentTime;
    /// <summary>
    /// Filtered magnitude from the previous frame, used to take the difference for realSpeed. It
    /// starts at its inspector value (0 by default), so the first scored frame measures the step
    /// from that value.
    /// </summary>
    public float                    oldAccelPos;

    [Header("Audio")]
    public AudioSource              exerciseAudio;
    
    [ReadOnly]
    [Header("Variables Acceleration")]
    public float                    realSpeed;
    [ReadOnly]
    public float                    oldSpeed;
    [ReadOnly]
    public float                    realAccel;

    [Header("Time")]
    public float                    timeExercise;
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
    public float samplePeriod = 0.1f; // Periodo para la gráfica en segundos

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string                   dDebug; // log test delegates - ojo

    [Header("Filter LOW - PASS")]
    Vector3[]                   lowPassBuferPos = new Vector3[10]; // lowpass buffer for speed filtering
    int                         lowPassBuferPosIx = 0;


    void Start()
    {
        // SetupExercise must run before auxTimeExercise is copied; otherwise the restore value
        // would be the inspector duration instead of the configured one.
        SetupExercise(idExercise, ageUser, difficulty);
        // Calls Countdown by name after 3 s and then every 3 s for the life of the component,
        // whether or not the exercise has started. Renaming Countdown breaks this without a
        // compile error.
        InvokeRepeating("Countdown", 3, 3);
        auxTimeExercise = timeExercise;

        // Filling every slot with the current reading keeps the first averages from being pulled
        // toward zero by an empty buffer.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

	void Update ()
    {
        // Runs every frame, even before the exercise starts.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        // The null-conditional passes null when a delegate has no subscribers. The text is rebuilt
        // each frame, not carried over.
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // minutes is not rounded down: 90 s left gives minutes 1.5 and seconds 30.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (timeExercise <= 0)
            {
                // StopExercise clears isStartGame first, so the finish event fires once. The
                // scoring block below still runs for this last frame.
                StopExercise();

                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
            }

            if (needScore)
            {
                // Passed by ref so the filter moves the buffer index stored on this component.
                Vector3 accPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                realSpeed = (accPos.magnitude - oldAccelPos) / Time.deltaTime;  // velocidad de la aceleracion
                oldAccelPos = accPos.magnitude;                                 // guardamos la antigua accleracion

                // Second difference: the change of realSpeed per second between consecutive
                // frames.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;            // aceleración de los cambios de velocidad
                oldSpeed = realSpeed;                                           // Guardamos el antiguo cambio de velocidad

                currentTime += Time.deltaTime;

                // Curves and scoring run about every samplePeriod seconds, not every frame. The
                // threshold test uses the latest frame's speed, not an average over the period.
                if (currentTime >= samplePeriod) 
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    Debug.Log(realSpeed);

                  

                    // Example with thresholdUp 3: sampled speeds 0.2, 3.5, 4.0, 0.1, 3.2 give
                    // flags F, T, T, F, T, which scores two points, at 3.5 and 3.2.
                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown; // si la velocidad se pasa del umbral

                    if (flagOverThreshold && !oldFlagOverThreshold)
                    {
                        counterPoints++;
                        // Countdown also raises onDetectMove, so subscribers receive both detected
                        // moves and timer ticks through the same delegate.
                        if (onDetectMove != null) onDetectMove();
                    }

                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
	}

    
    /// <summary>
    /// An age at or below setupExercise.ageChild selects the child table; any higher age selects
    /// the parent table. Difficulty 1 and 2 pick level1 and level2, and every other value, such as
    /// 0 or 5, falls to level3. The idExercise parameter hides the field and indexes exerciseList
    /// directly, so it must be a valid index.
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
        // Overwrites the oldest slot and moves the index forward with wrap-around (index 9 becomes
        // 0 in a ten-slot buffer), then returns the mean of all slots.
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
        // Runs on the InvokeRepeating schedule set in Start and does nothing while no one is
        // subscribed.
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
        // Loads the scene by name, so that name must be included in the build.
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
    /// Restores the time and clears the points; curves, speeds and the filter buffer are kept.
    /// </summary>
    public override void RestartExercise()
    { 
        // isStartGame is left as it is, so after the timer has run out StartExercise is still
        // needed to resume counting and scoring.
        timeExercise = auxTimeExercise; 
        counterPoints = 0;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // exerciseAudio must be assigned. The timer starts counting on the next Update after
        // isStartGame is set.
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise() {
        isStartGame = false;
        exerciseAudio.Stop();
    }
        
}
