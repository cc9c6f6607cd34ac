/*
 * Steps a tutorial animator through screens 1 to 4 using the NextScreenTuto integer and shows the
 * text for the current screen, Spanish for language 0 and Portuguese otherwise. Screen 4 updates
 * only the animator; after it, presses do nothing until CloseTutorialColl resets the count to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialColl_ctrl : MonoBehaviour 
{
	public Animator animTutorial;
	
	public int numberScreen;
    public Text textTutorial;

    [TextArea(2,20)]
    public string[] localizedTextTutorial_ESP;
    [TextArea(2,20)]
    public string[] localizedTextTutorial_POR;


    // Use this for initialization
    void Start () 
    {
        if(PersistentData.languange == 0)
        {
            SetTextSpanish();
        }
        else
        {
            SetTextPortuguese();
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void NextScreenTutorial()
    {
		numberScreen ++;
		if(numberScreen<4){
			animTutorial.SetInteger("NextScreenTuto", numberScreen);
            if (PersistentData.languange == 0)
            {
                SetTextSpanish();
            }
            else
            {
                SetTextPortuguese();
            }
        }
        else if (numberScreen == 4)
        {
            animTutorial.SetInteger("NextScreenTuto", numberScreen);
        }
    }

    public void CloseTutorialColl()
    {
        numberScreen = 0;   
        this.gameObject.SetActive(false);
    }

    public void SetTextSpanish()
    {
       // Both text arrays need entries for indices 0 to 3.
       textTutorial.text = localizedTextTutorial_ESP[numberScreen];
    }

    public void SetTextPortuguese()
    {
        textTutorial.text = localizedTextTutorial_POR[numberScreen];
    }
    
}
