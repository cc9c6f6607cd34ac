/*
 * Runs a timed accelerometer round that counts movements. Start saves isIndividual and exerciseNum
 * into PersistentData, reads back the difficulty, applies duration and star thresholds through
 * SetupExercise and copies the duration for RestartExercise. Update does nothing but refresh
 * dDebug until StartExercise sets isStartGame. It then counts the clock down and, when needScore
 * is set, smooths acceleration with a ten-sample mean, derives speed and acceleration, keys curves
 * and scores every rising crossing of threshold with onDetectMove. When the clock runs out it
 * calls StopExercise, raises onFinishExercise and resets points.
 */
using LorbeNix;
using GameUtilities;
using UnityEngine;

public class ExerciseDuoGameplay_4_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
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

    public AnimationCurve realSpeedCurve;

    public AnimationCurve realAccelCurve;

    /// <summary>
    /// Seconds gathered toward the next sample; set back to zero when a sample fires, discarding
    /// any excess.
    /// </summary>
    private float currentTime;

    /// <summary>
    /// Holds the last filtered magnitude; from a start of 0, the first frame's realSpeed is the
    /// full magnitude divided by deltaTime.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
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

    [ReadOnly]
    public float auxTimeExercise;

    [ReadOnly]
    public float minutes;

    [ReadOnly]
    public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold;

    public bool oldFlagOverThreshold;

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

    /// <summary>
    /// Minimum gap in seconds between threshold checks and curve keys; the check runs on the first
    /// frame that reaches it.
    /// </summary>
    public float samplePeriod = 0.1f;

    private int lowPassBuferPosIx;

    [Header("Filter LOW - PASS")]
    private Vector3[] lowPassBuferPos = new Vector3[10];

    [TextArea(2, 20)]
    [Header("TEST --------------------- ")]
    public string dDebug;

    private void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;
        // Overwrites the Inspector difficulty; exerciseNum must be in range for
        // PersistentData.dualOutside.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so Countdown first fires onDetectMove after 3 s,
        // then every 3 s. This runs regardless of whether the round has started.
        if (!needScore) InvokeRepeating("Countdown", 3f, 3f);

        // Carga la dificultad seleccionada de los ejercicios y se asigna a las variables
        SetupExercise(idExercise, ageUser, difficulty);

        // Captured after SetupExercise so RestartExercise brings back the loaded duration.
        auxTimeExercise = timeExercise;

        // Starting every slot at the current reading avoids early averages biased toward zero.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    private void Update()
    {

        dDebug = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;

            minutes = timeExercise / 60;
            // Example: 61.5 s left gives minutes 1.025 and seconds 1.5.
            seconds = timeExercise % 60;

            // Because % keeps the sign of timeExercise, seconds falls to zero or below as the
            // clock does and the round closes.
            if (seconds <= 0)
            {
                // Points are cleared after onFinishExercise runs, so listeners calling GetPoints
                // at that moment read the round's points.
                StopExercise();

                if (onFinishExercise != null) onFinishExercise();
                ResetPoints();
            }

            if (needScore)
            {
                Vector3 position = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                // Speed is the frame-to-frame change of filtered magnitude over deltaTime, and
                // acceleration is the same for speed: 1.10 then 1.05 over 0.05 s gives realSpeed
                // -1.0.
                realSpeed = (position.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = position.magnitude;

                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;

                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // Tested on the raw magnitude, once per sample, not on the filtered value.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Scoring fires only on a change from below to above between samples; a
                    // reading that stays above counts once.
                    if (!oldFlagOverThreshold && flagOverThreshold == true)
                    {
                        Debug.Log("Contador");
                        counterPoints += 1;

                        PlaySound.PlayOneShot(detectAudio, 1f);
                        if (onDetectMove != null) onDetectMove();
                    }

                    // Updated on each sample whether or not a point was scored.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }

            }
        }
    }

    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        // The child table serves ages up to ageChild inclusive, the parent table all others.
        // Difficulty 1 and 2 map to level1 and level2, anything else to level3. Example: age 12
        // equal to ageChild 12 with difficulty 5 reads child.level3. The idExercise parameter
        // hides the field.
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

    // ================= FILTROS ===================== //
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        // Incrementar el array que guarda el último valor y reiniciarlo cada 10
        lowPassBuffer[index] = velocity;
        index += 1;

        // Returns the index to 0 after the last slot so the oldest reading is replaced next.
        if (index >= lowPassBuffer.Length)
            index = 0;

        // Promedio de los último valores registrados 
        Vector3 shooth = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            shooth += lowPassBuffer[i];
        }

        // Mean of every slot: nine y readings of 1 and a new y of 0 give y 0.9.
        return shooth / lowPassBuffer.Length;
    }

    /// <summary>
    /// Reached by name through InvokeRepeating in Start, so renaming it breaks the timer; it adds
    /// no points.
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

    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Returns seconds, as GetSeconds does, and changes nothing.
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
    /// Only the duration is restored; points and isStartGame keep their values, so call
    /// StartExercise to run again.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }

    /// <summary>
    /// exerciseAudio must be assigned, or Play throws before isStartGame becomes true.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        exerciseAudio.Play();
        isStartGame = true;
    }

    /// <summary>
    /// Timing and scoring stop from the next Update; a Countdown timer started in Start continues.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;
        exerciseAudio.Stop();
    }
}
