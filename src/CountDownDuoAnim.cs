/*
 * Runs when the duo countdown ends: picks which gameplay panel to show, then starts the exercise,
 * hides the countdown, and hides the duo-player panel for duo exercises.
 */
using UnityEngine;

public class CountDownDuoAnim : MonoBehaviour
{
    //al final del countDown
    public ExerciseDuoGameplay_ctrl exercise;
    public Interfaz_Duo_manager uiDuo;
    public GameObject panelCountDown;
    public GameObject panelGamePlay;
    public GameObject panelGamePlay_Duo;
    public GameObject panelPlayerDuo;

    void Start()
    {

    }

    void Update()
    {

    }

    public void ExitCountDown()
    {
        // Only one of the two gameplay panels is turned on here, chosen by the duo UI's
        // playerDuoActive flag.
        if (uiDuo.playerDuoActive)
        {
            panelGamePlay_Duo.SetActive(true);
        }
        else
        {
            panelGamePlay.SetActive(true);
        }

        exercise.StartExercise();
        panelCountDown.SetActive(false);

        if (exercise.DuoExercise())
        {
            panelPlayerDuo.SetActive(false);
        }
    }
}
