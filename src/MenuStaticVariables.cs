/*
 * Holds one static string that any script can reach without an instance.
 */
using UnityEngine;

public class MenuStaticVariables : MonoBehaviour
{
	public static string wtf ;
}
