/*
 * Shows the loading caption in Spanish for language 0 and in Portuguese otherwise. It then loads a
 * scene additively and unloads the current one once loading is done. In a scene named LoadingScene
 * it loads LoginCheck on its own; ChargeHomeScene loads Pre_Collaboratives from any scene while
 * sliding this object to the origin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class Loading_ctrl : MonoBehaviour 
{
	public Text textLoading;
	public Text textLoadingShadow;
	public string textPortuguese;
	public string textSpanish;

	int language;

	private void Start () 
	{
		language = PersistentData.languange;
		if(language == 0)
		{
			textLoading.text = textSpanish;
			textLoadingShadow.text = textSpanish;
		}
		else
		{
			textLoading.text = textPortuguese;
			textLoadingShadow.text = textPortuguese;
		}

		if(this.gameObject.scene.name == "LoadingScene")
		{
			ChargeTutorialScene();
		}
	}
	
	private void Update () 
	{

	}

	public void ChargeTutorialScene()
	{
		StartCoroutine(LoadAsyncLevel("LoginCheck", "LoadingScene"));
	}

	public void ChargeHomeScene()
	{
		iTween.MoveTo(this.gameObject, iTween.Hash ("position", new Vector3 (0, 0, 0), "time", 1));
		StartCoroutine(LoadAsyncLevel("Pre_Collaboratives", this.gameObject.scene.name));
	}
	
	IEnumerator LoadAsyncLevel(string levelName, string unloadLevelName)
	{
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
		// Waits at least 3 s even if the load finishes sooner.
		yield return new WaitForSeconds(3f);
		while(!asyncOp.isDone)
		{
			yield return null;
		}
		SceneManager.UnloadScene(unloadLevelName);
		GC.Collect();
	}
}
