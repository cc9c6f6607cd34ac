/*
 * Turns accelerometer readings into a repetition count for a timed exercise of the dualOutside set
 * and exposes the count, time and star thresholds through the ExerciseDuoGameplay_ctrl overrides.
 * Start takes the difficulty from PersistentData, fills duration and stars via SetupExercise from
 * the ExerciseSetup_scrObj asset and seeds the smoothing buffer. StartExercise starts two audio
 * sources and sets isStartGame, after which Update runs the countdown and, when needScore is set,
 * checks the raw magnitude against threshold every samplePeriod. A rising crossing adds a point
 * and raises onDetectMove. At timeout both sources stop, onFinishExercise fires, and then the
 * points are cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUtilities;
using LorbeNix;
using UnityEngine.Audio;

public class ExerciseDuoGameplay_1_DU_OUT_ctrl : ExerciseDuoGameplay_ctrl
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
    /// Plots filled once per sample at Time.time: raw magnitude, plus speed and acceleration of the
    /// smoothed magnitude.
    /// </summary>
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    /// <summary>
    /// Time gathered toward the next sample; set back to 0 on each sample, so any excess over
    /// samplePeriod is lost.
    /// </summary>
    float currentTime;    
    /// <summary>
    /// The threshold check and plot keys happen no more than once per period, roughly every sixth
    /// or seventh frame at 0.1 s and 60 frames per second.
    /// </summary>
    public float samplePeriod = 0.1f;
    [Header("Filter LOW - PASS")]
    Vector3[] lowPassBuferPos = new Vector3[10];
    /// <summary>
    /// Previous frame's smoothed magnitude; starting at 0 makes the first scored frame show a
    /// spike, e.g. magnitude 1.0 in a 0.02 s frame gives realSpeed 50.
    /// </summary>
    public float oldAccelPos;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    /// <summary>
    /// Second looping source, started in StartExercise and stopped in StopExercise together with
    /// exerciseAudio.
    /// </summary>
    public AudioSource karateAudio;
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly] public float realSpeed;
    /// <summary>
    /// Last frame's realSpeed, differenced into realAccel; the rates serve only the plots, not the
    /// counting.
    /// </summary>
    [ReadOnly] public float oldSpeed;
    [ReadOnly] public float realAccel;

    [Header("Time")]
    public float timeExercise;
    /// <summary>
    /// Holds the duration loaded in Start so RestartExercise can reset the countdown to it.
    /// </summary>
    [ReadOnly] public float auxTimeExercise;
    /// <summary>
    /// Updated from timeExercise every running frame; minutes keeps its fraction, e.g. 130 s left
    /// gives minutes 2.167 and seconds 10.
    /// </summary>
    [ReadOnly] public float minutes;
    [ReadOnly] public float seconds;

    [Header("Threshold")]
    public bool flagOverThreshold;
    /// <summary>
    /// Previous sample's flag; a point requires it false while the new flagOverThreshold is true.
    /// </summary>
    public bool oldFlagOverThreshold;

    /// <summary>
    /// Checked against the unfiltered Input.acceleration magnitude, measured in g by Unity, so
    /// about 1 at rest.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int counterPoints;
    /// <summary>
    /// Star thresholds loaded by SetupExercise and handed out through the getters; they are not
    /// compared with counterPoints in this class.
    /// </summary>
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    /// <summary>
    /// False skips every sensor step in Update and makes Start schedule Countdown; the countdown
    /// still runs.
    /// </summary>
    public bool needScore;
    public bool isDuoExercise;
    public bool edgeRising;
    /// <summary>
    /// Set by StartExercise and cleared by StopExercise; Update does nothing but refresh dDebug
    /// while it is false.
    /// </summary>
    public bool isStartGame;
    /// <summary>
    /// Write position in lowPassBuferPos for FilterLowPass, wrapping to 0 after slot 9.
    /// </summary>
    int lowPassBuferPosIx = 0;
    /// <summary>
    /// dDebug shows, rebuilt every frame, the handlers subscribed to both events.
    /// </summary>
    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    void Start()
    {
        // Stores which exercise is running in the static PersistentData before looking up its
        // difficulty.
        PersistentData.isIndividual = isIndividual;
        PersistentData.exerciseNum = exerciseNum;

        // Overrides the inspector difficulty and has to happen before SetupExercise uses it.
        difficulty = PersistentData.dualOutside[exerciseNum];

        // Without score no move is detected, so onDetectMove is raised once per second starting
        // after 1 s instead.
        if (!needScore) InvokeRepeating("Countdown", 1.0f, 1.0f);

        // Has to precede the copy into auxTimeExercise so that the loaded duration, not the
        // inspector one, is saved.
        SetupExercise(idExercise, ageUser, difficulty);
        auxTimeExercise = timeExercise;

        // Seeding all slots with the current reading keeps the first averages from being dragged
        // toward zero.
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
            // Because C# % keeps the sign of timeExercise, seconds becomes negative once the time
            // runs past zero, which fires the timeout below.
            seconds = timeExercise % 60;

            //time out
            if (seconds <= 0.0f)
            {
                // Clearing the points after raising onFinishExercise means finish handlers read
                // the round's points.
                StopExercise();
                if (onFinishExercise != null)
                    onFinishExercise();
                ResetPoints();
            }

            // This block still runs in the frame where the timeout fired, since isStartGame was
            // tested earlier.
            if (needScore) //has points
            {
                // Averages the readings of the last 10 scored frames; only the magnitude of the
                // result is used.
                Vector3 accellmtrPos = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
                // Change of smoothed magnitude per second, e.g. 1.00 to 0.98 in a 0.02 s frame
                // gives realSpeed -1.
                realSpeed = (accellmtrPos.magnitude - oldAccelPos) / Time.deltaTime;
                oldAccelPos = accellmtrPos.magnitude;
                // Difference of realSpeed against its previous value, taken before oldSpeed is
                // replaced.
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
                oldSpeed = realSpeed;

                currentTime += Time.deltaTime;
                // Sampling below happens at most once per samplePeriod.
                if (currentTime >= samplePeriod)
                {
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    // Counting reads the raw magnitude, not the filtered one.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;
                    //contador
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        // A point needs a crossing from at or below threshold to above it: with
                        // threshold 1.5, samples 1.2, 1.7, 1.9, 1.4, 1.6 score two points, at 1.7
                        // and 1.6.
                        counterPoints++;
                        // Plays detectAudio through effectAudioGroup at full volume.
                        PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1.0f);
                        if (onDetectMove != null)
                            onDetectMove();
                    }

                    // Saved every sample, so staying above threshold never scores again until a
                    // sample falls back.
                    oldFlagOverThreshold = flagOverThreshold;
                    currentTime = 0;
                }
            }
        }
    }

    /// <summary>
    /// Age at or below setupExercise.ageChild selects the child profile, otherwise the parent
    /// profile. Difficulty 1 or 2 selects level1 or level2, and every other value, such as 0 or 4,
    /// selects level3. Only the duration and the three star thresholds change, and idExercise must
    /// index a valid entry of exerciseList.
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
    /// Ring-buffer average: writes the vector at index, moves index on and wraps it, then returns
    /// the mean of all slots, e.g. nine slots of (1,0,0) and a new (0,0,0) give (0.9,0,0).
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
    /// Triggered by name via InvokeRepeating in Start, so a rename silently stops it; it ignores
    /// isStartGame and StopExercise does not cancel it.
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
    /// Raw time left, which can be a little negative after timeout.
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
    /// Resets the duration only; points stay and isStartGame stays false until StartExercise runs.
    /// </summary>
    public override void RestartExercise()
    {
        timeExercise = auxTimeExercise;
    }
    /// <summary>
    /// Starts both looping sources; the timer and the points are left as they are.
    /// </summary>
    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");

        exerciseAudio.Play();
        karateAudio.Play();

        isStartGame = true;
    }
    /// <summary>
    /// Clearing isStartGame stops the timer and scoring from the next frame; Update calls this at
    /// timeout ahead of onFinishExercise.
    /// </summary>
    public override void StopExercise()
    {
        isStartGame = false;

        karateAudio.Stop();
        exerciseAudio.Stop();
    }
    #endregion
}
