using UnityEngine;
using UnityEngine.SceneManagement;

public class ChargeSceneVideo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ChargeNextScene()
	{
		// LoadScene defaults to Single mode, so Splash replaces every loaded scene.
		SceneManager.LoadScene ("Splash");
	}
}
