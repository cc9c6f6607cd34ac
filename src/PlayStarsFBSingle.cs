/*
 * Callbacks that play the clip for star N when uiIndividual.amountStar is at least N. The
 * first-star sound also plays at zero, matching GoToFeedback showing the first star full at zero.
 */
using UnityEngine;
using GameUtilities;


public class PlayStarsFBSingle : MonoBehaviour 
{
    public Interfaz_manager uiIndividual;
    public AudioClip firstStar;
    public AudioClip secondStar;
    public AudioClip thirdStar;

	// Use this for initialization
	void Start () 
    {
	
	}
	

	void Update () 
    {
	
	}

    public void OnPlayFirstStar()
    {
		if(uiIndividual.amountStar>=1 || uiIndividual.amountStar==0)
		{
            GameUtilities.PlaySound.PlayOneShot(firstStar, 1);
		}
    }

    public void OnPlaySecondStar()
    {
		if(uiIndividual.amountStar>=2)
		{
            GameUtilities.PlaySound.PlayOneShot(secondStar, 1);
		}
    }

    public void OnPlayThirdStar()
    {
		if(uiIndividual.amountStar>=3)
		{
            GameUtilities.PlaySound.PlayOneShot(thirdStar, 1);
		}
    }
}
