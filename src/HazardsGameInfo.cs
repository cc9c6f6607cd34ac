using UnityEngine;
using UnityEngine.SceneManagement;

public class HazardsGameInfo : MonoBehaviour {
	
	public int points;

	public bool gameOver;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void LoadHome()
	{
		// With several scenes loaded, only the named scene is unloaded. Otherwise MainMenu
		// replaces everything.
		if ( SceneManager.sceneCount > 1 ) 
		{
			SceneManager.UnloadScene ("PowerpuffGilrsFingers");
		}
		else 
		{
			SceneManager.LoadScene ("MainMenu");
		}
	}
}
