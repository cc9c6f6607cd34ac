/*
 * Rotates the object about Z at 200 degrees per second, clockwise as seen from the front,
 * independent of frame rate.
 */
using UnityEngine;

public class SpiningUpdate : MonoBehaviour {

	void Update ()
	{
		transform.eulerAngles += new Vector3( 0f, 0f, Time.deltaTime * -200f);
	}
}
