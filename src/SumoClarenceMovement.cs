/*
 * Slides the goalkeeper sideways between x -1.4 and 1.4 at height 1.2 while canMove is set,
 * stopping while hasTheBall is true.
 */
using UnityEngine;

public class SumoClarenceMovement : MonoBehaviour
{
    private float movementTime;
    public bool canMove;
    public bool hasTheBall;

    // Use this for initialization
    void Start()
    {
        // A random sign and an integer offset of -1 or 0 give each instance its own phase.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            movementTime = Time.time + UnityEngine.Random.Range(-1, 1);
        }
        else
        {
            movementTime = -Time.time - UnityEngine.Random.Range(-1, 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (canMove && hasTheBall == false)
        {
            transform.position = new Vector3(Mathf.Sin(Time.time - movementTime) * 1.4f, 1.2f, 0);

        }
    }
}
