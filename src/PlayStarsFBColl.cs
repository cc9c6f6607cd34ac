/*
 * Exposes the same three star callbacks as the other star players, but their bodies do nothing.
 */
using UnityEngine;
using GameUtilities;


public class PlayStarsFBColl : MonoBehaviour 
{
	public Interfaz_Col_manager uiIndividual;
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

	}

	public void OnPlaySecondStar()
	{

	}
	
	public void OnPlayThirdStar()
	{

	}
}
