/*
 * Rebuilds the obstacles for each kick. It clears existing barrier groups and the goalkeeper, then
 * places numOfObjects random prefabs on distinct spots taken from viablePlaces. A goalkeeper and
 * an extra obstacle are added as sumoCharacter.points rises. viablePlaces is used up during a call
 * and refilled from auxViablesPlaces at the end, where canKick is set true again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SumoSpawnerBehaviour : MonoBehaviour
{
    public GameObject[] spawnObjects;
    public Sprite[] barrierVariations;
    public RuntimeAnimatorController[] barrierAnimators;

    public GameObject goalKeeper;

    public List<Transform> viablePlaces;
    public List<Transform> auxViablesPlaces;

    public int numOfObjects;
    public int maxRange;

    public SumoCharacterController_ctrl sumoCharacter;

    public void Spawn()
    {
        GameObject aux;

        var barriers = GameObject.FindGameObjectsWithTag("Barrier");

        foreach (GameObject o in barriers)
        {
            Destroy(o.transform.parent.gameObject);
        }

        Destroy(GameObject.FindGameObjectWithTag("GoalKeeper"));

        for (int i = 0; i < numOfObjects; i++)
        {
            //get positions to spawn and remove them for not to repeat
            int rand = Random.Range(0, viablePlaces.Count);
            // Removing the chosen spot keeps positions distinct within a call, so viablePlaces
            // needs at least numOfObjects entries, plus one when points exceed 60.
            Transform tempTransform = viablePlaces[rand];
            viablePlaces.Remove(tempTransform);


            //spawn the object
            aux = Instantiate(spawnObjects[Random.Range(0, maxRange)], tempTransform.position, Quaternion.identity);
            foreach (Transform variation in aux.transform) //to each child in prefab
            {
                // One index picks both the sprite and the animator, so barrierAnimators needs at
                // least as many entries as barrierVariations.
                int varNum=Random.Range(0, barrierVariations.Length);
                variation.GetComponent<SpriteRenderer>().sprite = barrierVariations[varNum];
                variation.GetComponent<Animator>().runtimeAnimatorController = barrierAnimators[varNum];

                // Groups placed below y 0 draw their children at sorting order 3.
                if (variation.parent.position.y < 0)
                {
                    variation.GetComponent<SpriteRenderer>().sortingOrder = 3;
                }
            }

        }

        //possibility of select a special option
        if (sumoCharacter.points > 20)
        {
            // Above 20 points a goalkeeper appears at a random x between -1.4 and 1.4; above 40 it
            // also moves.
            aux = Instantiate(goalKeeper, new Vector3(Random.Range(-1.4f, 1.4f), 1.2f, 0), Quaternion.identity);
            if (sumoCharacter.points > 40)
            {
                aux.GetComponent<SumoClarenceMovement>().canMove = true;
                aux.GetComponent<SumoClarenceMovement>().enabled = true;
                aux.GetComponent<Animator>().SetBool("isMoving", true);
            }
        }
        // Above 60 points one more prefab is placed; the integer Random.Range(2, 4) picks index 2
        // or 3.
        if (sumoCharacter.points > 60)
        {
            //get positions to spawn and remove them for not to repeat
            int rand = Random.Range(0, viablePlaces.Count);
            Transform tempTransform = viablePlaces[rand];
            viablePlaces.Remove(tempTransform);
            
            //spawn the obstacle (a curved obstacle)
            aux = Instantiate(spawnObjects[Random.Range(2, 4)], tempTransform.position, Quaternion.identity);
        }


        viablePlaces = new List<Transform>(auxViablesPlaces);
        sumoCharacter.canKick = true;
    }

}
