/*
 * Counts jumps from the device accelerometer during a timed exercise and updates the matching UI.
 * OnClicPlayGame picks the jump or star-jump mode and starts play. From then on, Update smooths
 * the acceleration through a ten-sample moving average and derives per-frame rates of change.
 * Every samplePeriod seconds it logs readings into three AnimationCurves and counts upward
 * crossings of a magnitude threshold. The same frame counts the timer down, reloads scene 0 when
 * time runs out, fires star animations at 20, 55 and 90 jumps, and calls AccelerometerCapture to
 * mirror the readings onto sliders and labels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Audio;
using GameUtilities;

public class acelerometerTest : MonoBehaviour
{

    public AnimationCurve acellmtrPosCurve;
    public AnimationCurve realSpeedCurve;
    public AnimationCurve realAccelCurve;


    /// <summary>
    /// Threshold tests and curve keys run only once currentTime has gathered samplePeriod seconds.
    /// At 0.1 s and 60 fps that is about every sixth frame, so a crossing must still be present on
    /// a sampled frame to count.
    /// </summary>
    public float samplePeriod = 0.1f;
    private float currentTime = 0;
    public float oldAccelPos;


    public AudioMixerGroup effectsGroup;

    public AudioClip getStarAudio;
    public AudioClip jumpAudio;
    public AudioCustom_smodel audioTwo;

    [ReadOnly] public float realSpeed;
    public float oldSpeed;

    public int countJump;

    /// <summary>
    /// These hold the current and previous sampled over-threshold states; a jump is a change from
    /// false to true between them.
    /// </summary>
    public bool flagOverThreshold;
    public bool oldFlagOverThreshold;

    public AudioSource boing;
    public AudioSource getStar;

    public float timeExercise;

    public Animator star1, star2, star3;
    public float realAccel;
    private float accX;
    public Slider accelerometerX;
    public Slider accelerometerY;
    public Slider accelerometerZ;
    public Slider magnitudAcc;
    public Sprite faceFinnIdle;
    public Sprite faceFinnTired;
    public Sprite faceGrizzly;
    public Image faceFinn;

    private bool changeTexture = false;
    private Boolean isGetStarAux = true;
    private Boolean isGetStar = false;

    public Text txtAccX;
    public Text txtAccY;
    public Text txtAccZ;
    public Text txt_magnitudAcc;
    public Text txt_TimeExercise;
    public Text txt_countJumps;
    public GameObject uiGamePlay;
    public GameObject uiReloadGame;
    public GameObject uiPlayGame;
    public GameObject uiPlayGameEx2;
    /// <summary>
    /// In star-jump mode this toggles on each upward crossing, so only every other crossing counts:
    /// of crossings 1, 2, 3 and 4, only 1 and 3 count.
    /// </summary>
    public bool edgeRising = false;
    private bool isStartGame = false;
    private bool jumpExercise = false;
    private bool starJumpExercise = false;
    private Rigidbody rb;

    /// <summary>
    /// Ring buffer for FilterLowPass, with lowPassBuferPosIx as its write position.
    /// </summary>
    private Vector3[] lowPassBuferPos = new Vector3[10];
    public float speed;
    public float movementScale;
    private float period = 0.0f;
    public Vector3 forceVec;
    private int lowPassBuferPosIx = 0;
    /// <summary>
    /// threshold drives the jump mode and also scales the magnitude slider; thresholdAcce drives
    /// the star-jump mode.
    /// </summary>
    public float threshold;
    public float thresholdAcce;

    void Start()
    {
        uiGamePlay.SetActive(false);
        uiReloadGame.SetActive(false);
        // Every slot is filled with the current reading so that the first averages are not dragged
        // toward zero.
        for (int i = 0; i < lowPassBuferPos.Length; i++)
        {
            lowPassBuferPos[i] = Input.acceleration;
        }
    }

    void FixedUpdate()
    {
    }

    void Update()
    {
        if (isStartGame)
        {

            Vector3 filterInput = FilterLowPass(Input.acceleration, ref lowPassBuferPos, ref lowPassBuferPosIx);
            // Finite differences per frame: if the filtered magnitude goes from 1.00 to 1.02 over
            // a 0.02 s frame, realSpeed is 1.0. realAccel differences realSpeed in the same way.
            realSpeed = (filterInput.magnitude - oldAccelPos) / Time.deltaTime;
            oldAccelPos = filterInput.magnitude;
            realAccel = (realSpeed - oldSpeed) / Time.deltaTime;
            oldSpeed = realSpeed;

            currentTime += Time.deltaTime;

            if (currentTime >= samplePeriod)
            {


                // The curves log the raw magnitude rather than the filtered one, keyed by game
                // time, and gain one key per sample for the whole session.
                acellmtrPosCurve.AddKey(new Keyframe(Time.time, Input.acceleration.magnitude));
                realSpeedCurve.AddKey(new Keyframe(Time.time, realSpeed));
                realAccelCurve.AddKey(new Keyframe(Time.time, realAccel));




                // Star-jump mode compares the raw magnitude with thresholdAcce on sampled frames
                // only.
                if (starJumpExercise)
                {
                    //aqui ejercicio 2   -  star jump
                    flagOverThreshold = Input.acceleration.magnitude > thresholdAcce;


                    // A rising edge is detected against the previous sampled state, so holding
                    // above the threshold does not count again.
                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {

                        if (!edgeRising)
                        {
                            countJump++;
                            GameUtilities.PlaySound.PlayOneShot(audioTwo);
                            txt_countJumps.text = countJump.ToString();
                            edgeRising = true;

                        }
                        else
                        {
                            edgeRising = false;
                        }

                    }

                }
                //aqui ejercicio 1  -  jump
                if (jumpExercise)
                {

                    // Jump mode counts every rising edge above threshold, with no alternation.
                    flagOverThreshold = Input.acceleration.magnitude > threshold;

                    if (!oldFlagOverThreshold && flagOverThreshold)
                    {

                        countJump++;
                        GameUtilities.PlaySound.PlayOneShot(audioTwo);
                        txt_countJumps.text = countJump.ToString();
                    }


                }


                // The state is stored after both mode checks, so the next sample compares against
                // this one.
                oldFlagOverThreshold = flagOverThreshold;




                // currentTime is reset to zero rather than reduced by samplePeriod, so leftover
                // time is dropped and each interval lasts at least samplePeriod.
                currentTime = 0;

            }



            // For timeExercise 75.4, mins floors to 1 and seconds is 15.4, which shows as 1:15.
            // The label stops updating once the time is no longer positive.
            timeExercise -= Time.deltaTime;
            float mins = timeExercise / 60;
            float seconds = (timeExercise % 60);
            if (timeExercise > 0)
            {
                txt_TimeExercise.text = string.Format("{0:0}:{1:00}", Mathf.Floor(mins), seconds);
            }


            AccelerometerCapture();



            // C# % keeps the sign of the dividend, so seconds turns negative once timeExercise
            // drops below zero, and that reloads build index 0.
            if (seconds <= 0)
            {

                Application.LoadLevel(0);
            }

            // The frame after a milestone fires, this block plays the clip again and clears both
            // flags, so the milestone block cannot fire twice at the same count.
            if (isGetStar && isGetStarAux)
            {
                getStar.PlayOneShot(getStar.clip);
                isGetStarAux = false;
                isGetStar = false;
            }



            // Moving off any milestone count re-arms the latch for the next milestone.
            if (countJump != 20 && countJump != 55 && countJump != 90)
                isGetStarAux = true;


            // The milestones at 20, 55 and 90 jumps each trigger GetStar on their own star
            // animator.
            if (countJump == 20 && isGetStarAux)
            {
                isGetStar = true;
                star1.SetTrigger("GetStar");
                getStar.PlayOneShot(getStar.clip);
            }

            if (countJump == 55 && isGetStarAux)
            {
                isGetStar = true;
                star2.SetTrigger("GetStar");
                getStar.PlayOneShot(getStar.clip);
            }

            if (countJump == 90 & isGetStarAux)
            {
                isGetStar = true;
                star3.SetTrigger("GetStar");
                getStar.PlayOneShot(getStar.clip);
            }



        }
    }

    /// <summary>
    /// magnitudAcc shows realAccel as a fraction of threshold; with threshold at zero, the float
    /// division gives infinity or NaN instead of throwing.
    /// </summary>
    public void AccelerometerCapture()
    {
        accelerometerX.value = Input.acceleration.x;
        accelerometerY.value = Input.acceleration.y;
        accelerometerZ.value = Input.acceleration.z;
        magnitudAcc.value = realAccel / threshold;
        txtAccX.text = accelerometerX.value.ToString();
        txtAccY.text = accelerometerY.value.ToString();
        txtAccZ.text = accelerometerZ.value.ToString();
        txt_magnitudAcc.text = realAccel.ToString("0.00");
    }

    /// <summary>
    /// Writes the newest sample at index, advances index and wraps it (9 becomes 0 with ten slots),
    /// then returns the mean of all slots. The result is a moving average of the last ten readings.
    /// Because the buffer and index are passed by ref, the caller's state advances with each call.
    /// </summary>
    private Vector3 FilterLowPass(Vector3 velocity, ref Vector3[] lowPassBuffer, ref int index)
    {
        lowPassBuffer[index] = velocity;
        index++;

        if (index >= lowPassBuffer.Length)
        {
            index = 0;
        }

        Vector3 v = Vector3.zero;
        for (int i = 0; i < lowPassBuffer.Length; i++)
        {
            v += lowPassBuffer[i];
        }
        return v / lowPassBuffer.Length;
    }

    public void VibrateDevice()
    {
        Handheld.Vibrate();
    }

    /// <summary>
    /// An indexEx of 1 starts star-jump mode with the faceGrizzly sprite; any other value starts
    /// jump mode.
    /// </summary>
    public void OnClicPlayGame(int indexEx)
    {
        isStartGame = true;
        uiReloadGame.SetActive(true);
        uiPlayGameEx2.SetActive(false);
        uiPlayGame.SetActive(false);
        uiGamePlay.SetActive(true);

        if (indexEx == 1)
        {
            starJumpExercise = true;
            faceFinn.sprite = faceGrizzly;
        }
        else
            jumpExercise = true;


    }
    /// <summary>
    /// Reloads build index 0, the same scene the timer loads when it runs out.
    /// </summary>
    public void ReloadScene()
    {

        Application.LoadLevel(0);

    }

    /// <summary>
    /// Swaps the face between the tired and idle sprites only while changeTexture is set, then
    /// clears the flag so that one request gives one swap.
    /// </summary>
    public void loadTexture()
    {
        if (changeTexture)
        {

            if (faceFinn.sprite == faceFinnTired)
            {

                faceFinn.sprite = faceFinnIdle;

            }
            else
            {

                faceFinn.sprite = faceFinnTired;
            }

            changeTexture = false;

        }
    }

}
