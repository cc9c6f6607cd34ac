/*
 * Runs a repeating cycle of falling objects and two AI bears. SpawnRandomObject waits, drops one
 * copy of the item at every spawner transform, has each bear randomly eat or punch, and then
 * restarts itself with a random item and a two-second wait. The chain stops when a call finds
 * characterBehaviour.gameOver set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerBehaviour : MonoBehaviour
{
    public Transform[] spawners;
    public GameObject[] fallingObjects;
    public CharacterBehaviour_ctrl characterBehaviour;

    public GameObject[] AIBears;
    public Animator[] AIBearsAnims;
    public AudioSource[] hitSound;
    public AudioSource[] openMouthSound;
    public AudioSource[] eatingSound;

    public AudioClip[] punchClip;
    public AudioClip eatClip;

    public AudioSource fallingObject;

    // Start is called before the first frame update
    void Start()
    {
    }

    public IEnumerator SpawnRandomObject(GameObject spawningItem, float waitTime)
    {
        // gameOver is checked before the wait, so a call that is already waiting still spawns
        // once.
        if (!characterBehaviour.gameOver)
        {
            yield return new WaitForSeconds(waitTime);

            // The falling sound starts only if it isn't already playing, so overlapping cycles
            // don't restart it.
            if (!fallingObject.isPlaying)
            {
                fallingObject.Play();
            }

            foreach (Transform t in spawners)
            {
                var tempFallingObject = Instantiate(spawningItem, t.position, Quaternion.identity);
                // Each copy takes the spawner's world scale, gets a random spin about z and is
                // destroyed after three seconds.
                tempFallingObject.transform.localScale = t.lossyScale;
                tempFallingObject.GetComponent<Rigidbody>().AddTorque(new Vector3(0, 0, (Random.Range(500, -500))));
                Destroy(tempFallingObject, 3f);
            }

            // Each bear independently eats or punches with even odds. The isEating flag on its
            // InteractionCollider is set before its animation coroutine starts.
            if (Random.Range(0,2) == 1)
            {
                AIBears[0].GetComponent<InteractionCollider>().isEating = true;
                StartCoroutine(AIPunch(0, true, 1f));
            }
            else
            {
                AIBears[0].GetComponent<InteractionCollider>().isEating = false;
                StartCoroutine(AIPunch(0, false, .5f));
            }

            if (Random.Range(0, 2) == 1)
            {
                AIBears[1].GetComponent<InteractionCollider>().isEating = true;
                StartCoroutine(AIPunch(1, true, 1f));
            }
            else
            {
                AIBears[1].GetComponent<InteractionCollider>().isEating = false;
                StartCoroutine(AIPunch(1, false, .5f));
            }

            // Only the first two fallingObjects entries can be chosen for the next cycle.
            StartCoroutine(SpawnRandomObject(fallingObjects[Random.Range(0, 2)], 2f));
        }
        
    }

    IEnumerator AIPunch(int id, bool isEating, float coolDown)
    {
        // After a random 1.5 to 2 second delay, the bear is placed at child 0 of its animator when
        // eating or child 1 when punching. It is shown with the matching animation flag for half a
        // second, then reset and hidden.
        yield return new WaitForSeconds(Random.Range(1.5f, 2f));

        if (isEating)
        {
            openMouthSound[id].Play();
            AIBears[id].transform.position = AIBearsAnims[id].transform.GetChild(0).position;
            AIBearsAnims[id].SetBool("isEating", true);
        }
        else
        {
            // One of the first two punch clips is picked at random.
            hitSound[id].clip = punchClip[Random.Range(0, 2)];
            hitSound[id].Play();
            AIBears[id].transform.position = AIBearsAnims[id].transform.GetChild(1).position;
            AIBearsAnims[id].SetBool("isHitting", true);
        }
        AIBears[id].SetActive(true);


        yield return new WaitForSeconds(.5f);

        if (isEating)
        {
            openMouthSound[id].Stop();
            AIBearsAnims[id].SetBool("isEating", false);
        }
        else
        {
            AIBearsAnims[id].SetBool("isHitting", false);
        }
        AIBears[id].SetActive(false);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Spawner", true);
    }
}
