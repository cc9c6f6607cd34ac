/*
 * Plays the splash audio at start. LoadNextScene starts a background colour fade, run by Update,
 * and a coroutine that slides the loading UI onto the splash position, waits 3 s and loads
 * nextScene non-additively.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour 
{
	public AudioSource splashAudio;
	public string nextScene;
	public bool changeColor;

	public GameObject splashAnim;
	public GameObject bgColor;
	public GameObject uiLoading;
	public Image colorSplash;
	public Color startColor;
	public Color endColor;

	public float t;
	public float duration;
	float elapsedTime;
	

	void Start () 
	{
		t = 0f;
		startColor = colorSplash.color;
		changeColor = false;
		bgColor.SetActive(false);
		splashAudio.Play();
	}
	

	void Update () 
	{
		if (changeColor==true) {
			colorSplash.color = Color.Lerp(startColor, endColor, t);	
			if(t < 1f)
			{
				// For example, with a duration of 2, t reaches 1 after 2 s; any small overshoot is
				// clamped by Color.Lerp.
				t += Time.deltaTime /duration;
			}
		}
	}
	
	public void LoadNextScene()
	{
		changeColor = true;
		StopCoroutine(LoadNextSceneCoroutine());
		StartCoroutine(LoadNextSceneCoroutine());
		bgColor.SetActive(true);
	}

	IEnumerator LoadNextSceneCoroutine()
	{
		print("Entre a la corutina");
        iTween.MoveTo(uiLoading, iTween.Hash ("position", splashAnim.transform.position, "delay", 1, "time", 1));
		// The 3 s covers the tween's 1 s delay and 1 s move.
		yield return new WaitForSeconds(3);
		AsyncOperation async = SceneManager.LoadSceneAsync (nextScene);
		print("Cargando Escena");
		while (async.isDone) 
		{
			yield return null;
		}
	}

}
