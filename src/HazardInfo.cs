/*
 * Shows the pickup at start with a one-in-two chance, moved to a random listed location when any
 * exist.
 */
using UnityEngine;

public class HazardInfo : MonoBehaviour
{
	public Transform pickUp;

	public Transform[] pickUpLocations;

	// Use this for initialization
	void Start ()
	{
			if (UnityEngine.Random.Range (0, 2) == 1) {
				pickUp.gameObject.SetActive (true);
				if (pickUpLocations.Length > 0) {
					pickUp.localPosition = pickUpLocations [UnityEngine.Random.Range (0, pickUpLocations.Length)].localPosition;
				}
			}
	}
}
