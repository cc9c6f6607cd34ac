/*
 * Finds the GameController's manager at start, and removes its own object from foodOnLevel when
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AthleteFoodInfo : MonoBehaviour 
{
	public AthleteGameInfo_manager AGI;

	void Start () 
	{
		AGI = GameObject.FindGameObjectWithTag("GameController").GetComponent<AthleteGameInfo_manager>();
	}

	void OnDestroy() 
	{
			AGI.foodOnLevel.Remove(this.gameObject);
	}
}
