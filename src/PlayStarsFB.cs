/*
 * Animation callbacks that play the clip for star N when uiDuo.amountAux is at least N; the
 * first-star sound also plays at zero.
 */
using UnityEngine;
using GameUtilities;


public class PlayStarsFB : MonoBehaviour 
{
	public Interfaz_Duo_manager uiDuo;
	public AudioClip firstStar;
	public AudioClip secondStar;
	public AudioClip thirdStar;
	
	void Start () 
	{
	
	}
	

	void Update () 
	{
	
	}

	public void OnPlayFirstStar()
	{
		if(uiDuo.amountAux>=1 || uiDuo.amountAux==0)
		{
			GameUtilities.PlaySound.PlayOneShot(firstStar, 1);
		}
	}
	
	public void OnPlaySecondStar()
	{
		if(uiDuo.amountAux>=2)
		{
			GameUtilities.PlaySound.PlayOneShot(secondStar, 1);
		}
	}
	
	public void OnPlayThirdStar()
	{
		if(uiDuo.amountAux>=3)
		{
			GameUtilities.PlaySound.PlayOneShot(thirdStar, 1);
		}
	}
}
