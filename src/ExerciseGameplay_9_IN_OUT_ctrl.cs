/*
 * Runs a timed motion exercise driven by the device accelerometer. Start writes the individual
 * flag and exercise number into PersistentData, reads the difficulty back from
 * PersistentData.individualOutside, loads the duration and star thresholds from the setup asset,
 * and fills a ten-sample averaging buffer. Once StartExercise sets isStartGame, Update counts the
 * time down and, when needScore is set, derives speed and acceleration from the filtered signal,
 * records graph curves every samplePeriod, and scores a point each time the raw acceleration
 * magnitude rises above threshold. When time runs out it stops the audio and raises
 * onFinishExercise.
 */
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.UI;

public class ExerciseGameplay_9_IN_OUT_ctrl : ExerciseGameplay_ctrl
{
    public ExerciseSetup_scrObj setupExercise;

    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    public int difficulty; // 1-facil, 2-mediano, 3-dificil

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Seconds between samples; with 0.1 each curve gets about ten keys per second.
    /// </summary>
    public float samplePeriod = 0.1f;
    private float currentTime;

    //EXPORT GRAPH
    public float oldAccelPos;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioSource vacuumAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;

    [Header("Time")]
    public float timeExercise; // per second
    /// <summary>
    /// Copy of the starting duration that RestartExercise restores.
    /// </summary>
    [ReadOnly] public float auxTimeExercise;
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;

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

    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    int lowPassBuferPosIx;

    [TextArea(2, 20)]
    [Header("TEST --------------------- ")]
    public string dDebug;

    private void Start()
    {
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;

        // Overrides the inspector difficulty, so SetupExercise always uses the stored value.
        difficulty = PersistentData.individualOutside[exerciseNum];

        SetupExercise(idExercise, ageUser, difficulty);

        auxTimeExercise = timeExercise;

        // Fills every slot with the current reading so the first averages aren't pulled toward
        // zero.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    private void Update()
    {
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;

            // Not floored: 90 s left gives minutes 1.5 and seconds 30.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            if (timeExercise <= 0)
            {
                // StopExercise clears isStartGame, so this branch and the event run once per run.
                StopExercise();
                if (onFinishExercise != null) onFinishExercise();
            }

            if (needScore)
            {
                Vector3 vector = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                // Rate of change of the filtered magnitude: going from 1.0 to 1.2 over 0.02 s
                // gives 10.
                realSpeed = (vector.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = vector.magnitude;
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                if (currentTime >= samplePeriod)
                {
                    // The curves and the threshold test use the raw magnitude, while speed and
                    // acceleration use the filtered one.
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    // Rising edge: with threshold 1.2, samples 0.8, 1.3, 1.4, 0.9, 1.5 score two
                    // points, since a reading held above the threshold counts once.
                    if (oldFlagOverThreshold == false && flagOverThreshold == true)
                    {
                        Debug.Log("Contador");
                        counterPoints++;
                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1);

                        if (onDetectMove != null) onDetectMove();
                    }

                    oldFlagOverThreshold = flagOverThreshold;

                    // Resetting to zero drops any overshoot, so samples drift slightly later than
                    // exact multiples of samplePeriod.
                    currentTime = 0;
                }
            }
        }
    }

    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        // Ages up to and including ageChild use the child table; older ages use the parent table.
        if (age <= setupExercise.ageChild)
        {
            //Child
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
                // Any difficulty other than 1 or 2, including 0, falls back to level 3.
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
    /// Moving average: it stores the new reading at index, advances index and wraps it to 0 at the
    /// end, then returns the mean of all slots.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;
        if (index >= lowPassBuffer.Length)
            index = 0;

        Vector3 ret = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
            ret += lowPassBuffer[i];

        // With ten slots, one reading of 2 among nine of 1 averages to 1.1.
        return ret / lowPassBuffer.Length;
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    public void ReloadScene()
    {
        // Loads the "ExerciseJump" scene by name.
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

    public override int GetPoints()
    {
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
    /// Restores the time and clears the points; flags and the filter keep their values.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
        counterPoints = 0;
    }

    /// <summary>
    /// Setting isStartGame is what starts the countdown and scoring in Update.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");

        vacuumAudio.Play();
        exerciseAudio.Play();

        isStartGame = true;
    }

    public override void StopExercise()
    {
        vacuumAudio.Stop();
        exerciseAudio.Stop();

        isStartGame = false;
    }
}
