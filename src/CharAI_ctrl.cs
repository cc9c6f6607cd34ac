/*
 * Abstract MonoBehaviour base whose subclasses implement OnUpdateInputs, receiving a life-points
 * value.
 */
using UnityEngine;

public abstract class CharAI_ctrl : MonoBehaviour
{
    public abstract void OnUpdateInputs(float lifePoints);
}
