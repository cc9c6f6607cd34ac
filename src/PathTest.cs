using UnityEngine;

public class PathTest : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Translate uses local space, so the motion follows this object's rotation.
		transform.Translate (Vector3.right * (Time.deltaTime * 10));
	}
}
