using UnityEngine;

public class MovingClouds : MonoBehaviour {

	public Sprite[] randomClouds;

	private float randomSpeed;

	void Start()
	{
		// Float Range includes both ends, so the speed is 2 to 3 units per second, moving down.
		randomSpeed = UnityEngine.Random.Range (2f, 3f);
		// randomClouds needs at least four sprites.
		GetComponent<SpriteRenderer> ().sprite = randomClouds [UnityEngine.Random.Range (0, 4)];
	}

	// Update is called once per frame
	void Update () {

		transform.Translate (Vector3.up * (-Time.deltaTime * randomSpeed));
		if(transform.localPosition.y <= -9)
		{
			// Below y -9, the cloud respawns at y 9 with an integer x from -7 to 4.
			transform.localPosition = new Vector2 (UnityEngine.Random.Range (-7, 5), 9);
			randomSpeed = UnityEngine.Random.Range (2f, 3f);
			GetComponent<SpriteRenderer> ().sprite = randomClouds [UnityEngine.Random.Range (0, 4)];
		}
	}
}
