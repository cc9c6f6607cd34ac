/*
 * On Awake, places frequency copies of each item along the spline, evenly spaced in t, parents
 * them here and optionally turns them to face along the spline.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour {

	public BezierSpline spline;
	
	public int frequency;

	public bool lookForward;

	public Transform[] items;

	private void Awake () {
		if (frequency <= 0 || items == null || items.Length == 0) {
			return;
		}
		float stepSize = frequency * items.Length;
		// With frequency 2 and 3 items there are 6 placements. Without Loop the step is 1/5, so
		// they land at t = 0, 0.2, ... 1; with Loop it is 1/6, so the last item stops short of t =
		// 1.
		if (spline.Loop || stepSize == 1f) {
			stepSize = 1f / stepSize;
		}
		else {
			stepSize = 1f / (stepSize - 1f);
		}
		int placementIndex = 0;
		for (int p = 0; p < frequency; p++)
		{
			for (int i = 0; i < items.Length; i++)
			{ 
				Transform item = Instantiate(items[i]);
				Vector3 position = spline.GetPoint(placementIndex * stepSize);
				item.transform.localPosition = position;
				if (lookForward) {
					item.transform.LookAt(position + spline.GetDirection(placementIndex * stepSize));
				}
				item.transform.parent = transform;

				placementIndex += 1;
			}
		}
	}
}
