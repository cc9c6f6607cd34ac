/*
 * Runs one timed, accelerometer-scored exercise round. Start loads the duration and star
 * thresholds from setupExercise for the user's age group and the difficulty saved in
 * PersistentData. Update counts down while isStartGame is set. With needScore also set, it
 * averages the last 10 Input.acceleration readings, derives speed and acceleration by finite
 * differences, and every samplePeriod plots them and compares the raw magnitude with threshold.
 * Rising crossings alternate between scoring, which plays jumpAudio and raises onDetectMove, and
 * not scoring; running out of time stops the round and raises onFinishExercise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

using LorbeNix;

public class ExerciseGameplay_6_IN_IN_ctrl : ExerciseGameplay_ctrl
{
    #region VARIABLES
    /// <summary>
    /// Source of per-exercise durations and star thresholds; exerciseList is indexed by idExercise,
    /// and ageUser is compared with ageChild.
    /// </summary>
    public ExerciseSetup_scrObj setupExercise;

    /// <summary>
    /// exerciseNum is stored in PersistentData and also selects the difficulty entry in
    /// PersistentData.individualInside.
    /// </summary>
    [Header("Info APP")]
    public int exerciseNum;
    public bool isIndividual;

    [Header("GameSetup")]
    public int idExercise;
    public int ageUser;
    /// <summary>
    /// Set in Start from PersistentData.individualInside, so an Inspector value is overwritten
    /// before SetupExercise runs.
    /// </summary>
    public int difficulty;
    
    [Header("Graphics Accelerometer")]
    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;
	/// <summary>
	/// Seconds since the last sample; it returns to 0 once it reaches samplePeriod, limiting curve
	/// keys and threshold tests to one per samplePeriod.
	/// </summary>
	private float currentTime = 0;
	/// <summary>
	/// Filtered magnitude of the previous frame; starting at 0, the first realSpeed equals the full
	/// magnitude over deltaTime, e.g. 1.0 / 0.02 = 50.
	/// </summary>
	public float oldAccelPos = 0;

    [Header("Audio")]
    public AudioMixerGroup effectAudioGroup;
    public AudioSource exerciseAudio;
    public AudioClip jumpAudio;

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
    /// Configured duration saved in Start, which RestartExercise copies back into timeExercise.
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
    /// Previous sample's over-threshold state; only a false-to-true change is treated as a rising
    /// edge.
    /// </summary>
    public bool oldFlagOverThreshold = false;
    /// <summary>
    /// Checked against the raw, unfiltered Input.acceleration magnitude (in g).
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
    /// False keeps the clock running to the end of the round but skips all acceleration reading and
    /// scoring.
    /// </summary>
    public bool needScore = false;
    public bool isDuoExercise = false;
    /// <summary>
    /// Alternates on each rising edge: when false, the edge scores and sets it; when true, the edge
    /// only clears it.
    /// </summary>
    public bool edgeRising = false;
    public bool isStartGame = false;
    
    // Low-Pass Filter variables
    private int lowPassBuferPosIx = 0;
    /// <summary>
    /// Ring of the last 10 raw readings; its length is the width of the moving average.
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
        // Stores this scene's mode and exercise number in PersistentData, then reads back that
        // exercise's difficulty.
        PersistentData.isIndividual = this.isIndividual;
        PersistentData.exerciseNum = this.exerciseNum;
        difficulty = PersistentData.individualInside[exerciseNum];
        SetupExercise(idExercise, ageUser, difficulty);

        // Must run after SetupExercise, which sets timeExercise.
        auxTimeExercise = timeExercise;

        //Fill the buffers with initial values, avoid bounds index issues
        for (int ix = 0; ix < lowPassBuferPos.Length; ix++)
        {
            // Every slot starts at the current reading, so early averages reflect the resting
            // device rather than being diluted by zero vectors.
            lowPassBuferPos[ix] = Input.acceleration;
		}
    }

	// Update is called once per frame
	void Update () 
	{
        // Recomputed each frame whether or not a round is running, so the Inspector shows both
        // events' current subscribers.
        dDebug  = DDebug.DelegatesList(onFinishExercise?.GetInvocationList());
        dDebug += DDebug.DelegatesList(onDetectMove?.GetInvocationList());
        
        if(isStartGame)
        {
            //Time control status.
		    timeExercise -= Time.deltaTime;
            // minutes holds the fractional total: 75.5 s left gives 1.258 minutes and 15.5
            // seconds.
            minutes  = timeExercise / 60;
            seconds  = timeExercise % 60;
		    if (timeExercise <= 0f)  
            {
                // isStartGame is cleared before onFinishExercise fires, but the scoring below
                // still runs for this frame, leaving timeExercise just under zero.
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
                // Change in smoothed magnitude per second: 1.00 to 1.02 over a 0.02 s frame gives
                // realSpeed 1.0.
                oldAccelPos = filteredVel.magnitude;
                
                //Set acceleration for individual Accelerometer
                realAccel = (realSpeed - oldSpeed) / Time.deltaTime;        //a = dv/dt
                // realAccel takes the same difference on realSpeed: 1.0 to 1.5 over 0.02 s gives
                // 25.
                oldSpeed = realSpeed;
                
                //END: Acceleration
                currentTime += Time.deltaTime;

                //Graphics Acceleration
                if (currentTime >= samplePeriod)
                {
                    // Keys are added at Time.time and not removed here, so the curves keep
                    // growing, restarts included.
                    acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                    realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                    realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));

                    //Threshold
                    flagOverThreshold = (Input.acceleration.magnitude > threshold);
                    // Only sampled values are compared, so a peak that rises and falls between two
                    // samples goes unnoticed.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {
                        //If flagEdge = false don´t count points
                        if(!edgeRising)
                        {
                            Debug.Log("Punto realizado");
                            counterPoints = counterPoints + 1;
                            GameUtilities.PlaySound.PlayOneShot(effectAudioGroup, jumpAudio, 1f);
                            if (onDetectMove != null)
                                onDetectMove();
                            // Edges 1, 2, 3 and 4 therefore score only on 1 and 3, giving 2
                            // points.
                            edgeRising = true;
                        }
                        else
                        {
                            //Only reset de flagEdge for parent thresholds
                            edgeRising = false;
                        }
                    }
                    // Saved only at sample time, so edges are found between consecutive samples,
                    // not frames.
                    oldFlagOverThreshold = flagOverThreshold;

                    currentTime = 0;
                }
            }
        }
	}
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// Uses the exerciseList entry at idExercise: ages up to and including ageChild read the child
    /// table, all others the parent table. Difficulty 1 or 2 picks that level, and any other value,
    /// such as 0 or 4, picks level3.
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
        // index is passed by ref, so the caller's field advances; it wraps from slot 9 back to 0,
        // so each new reading overwrites the oldest.
        if (index >= lowPassBuffer.Length)
            index = 0;

        //Compute the average of the components
        //Note that with no bounds checks this will error if the size of the Arrays was zero
        Vector3 total = Vector3.zero;
        // All slots weigh the same: nine of (0,0,-1) plus a new (0,0,-2) average to (0,0,-1.1).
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
        // Loads the scene named ExerciseJump by name, discarding this component along with the
        // rest of the current scene.
        Application.LoadLevel("ExerciseJump");
    }
    #endregion
    #region INHERIT_METHODS
    /// <summary>
    /// Can be a little below 0 after the round ends, because the final decrement is not clamped.
    /// </summary>
    public override float GetTimeLeft()
    {
        return timeExercise;
    }

    /// <summary>
    /// Returns the seconds remainder exactly like GetSeconds and assigns nothing.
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
    /// Kept through StopExercise, so the score can still be read after onFinishExercise until
    /// RestartExercise.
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
    /// The timer is restored; counterPoints and edgeRising are cleared.
    /// </summary>
    public override void RestartExercise()
    {
        // isStartGame, the curves, the threshold flags and the filter buffer are left alone, so a
        // mid-round restart keeps the round running.
        timeExercise = auxTimeExercise;
        counterPoints = 0;
        edgeRising = false;
    }

    public override void StartExercise()
    {
        Debug.Log("Ejercicio Inicializado");
        // Continues from the current timeExercise; after a finished round, call RestartExercise
        // first, or the next Update finds no time left and fires onFinishExercise again.
        exerciseAudio.Play();
        isStartGame = true;
    }

    public override void StopExercise()
    {
        // Only stops the audio and the per-frame loop; the score, the clock and edgeRising are
        // kept, so StartExercise resumes the round.
        exerciseAudio.Stop();
        isStartGame = false;
    }
    #endregion
}
