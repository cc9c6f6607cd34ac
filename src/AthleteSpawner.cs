/*
 * Spawns food at a random spawn point on a self-repeating timer and registers it in the manager's
 * foodOnLevel list. Each object is tweened from zero scale toward its spawn point's first child.
 * The chain ends at the first wait that finishes after gameOver is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AthleteSpawner : MonoBehaviour 
{
	public Transform[] spawners;
	[Range(2.0f, 3.0f)]
	public float minSpawnTime = 2f;
	[Range(3.0f, 4.0f)]
	public float maxSpawnTime = 3f;
	[Range(10.0f, 2.0f)]
	public float aToBTime = 10f;
	public Sprite[] goodFoodList, badFoodList;
	public GameObject[] foodParts;
	public AthleteGameInfo_manager AGI;

	void Start () {

	}

	public IEnumerator SpawnRandomObject(GameObject spawningItem, float waitTime) 
	{
		// The spawningItem argument is not used in this method.
		yield return new WaitForSeconds(waitTime);

		if (!AGI.gameOver) 
		{
			int randSpawner = Random.Range(0, spawners.Length);
			GameObject tempFood = Instantiate(foodParts[Random.Range(0,foodParts.Length)], spawners[randSpawner].position, Quaternion.identity);
			tempFood.transform.parent = this.transform;

			AGI.foodOnLevel.Add (tempFood);

			// Only GoodFood gets a random sprite from goodFoodList; other prefabs keep their own.
			if (tempFood.tag == "GoodFood") {
					tempFood.GetComponent<SpriteRenderer>().sprite = goodFoodList[Random.Range(0, goodFoodList.Length)];
			}
 
			tempFood.transform.localScale = Vector3.zero;
			// Scaling finishes before the move: with aToBTime 10, the scale reaches 1.5 at 8 s
			// while the move takes 10 s. Every object is destroyed 5 s after spawning, whatever
			// its tween state.
			iTween.ScaleTo(tempFood, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), "time", aToBTime/1.25f, "easetype" , "easeInCubic"));
			iTween.MoveTo(tempFood, iTween.Hash("position", spawners[randSpawner].GetChild(0), "time", aToBTime, "easetype" , "easeInCubic"));
			Destroy(tempFood, 5f);

			StartCoroutine (SpawnRandomObject (foodParts[Random.Range(0, foodParts.Length)], Random.Range (minSpawnTime, maxSpawnTime)));
		}
	}

	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "Spawner", true);
	}
}
