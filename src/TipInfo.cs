/*
 * Holds UI references for one tip: its name and description labels, its image and a number.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipInfo : MonoBehaviour
{
	public Text tipName;
	public Text tipDescription;
	public int tipNumber;
	public Image tipImage;
}
