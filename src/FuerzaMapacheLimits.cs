/*
 * Border trigger for the player. On entry it locks tap input and reverses the hop step along the
 * axis given by this object's name: LeftLimit/RightLimit flip xValue, and DownLimit/UpLimit flip
 * yValue. Leaving re-enables input.
 */
using UnityEngine;

public class FuerzaMapacheLimits : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<FuerzaMachapeController_ctrl>())
        {
            FuerzaMachapeController_ctrl tempController = other.GetComponent<FuerzaMachapeController_ctrl>();
            tempController.inputEnabled = false;
            // Any other object name only locks input.
            if (this.name == "LeftLimit" || this.name == "RightLimit")
            {
                tempController.xValue *= -1f;
            }
            else if (this.name == "DownLimit" || this.name == "UpLimit")
            {
                tempController.yValue *= -1f;
            }
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<FuerzaMachapeController_ctrl>())
        {
            FuerzaMachapeController_ctrl tempController = other.GetComponent<FuerzaMachapeController_ctrl>();
            tempController.inputEnabled = true;
        }
    }
    
}
