/*
 * Holds inspector-assigned references to three warm-up images and three step images.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExerciseImages : MonoBehaviour
{
    public Image warmUp_1;
    public Image warmUp_2;
    public Image warmUp_3;

    public Image step_1;
    public Image step_2;
    public Image step_3;
}
