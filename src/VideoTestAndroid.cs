/*
 * At start, plays a full-screen video chosen by language, with nameVideoESP for language 0 and
 * nameVideoPOR otherwise, which input can cancel. Two frame ends later it loads Tutorial on
 * Android and LoadingScene on other platforms.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class VideoTestAndroid : MonoBehaviour
{	
	public string nameVideoESP;
	public string nameVideoPOR;
	// Use this for initialization
	void Start ()
	{
		if(PersistentData.languange == 0)
		{
			PlayVideo(nameVideoESP);
		}
		else
		{
			PlayVideo(nameVideoPOR);
		}
	}

	private void PlayVideo(string videoPath) {
		StartCoroutine (PlayVideoCoroutine (videoPath));
	}

	private System.Collections.IEnumerator PlayVideoCoroutine(string videoPath) {
		Handheld.PlayFullScreenMovie (videoPath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		if (Application.platform == RuntimePlatform.Android)
		{
			SceneManager.LoadSceneAsync ("Tutorial");
		} 
		else 
		{
			SceneManager.LoadSceneAsync ("LoadingScene");
		}
	}
}
