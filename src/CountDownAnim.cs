/*
 * Runs when a countdown ends: starts the exercise, swaps the countdown panel for the gameplay
 * panel, and hides the duo-player panel when the exercise reports itself as a duo one.
 */
using UnityEngine;

public class CountDownAnim : MonoBehaviour
{
    //al final del countDown
    public ExerciseGameplay_ctrl exercise;
    public GameObject panelCountDown;
    public GameObject panelGamePlay;
    public GameObject panelPlayerDuo;

    void Start()
    {

    }

    void Update()
    {

    }

    public void ExitCountDown()
    {
        exercise.StartExercise();
        panelCountDown.SetActive(false);

        panelGamePlay.SetActive(true);

        if (exercise.DuoExercise())
        {
            panelPlayerDuo.SetActive(false);
        }
    }
}
