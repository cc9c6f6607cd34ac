/*
 * Times one accelerometer exercise and scores detected movements, with DetecButton as a manual way
 * to signal a detection. StartExercise chooses the duration and music from currentExerciseColl
 * before Update starts its countdown. Every frame, the acceleration passes through a ten-sample
 * moving average that feeds realSpeed and realAccel. Every samplePeriod seconds it adds curve keys
 * and checks the raw magnitude against the exercise threshold, scoring on each upward crossing
 * with a cue and onDetectMove. At timeout, onFinishExercise runs and then StopExercise zeroes the
 * score and stops the music.
 */
using UnityEngine;
using LorbeNix;
using GameUtilities;

public class ExerciseGameplay_4_COL_ctrl : ExerciseCollabGameplay_ctrl
{

    [Header("Filter LOW - PASS")]
    private Vector3[] lowPassBuferPos = new Vector3[10];
    public float samplePeriod = 0.1f;

    [Header("TEST --------------------- ")]
    [TextArea(2, 20)]
    public string dDebug;

    public ExerciseSetup_scrObj setupExercise;

    [Header("Info Exercise")]
    public int idExerciseColl;
    public int TimeExercise1;
    public int TimeExercise2;
    public int TimeExercise3;
    /// <summary>
    /// Holds the running exercise number, 1 to 3; SetIdExerciseColl writes it, while GetIdExercise
    /// and GetIdExerciseColl both return idExerciseColl.
    /// </summary>
    public int currentExerciseColl;

    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;

    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
    private float currentTime;
    public float oldAccelPos;

    [Header("Audio")]
    public AudioClip exerciseOneAudio;

    public AudioClip exerciseTwoAudio;
    public AudioClip exerciseThreeAudio;
    public AudioClip detectAudioEx1;
    public AudioClip detectAudioEx2;
    public AudioClip detectAudioEx3;
    public AudioSource exerciseAudio;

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
    /// <summary>
    /// Remembers the previous sample's result so scoring happens on the transition from below to
    /// above the threshold.
    /// </summary>
    public bool oldFlagOverThreshold = false;
    public float threshold_Ex1;
    public float threshold_Ex2;
    public float threshold_Ex3;
    public float thresholdAcce;

    [Header("State Exercise")]
    public int[] pointForDetect;
    public int maxPointsColl;
    public int counterPointsEx;
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    public bool isDuoExercise;
    public bool edgeRising;

    public bool isStartGame;

    int lowPassBuferPosIx;

    void Start()
    {
        auxTimeExercise = timeExercise;

        // Starting the buffer full of the current reading avoids averages that ramp up from zero.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame whether or not a round is active.
        dDebug = LorbeNix.DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += LorbeNix.DDebug.DelegatesList(onDetectMove?.GetInvocationList());

        if (isStartGame)
        {
            timeExercise -= Time.deltaTime;
            // With 125 s left, minutes is about 2.08 and seconds 5.
            minutes = timeExercise / 60;
            seconds = timeExercise % 60;

            // The round ends as soon as the remainder is zero or less, which happens once
            // timeExercise reaches zero or goes negative.
            if (seconds <= 0)
            {
                seconds = 0;
                // The score is cleared only after listeners hear onFinishExercise, so GetPoints
                // reads the round's points inside that callback.
                if (onFinishExercise != null)
                {
                    onFinishExercise();
                }
                StopExercise();
            }

            var accelFiltered = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
            // Per-second derivatives of the smoothed magnitude: 1.05 to 1.00 in 0.025 s gives
            // realSpeed -2.0; realAccel takes the same difference of realSpeed.
            realSpeed = (accelFiltered.magnitude - oldAccelPos) / Time.deltaTime;
            oldAccelPos = accelFiltered.magnitude;

            realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
            oldSpeed = realSpeed;

            currentTime += Time.deltaTime;

            // Curves and scoring happen once per samplePeriod, not per frame, and the leftover
            // time past the period is discarded.
            if (currentTime >= samplePeriod)
            {
                acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                switch (currentExerciseColl)
                {
                    case 1:

                        // For example, a threshold_Ex1 of 1.5 needs a raw magnitude above 1.5 in
                        // g.
                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex1;

                        if (!oldFlagOverThreshold && flagOverThreshold)
                        {
                            Debug.Log("Exercise Coll 1");
                            counterPointsEx += pointForDetect[0];
                            PlaySound.PlayOneShot(detectAudioEx1, 1f);
                            if (onDetectMove != null)
                                onDetectMove();
                        }
                        break;

                    case 2:

                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex2;

                        if (!oldFlagOverThreshold && flagOverThreshold)
                        {
                            Debug.Log("Exercise Coll 2");
                            counterPointsEx += pointForDetect[1];
                            PlaySound.PlayOneShot(detectAudioEx2, 1f);
                            if (onDetectMove != null)
                                onDetectMove(); //Se envia uno cada que detecta movimiento
                        }
                        break;

                    case 3:

                        flagOverThreshold = Input.acceleration.magnitude > threshold_Ex3;

                        if (!oldFlagOverThreshold && flagOverThreshold)
                        {
                            Debug.Log("Exercise Coll 3");
                            counterPointsEx += pointForDetect[2];
                            PlaySound.PlayOneShot(detectAudioEx3, 1f);
                            if (onDetectMove != null)
                                onDetectMove();
                        }
                        break;
                }

                oldFlagOverThreshold = flagOverThreshold;
                currentTime = 0.0f;

            }
        }
    }

    /// <summary>
    /// Raises onDetectMove without adding points, checking a threshold or checking isStartGame, so
    /// it works between rounds too.
    /// </summary>
    public void DetecButton()
    {
        if(onDetectMove!=null)
        {
            onDetectMove();
        }
    }

    /// <summary>
    /// Moving average: writes the reading into the slot at index, steps index forward and wraps it
    /// to 0 at 10, then returns the sum of all slots divided by ten.
    /// </summary>
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;

        index += 1;

        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }

        Vector3 filteredValue = Vector3.zero;

        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            filteredValue += lowPassBuffer[i];
        }

        return filteredValue / lowPassBuffer.Length;
    }

    void SelectExerciseAudio()
    {
        // Counts from 1, as the scoring switch and SelectTimeToExercise do.
        if (currentExerciseColl == 1)
        {
            exerciseAudio.clip = exerciseOneAudio;
        }
        else if (currentExerciseColl == 2)
        {
            exerciseAudio.clip = exerciseTwoAudio;
        }
        else
        {
            exerciseAudio.clip = exerciseThreeAudio;
        }
    }

    void SelectTimeToExercise()
    {
        if (currentExerciseColl == 1)
        {
            timeExercise = TimeExercise1;
        }
        else if (currentExerciseColl == 2)
        {
            timeExercise = TimeExercise2;
        }
        else
        {
            // Every value other than 1 or 2 uses TimeExercise3.
            timeExercise = TimeExercise3;
        }
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    #region  Implementacion de la interface de Collaborative

    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Same result as GetSeconds; this method sets nothing.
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
        return counterPointsEx;
    }

    public override int GetMaxPointsColl()
    {
        return maxPointsColl;
    }

    public override int GetIdExercise()
    {
        return idExerciseColl;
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
        return true;
    }

    public override void RestartExercise()
    {
        // Puts back the length from Start, which StartExercise replaces with TimeExercise1 to 3.
        timeExercise = auxTimeExercise;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // The time and clip both depend on currentExerciseColl already being set; the score is not
        // reset here, since StopExercise does that.
        SelectTimeToExercise();
        SelectExerciseAudio();
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise()
    {
        counterPointsEx = 0;
        isStartGame = false;
        exerciseAudio.Stop();
    }

    public override void SetIdExerciseColl(int idEx)
    {
        currentExerciseColl = idEx;
    }

    public override int GetIdExerciseColl()
    {
        return idExerciseColl;
    }

    #endregion
}
