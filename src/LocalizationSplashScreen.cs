/*
 * In Awake, activates the Spanish splash for language 0 and the Portuguese splash otherwise; the
 * other one is left as it was.
 */
using UnityEngine;

public class LocalizationSplashScreen : MonoBehaviour {

	public GameObject splashES;
	public GameObject splashPOR;

	int language;

	// Use this for initialization
	void Awake () {
		language = PersistentData.languange;
		if(language == 0)
		{
			splashES.SetActive(true);
		}
		else
		{
			splashPOR.SetActive(true);
		}

	}
	
	void Start () {
		
	}

	void Update () {
		
	}
}
