/*
 * Holds hidden inspector data: an offset, default UVs and an initialized flag.
 */
using UnityEngine;

public class Puppet2D_SortingLayer : MonoBehaviour {

	[HideInInspector]
	public Vector2 offsetAmount;
	[HideInInspector]
	public Vector2[] uvsDefault;
	[HideInInspector]
	public bool initialized;
}
