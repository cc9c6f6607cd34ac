/*
 * Runs one timed exercise round that is scored by accelerometer peaks. Start loads the duration
 * and star thresholds from setupExercise, chosen by the user's age group and the difficulty stored
 * in PersistentData. Update counts down while isStartGame is set. When needScore is also set, it
 * smooths Input.acceleration with a 10-sample moving average, derives speed and acceleration, and
 * every samplePeriod plots them and tests the raw magnitude against threshold. Every rising
 * crossing adds a point, plays detectAudio and raises onDetectMove; running out of time stops the
 * round and raises onFinishExercise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

using LorbeNix;

public class ExerciseGameplay_5_IN_IN_ctrl : ExerciseGameplay_ctrl
{
    #region VARIABLES
    /// <summary>
    /// Asset with per-exercise durations and star thresholds; SetupExercise indexes its
    /// exerciseList with idExercise and compares ageUser against its ageChild.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    /// <summary>
    /// exerciseNum is copied into PersistentData and also indexes PersistentData.individualInside
    /// to pick the difficulty in Start.
    /// </summary>
    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Replaced in Start by the value stored in PersistentData.individualInside, so an Inspector
    /// value has no effect on SetupExercise.
    /// </summary>
    public int difficulty;
    
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
	/// <summary>
	/// Time since the last sample; it is set back to 0 whenever it reaches samplePeriod, which caps
	/// sampling at one test per samplePeriod regardless of frame rate.
	/// </summary>
	private float currentTime = 0;
	/// <summary>
	/// Previous frame's filtered magnitude; starting from 0 makes the first realSpeed the full
	/// magnitude over deltaTime, e.g. 1.0 / 0.02 = 50.
	/// </summary>
	public float oldAccelPos = 0;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip detectAudio;

    [Header("Variables Acceleration")]
    [ReadOnly]
    public float realSpeed = 0;
    [ReadOnly]
    public float oldSpeed = 0;
    [ReadOnly]
    public float realAccel = 0;

    [Header("Time")]
    public float timeExercise;             //Time the exercise last
    /// <summary>
    /// Holds the duration loaded in Start so that RestartExercise can restore the countdown.
    /// </summary>
    [ReadOnly]
    public float auxTimeExercise;         //Time of the exercise
    [ReadOnly]
    public float minutes;
    [ReadOnly]
    public float seconds;
    [Header("Threshold")]
    public bool flagOverThreshold = false;
    /// <summary>
    /// Over-threshold state of the previous sample; a point is counted only on a false-to-true
    /// change.
    /// </summary>
    public bool oldFlagOverThreshold = false;
    /// <summary>
    /// Tested against the raw Input.acceleration magnitude (in g), not the filtered one.
    /// </summary>
    public float threshold;
    public float thresholdAcce;
    public float samplePeriod = 0.1f;

    //Information State of Exercise
    [Header("State Exercise")]
    public int counterPoints = 0;
    public float firstStar;
    public float secondStar;
    public float thirdStar;
    /// <summary>
    /// If false, the countdown still ends the round, but no acceleration is read and the score
    /// stays where it is.
    /// </summary>
    public bool needScore = false;
    public bool isDuoExercise = false;
    public bool edgeRising = false;
    public bool isStartGame = false;
    
    // Low-Pass Filter variables
    private int lowPassBuferPosIx = 0;
    /// <summary>
    /// Ring of the last 10 raw readings; the array length sets how many frames the moving average
    /// covers.
    /// </summary>
    [Header("Filter LOW - PASS")]
    private Vector3[] lowPassBuferPos = new Vector3[10];

    //Debug
    [Header("TEST --------------------- ")]
    [TextArea(2,20)]
    public string dDebug;
    #endregion

	#region UNITY_METHODS
	// Use this for initialization
	void Start () 
	{
        // Writes this scene's mode and exercise number to PersistentData, then uses exerciseNum to
        // read the stored difficulty.
        PersistentData.isIndividual = this.isIndividual;
        PersistentData.exerciseNum = this.exerciseNum;
        difficulty = PersistentData.individualInside[exerciseNum];
        SetupExercise(idExercise, ageUser, difficulty);

        // Taken after SetupExercise, because that call sets timeExercise to the configured
        // duration.
        auxTimeExercise = timeExercise;

        //Fill the buffers with initial values, avoid bounds index issues
        for (int ix = 0; ix < lowPassBuferPos.Length; ix++)
        {
            // Filling all slots with the current reading keeps the first averages at the device's
            // resting value instead of mixing in zero vectors.
            lowPassBuferPos[ix] = Input.acceleration;
		}
    }

	// Update is called once per frame
	void Update () 
	{
        // Refreshed every frame, running or not, so the Inspector lists the current subscribers of
        // both events.
        dDebug  = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        
        if(isStartGame)
        {
            //Time control status.
		    timeExercise -= Time.deltaTime;
            // minutes is fractional, not whole: 130 s left gives minutes 2.167 and seconds 10.
            minutes  = timeExercise / 60;
            seconds  = timeExercise % 60;
		    if (timeExercise <= 0f)  
            {
                // isStartGame is cleared before the event fires, but the scoring block still runs
                // for this frame. timeExercise stays just below zero afterwards.
                StopExercise();
                if (onFinishExercise != null)
                    onFinishExercise();
            }
        
            //Determinate input acceleration value
            if(needScore)
            {
                //Value acceleration input (low-pass filter aplicated)
                Vector3 filteredVel = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);

                //Set relative position for individual Accelerometer
                realSpeed = (filteredVel.magnitude - oldAccelPos) / Time.deltaTime;              //v = ds/dt
                // realSpeed is the change of the smoothed magnitude per second: 1.00 to 0.97 over
                // 0.02 s gives -1.5.
                oldAccelPos = filteredVel.magnitude;
                
                //Set acceleration for individual Accelerometer
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;        //a = dv/dt
                // realAccel differences realSpeed the same way: -1.5 to 0.5 over 0.02 s gives 100.
                oldSpeed = realSpeed;
                
                //END: Acceleration
                currentTime += Time.deltaTime;

                //Graphics Acceleration
                if (currentTime >= samplePeriod)
                {
                    // Each sample adds keys at Time.time; nothing here clears the curves, so they
                    // keep growing across restarts.
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    //Threshold
                    flagOverThreshold = (Input.acceleration.magnitude > threshold);
                    // Compares sampled values only, so a peak that starts and ends between two
                    // samples is not counted.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        Debug.Log("Contador");
                        // No alternation here: rising edges 1, 2, 3 and 4 give 4 points.
                        counterPoints = counterPoints + 1;
                        GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, detectAudio, 1f);
                        if (onDetectMove != null)
                            onDetectMove();
                    }
                    // Updated only when a sample is taken, so edges are detected between
                    // successive samples rather than frames.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
	}
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// Reads the exerciseList entry at idExercise, using the child table for ages up to and
    /// including ageChild and the parent table otherwise. Difficulty 1 or 2 selects that level, and
    /// any other value, e.g. 0 or 5, selects level3.
    /// </summary>
    public void SetupExercise(int idExercise, int age, int difficultyEx)
    {
        if (age <= setupExercise.ageChild)    //Child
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
        else    //Parent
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

    
    // Filter Low-Pass for the acceleration
    Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        //Update the buffers with latest values
        lowPassBuffer[index] = velocity;

        //Point to the next entry in bounded fashion 
        index++;
        // index is the caller's field passed by ref; after writing slot 9 it wraps to 0, so the
        // newest reading always replaces the oldest.
        if (index >= lowPassBuffer.Length)
            index = 0;

        //Compute the average of the components
        //Note that with no bounds checks this will error if the size of the Arrays was zero
        Vector3 total = Vector3.zero;
        // Plain average of all slots: nine of (0,0,-1) and one new (0,0,-2) give (0,0,-1.1).
        for (int ix = 0; ix < lowPassBuffer.Length; ix++)
            total += lowPassBuffer[ix];

        //Return the smoothed acceleration, dividing by the number of elements stored in the bffer
        return (total / lowPassBuffer.Length);
    }
    
    // Make vibrations for the device
    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }
    
    public void ReloadScene()
    {
        // Loads the scene named ExerciseJump by name, replacing the current scene along with this
        // component's state.
        Application.LoadLevel("ExerciseJump");
    }
    #endregion
    #region INHERIT_METHODS
    /// <summary>
    /// May be slightly negative once the round has ended, since the last subtraction is not
    /// clamped.
    /// </summary>
    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Gives the same seconds remainder as GetSeconds and sets nothing.
    /// </summary>
    public override float SetSeconds ()
    {
        return seconds;
    }

    public override float GetSeconds()
    {
        return seconds;
    }

    /// <summary>
    /// StopExercise leaves this untouched, so the final score can still be read after
    /// onFinishExercise.
    /// </summary>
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
    /// timeExercise and the score are reset; the threshold state carries over.
    /// </summary>
    public override void RestartExercise()
    {
        // isStartGame, the curves and the filter buffer are untouched, so a restart during a
        // running round keeps it running with a full clock.
        timeExercise = auxTimeExercise;
        counterPoints = 0;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // Resumes from the current timeExercise; once a round has finished, call RestartExercise
        // first, or the next Update ends it at once and fires onFinishExercise again.
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise()
    {
        // Stops only the background audio and the Update loop; points and remaining time are kept
        // for StartExercise to continue from.
        exerciseAudio.Stop();
        isStartGame = false;
    }
    #endregion
}
