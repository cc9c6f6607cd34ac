/*
 * Toggles two characters between a home and a forward position on mouse clicks while a round runs.
 * A click on the left half of the screen moves the left character, and any other click moves the
 * right one.
 */
using UnityEngine;
using UnityEngine.UI;

public class AthleteController_ctrl : MonoBehaviour 
{
	public GameObject leftChar, rightChar;
	public AthleteGameInfo_manager AGI;
	public bool isLeft = true, isRight = true;
	public float moveTime = 0.25f;
	void Start () 
	{

	}
	
	void Update () 
	{
		if (AGI.beginPlay && !AGI.gameOver) 
		{
			if (Input.GetMouseButtonDown(0)) 
			{
				if (Input.mousePosition.x <= Screen.width * 0.5f) 
				{					
					// isLeft true means the left character is at home (x −5.80). A click stops any
					// running tween and sends it forward to −1.50, and the next click tweens it
					// back.
					if (isLeft) 
					{
						isLeft = false;
						if (leftChar.GetComponent("iTween") as iTween) {
							iTween.Stop(leftChar);
						}
						iTween.MoveTo(leftChar, iTween.Hash("x", -1.50f, "time", moveTime));
					}else 
					{
						isLeft = true;
						iTween.MoveTo(leftChar, iTween.Hash("x", -5.80f, "time", moveTime));
					}				
				}
				else if (Input.mousePosition.x >= Screen.width * 0.5f) 
				{									
					if (isRight) 
					{
						isRight = false;
						if (rightChar.GetComponent("iTween") as iTween) {
							iTween.Stop(rightChar);
						}
						iTween.MoveTo(rightChar, iTween.Hash("x", 1.50f, "time", moveTime));
					}else 
					{
						isRight = true;
						iTween.MoveTo(rightChar, iTween.Hash("x",5.80f, "time", moveTime));
					}						
				}
			}
		}
	}
}
