/*
 * Handles objects entering a character's punch or mouth trigger. Depending on isEating and whether
 * the object is tagged Wood, it plays a sound and either spawns debris chunks or starts the
 * swallow animation. It then destroys the object and reports it to CharacterBehaviour_ctrl.HitInfo
 * for scoring.
 */
using UnityEngine;

public class InteractionCollider : MonoBehaviour 
{
    public CharacterBehaviour_ctrl CB;
    public AudioSource hitSound, eatingSound;
    public AudioClip woodenHit, gulp, headHit, fishHit;
    public bool isAI;
    public bool isEating;
    public GameObject[] woodChunks, fishChunks;

    void OnTriggerEnter(Collider other) 
    {
        if (isEating)
        {
            if (other.tag == "Wood")
            {
                SpawnChunks(woodChunks, other.transform);
                hitSound.clip = headHit;
                hitSound.Play();
            }
            else
            {
                CB.GetComponent<Animator>().SetBool("isSwallowing", true);
                eatingSound.clip = gulp;
                eatingSound.Play();
            }
        }
        else
        {
            if (other.tag == "Wood")
            {
                SpawnChunks(woodChunks, other.transform);
                hitSound.clip = woodenHit;
                hitSound.Play();
            }

            else
            {
                SpawnChunks(fishChunks, other.transform);
                hitSound.clip = fishHit;
                hitSound.Play();
            }
        }
        Destroy(other.gameObject);
        // Destroy takes effect at the end of the frame, so the tag is still readable in HitInfo.
        CB.HitInfo(other.gameObject, isAI);
    }

    void SpawnChunks(GameObject[] chunks, Transform other)
    {
        // Chunk i spawns at the hit object's child i, so the object needs at least as many
        // children as there are chunks. Each chunk gets a random force and torque and is removed
        // after 4 s.
        for (int i = 0; i < chunks.Length; ++i) 
        {
		    GameObject chunk = Instantiate(chunks[i], other.GetChild(i).position, other.GetChild(i).rotation);
		    chunk.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(500,-500), Random.Range(500,-500)));				
		    chunk.GetComponent<Rigidbody2D>().AddTorque(Random.Range(500,-500));
		    Destroy(chunk, 4);
        }
    }
}
