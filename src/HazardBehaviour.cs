/*
 * Turns on Animator bool parameters at start from inspector flags. Each of the three motions sets
 * its own canAnim bool, and its mirror flag sets the matching animMirror bool only when that
 * motion is also enabled.
 */
using UnityEngine;

public class HazardBehaviour : MonoBehaviour
{
	public bool moveLeftAndRight;
	public bool moveUpAndDown;
	public bool rotate;

	public bool leftAndRightMirror;
	public bool upAndDownMirror;
	public bool rotateMirror;

	void Start()
	{
		if (moveLeftAndRight == true) {
			GetComponent<Animator> ().SetBool ("canAnim_1", true);
			if (leftAndRightMirror == true) {
				GetComponent<Animator> ().SetBool ("animMirror_1", true);
			}
		}

		if (moveUpAndDown == true) {
			GetComponent<Animator> ().SetBool ("canAnim_2", true);
			if (upAndDownMirror == true) {
				GetComponent<Animator> ().SetBool ("animMirror_2", true);
			}
		}

		if (rotate == true) {
			GetComponent<Animator> ().SetBool ("canAnim_3", true);
			if (rotateMirror == true) {
				GetComponent<Animator> ().SetBool ("animMirror_3", true);
			}
		}
	}
}
