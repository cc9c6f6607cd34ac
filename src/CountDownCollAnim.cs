/*
 * Runs when the collaborative countdown ends: starts the exercise, hides the countdown and
 * collaborative home panels, and shows the gameplay panel.
 */
using UnityEngine;

public class CountDownCollAnim : MonoBehaviour
{
    //al final del countDown
    public ExerciseCollabGameplay_ctrl exercise;
    public GameObject panelCountDown;
    public GameObject panelGamePlay;
    public GameObject panelHomeColl;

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
        panelHomeColl.SetActive(false);
    }
}
