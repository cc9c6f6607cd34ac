/*
 * Controls a timed exercise round that scores device movement. In Start it stores exerciseNum and
 * isIndividual in PersistentData, takes the difficulty from PersistentData.dualInside and lets
 * SetupExercise fill in the duration and star thresholds from the setupExercise asset.
 * StartExercise sets isStartGame, and from then on Update counts down until the round ends with
 * StopExercise, onFinishExercise and a points reset. With needScore set, each frame feeds the
 * accelerometer through a ten-slot moving average to derive speed and acceleration. Every
 * samplePeriod it logs curves and scores a point plus onDetectMove on each rising edge of the raw
 * reading over threshold.
 */
using UnityEngine;
using GameUtilities;
using LorbeNix;
using UnityEngine.SceneManagement;

public class ExerciseDuoGameplay_1_DU_IN_ctrl : ExerciseDuoGameplay_ctrl
{

    /// <summary>
    /// Asset with per-exercise durations and star thresholds in child and parent tables of three
    /// levels; SetupExercise indexes it with idExercise.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;//Donde coloca la flag en el array
    public bool isIndividual;
    //flag individual o duo

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Replaced in Start by the PersistentData value before SetupExercise runs, so the inspector
    /// value is never used there.
    /// </summary>
    public int difficulty;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    private float currentTime;
    /// <summary>
    /// Filtered magnitude kept from the last frame for the realSpeed difference; the first frame
    /// differences against its serialized value.
    /// </summary>
    public float oldAccelPos;
    public float samplePeriod = 0.1f;        //Medir 10 veces por segundo

    #region Audio -----------------------------------------
    [Header("Audio")]
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;
    #endregion

    #region Variables de aceleracion ----------------------
    //Filter
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    /// <summary>
    /// Write position in the ten-slot buffer, advanced by FilterLowPass and wrapped from 9 to 0.
    /// </summary>
    private int lowPassBuferPosIx;

    //Variables 
    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;
    #endregion

    #region Time ------------------------------------------
    [Header("Time")]
    public float timeExercise;
    /// <summary>
    /// Holds the duration from SetupExercise so RestartExercise can put timeExercise back after it
    /// has counted down.
    /// </summary>
    [ReadOnly] public float auxTimeExercise;
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;
    #endregion

    [Header("Threshold")]
    public bool flagOverThreshold;
    public bool oldFlagOverThreshold;
    /// <summary>
    /// Tested against the raw Input.acceleration magnitude, which includes gravity and is about 1
    /// while the device lies still.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    #region State Exercise --------------------------------
    [Header("State Exercise")]
    public int counterPoints;
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    public bool needScore;
    public bool isDuoExercise;
    public bool edgeRising;
    public bool isStartGame;
    #endregion

    //Test
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;


    void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;
        // Has to precede SetupExercise, which chooses the level from this value.
        difficulty = PersistentData.dualInside[exerciseNum];
        // Without score no move is detected, so Countdown raises onDetectMove every three seconds
        // after a two second delay instead.
        if (!needScore) InvokeRepeating("Countdown", 2.0f, 3f);
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        //Inicializo los valores del vector 
        for (int x = 0; x < lowPassBuferPos.Length; ++x)
        {
            // Seeding all slots with the current reading stops the first averages from starting
            // near zero.
            lowPassBuferPos[x] = Input.acceleration;
        }
    }

    void Update()
    {
        // Refreshed each frame with both events' subscriber lists for the inspector; an event with
        // no subscribers passes null.
        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            #region Contador de tiempo
            timeExercise -= Time.deltaTime;

            minutes = timeExercise / 60.0f;
            seconds = timeExercise % 60.0f;

            // Below one minute seconds equals timeExercise, so the round ends on the first frame
            // at zero or below, e.g. 0.01 minus a 0.02 frame is -0.01.
            if (seconds <= 0)
            {
                // Points are reset after onFinishExercise runs, so a listener calling GetPoints
                // there gets the round's points.
                StopExercise();

                if (onFinishExercise != null)
                    onFinishExercise();
                ResetPoints();
            }
            #endregion

            if (needScore)
            {
                #region Calculos y limpieza de la aceleracion
                Vector3 accelcl = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                // Change of smoothed magnitude per second, e.g. 1.00 to 1.02 over a 0.02 s frame
                // gives 1.0; realAccel repeats this on realSpeed.
                realSpeed = (accelcl.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = accelcl.magnitude;
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;
                #endregion

                currentTime = currentTime + Time.deltaTime;
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));
                    // Uses the raw reading rather than the averaged one, so short spikes still
                    // cross the threshold.
                    flagOverThreshold = (Input.acceleration.magnitude > threshold);

                    // Scores only on a below-to-above change, so staying above counts once;
                    // threshold 1.1 with samples 0.9, 1.3, 1.4, 0.8, 1.2 gives two points.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        //Detector de rising edge, guardar el flanco de subida, me dice cuando la aceleracion supero el umbral
                        Debug.Log("Contador");
                        counterPoints++;                       
                        // Plays the detect clip at volume 0.5 without a mixer group.
                        PlaySound.PlayOneShot(detectAudio, 0.5f);
                        if (onDetectMove != null)
                            onDetectMove();
                    }
                    oldFlagOverThreshold = flagOverThreshold;
                    // Zeroing rather than subtracting samplePeriod discards overshoot, so samples
                    // are at least samplePeriod apart.
                    currentTime = 0;
                }
            }
        }
    }

    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        // Ages up to and including ageChild read the child table, older ones the parent table;
        // difficulty 1 or 2 picks that level, anything else level3.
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

    #region Metodos de input y generales

    /// <summary>
    /// Stores the vector at index, moves index on with wraparound, and returns the average of the
    /// ten slots, so one new frame shifts the result by a tenth of its change.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }

        Vector3 outVelocity = Vector3.zero;

        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            outVelocity = outVelocity + lowPassBuffer[i];
        }

        return outVelocity / lowPassBuffer.Length;
    }

    /// <summary>
    /// Invoked by name through InvokeRepeating, so a rename stops it without error; it runs even
    /// before StartExercise.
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
    #endregion

    #region Getters-Overrides ---------------------------------------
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

    /// <summary>
    /// Puts back only the duration; points and isStartGame stay as they were, so StartExercise must
    /// still be called.
    /// </summary>
    public override void RestartExercise()
    {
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
