/*
 * Controls a timed exercise driven by the device accelerometer. Start reads the duration and star
 * scores for the user's age group and difficulty from the setup asset, fills a ten-slot averaging
 * buffer and schedules Countdown to raise onDetectMove every 3 seconds. After StartExercise,
 * Update lowers timeExercise each frame and, when it reaches zero, stops the exercise and raises
 * onFinishExercise. With needScore on, each frame also derives speed and acceleration from the
 * smoothed magnitude, and every samplePeriod seconds these are logged to curves and a point is
 * scored on each new crossing out of the threshold band. The overrides hand this state to the base
 * class's callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGameplay_5_ES_ctrl : ExerciseGameplay_ctrl
{

    /// <summary>
    /// Must be assigned before Start, because SetupExercise reads from it there.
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
    /// Time since the last sample, reset after each one.
    /// </summary>
    float                           currentTime;
    /// <summary>
    /// Previous frame's filtered magnitude. It begins at the inspector value (0 by default), so the
    /// first scored frame sees a step from that value.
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
    /// Set from timeExercise in Start, after SetupExercise, and used to restore the timer on
    /// restart.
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
    public float samplePeriod = 0.1f; // Periodo para la gráfica en segundos

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string                   dDebug; // log test delegates - ojo

    [Header("Filter LOW - PASS")]
    Vector3[]                   lowPassBuferPos = new Vector3[10]; // lowpass buffer for speed filtering
    int                         lowPassBuferPosIx = 0;


    void Start()
    {
        // Runs first so that auxTimeExercise, copied next, holds the configured duration and not
        // the inspector value.
        SetupExercise(idExercise, ageUser, difficulty);
        // First call after 3 s, then every 3 s until the component is destroyed, independent of
        // isStartGame. The call goes by method name, so renaming Countdown silently stops it.
        InvokeRepeating("Countdown", 3, 3);
        auxTimeExercise = timeExercise;

        // Seeding the buffer with the current reading avoids a ramp up from zero in the first
        // averages.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

	void Update ()
    {
        // Rebuilt every frame, before the isStartGame check, from both delegates' invocation
        // lists; a delegate with no subscribers contributes null.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // These are not whole units: 75 s left gives minutes 1.25 and seconds 15.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (timeExercise <= 0)
            {
                // Clearing isStartGame here stops later frames from reaching this branch, so
                // onFinishExercise fires once; scoring still runs once more in this frame.
                StopExercise();

                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
            }

            if (needScore)
            {
                // The index is passed by ref so the filter's position persists on this component
                // between frames.
                Vector3 accPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                realSpeed = (accPos.magnitude - oldAccelPos) / Time.deltaTime;  // velocidad de la aceleracion
                oldAccelPos = accPos.magnitude;                                 // guardamos la antigua accleracion

                // realAccel is the per-second change of realSpeed between consecutive frames.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;            // aceleración de los cambios de velocidad
                oldSpeed = realSpeed;                                           // Guardamos el antiguo cambio de velocidad

                currentTime += Time.deltaTime;

                // Sampling gate: the curves and threshold test run roughly every samplePeriod
                // seconds, using only the current frame's speed.
                if (currentTime >= samplePeriod) 
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    Debug.Log(realSpeed);

                  

                    // With thresholdDown -3, samples -1, -4, -5, 0, -3.5 give flags F, T, T, F, T:
                    // two points, at -4 and -3.5.
                    flagOverThreshold = realSpeed > thresholdUp || realSpeed < thresholdDown; // si la velocidad se pasa del umbral

                    if (flagOverThreshold && !oldFlagOverThreshold)
                    {
                        counterPoints++;
                        // Countdown fires the same delegate on its timer, so subscribers cannot
                        // tell a detected move from a tick.
                        if (onDetectMove != null) onDetectMove();
                    }

                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
	}

    
    /// <summary>
    /// Ages up to and including setupExercise.ageChild use the child data and older ages use the
    /// parent data. Difficulty 1 maps to level1, 2 to level2, and any other value to level3. The
    /// idExercise argument, not the field, indexes exerciseList and must be in range.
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
        // Stores the new reading over the oldest one and moves the index forward, wrapping from 9
        // back to 0 for ten slots, then averages all slots.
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
        // Invoked by the repeating schedule from Start; with no subscribers it does nothing.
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
    /// The remaining time and the points are reset; graphs and filter state are kept.
    /// </summary>
    public override void RestartExercise()
    { 
        // The existing isStartGame value stays, so once the timer has expired, StartExercise must
        // be called again before counting resumes.
        timeExercise = auxTimeExercise; 
        counterPoints = 0;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // Needs exerciseAudio assigned; the countdown begins on the following Update.
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise() {
        isStartGame = false;
        exerciseAudio.Stop();
    }
        
}
