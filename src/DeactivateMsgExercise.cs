/*
 * Hides the assigned exercise message object when DeactivateAnim is called.
 */
using UnityEngine;

public class DeactivateMsgExercise : MonoBehaviour
{
    public GameObject msgExercise;
    void Start()
    {

    }

    void Update()
    {

    }

    public void DeactivateAnim()
    {
        msgExercise.SetActive(false);
    }
}
