using UnityEngine;

public class PanningMaterial : MonoBehaviour {

	int yOffset = 2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Reading material gives this renderer its own material instance.
		gameObject.GetComponent<SpriteRenderer>().material.mainTextureOffset = new Vector2(0, yOffset + Time.time);

	}
}
