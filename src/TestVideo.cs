/*
 * Plays the splash movie full screen, cancelable by input, then loads mainMenu; ChargeSecondScene
 * loads another scene by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class TestVideo : MonoBehaviour
{
    public Color yellowCol;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CoroutinePlayMovie());
    }

    protected IEnumerator CoroutinePlayMovie()
    {
        Handheld.PlayFullScreenMovie("splash.mp4", yellowCol, FullScreenMovieControlMode.CancelOnInput);
        // The two-second wait starts once PlayFullScreenMovie returns.
        yield return new WaitForSeconds(2.0f);
        Application.LoadLevel("mainMenu");
    }

    public void ChargeSecondScene()
    {
        SceneManager.LoadScene("Escena2_Prueba");
    }

}
