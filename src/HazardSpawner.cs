/*
 * Places 40 randomly chosen hazards 10 units apart leftwards from the start, offset by the
 * controller's spawnOffset, then raises that offset 50 units so the next call builds higher.
 */
using UnityEngine;
using System.Collections.Generic;

public class HazardSpawner : MonoBehaviour
{
	public List<GameObject> levelHazards;

	public GameObject hundredLine;

	public Transform hazardsParent;

	public CharacterController_ctrl characterController;

	public void Spawn(Vector3 startPosition)
	{
		for (int i = 0; i < 40; i++) {
			int randIndex = Random.Range (0, levelHazards.Count);
			GameObject hazard = Instantiate (levelHazards [randIndex], startPosition + (Vector3.left * (i * 10)) + characterController.spawnOffset, transform.rotation);
			hazard.transform.parent = hazardsParent;
		}
		characterController.spawnOffset += new Vector3 (0, 50, 0);
	}
}
