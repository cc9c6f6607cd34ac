/*
 * While play is set, moves this object along the spline, advancing progress by Time.deltaTime /
 * duration and optionally facing along the spline.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour {
	
	public BezierSpline spline;
	
	public float duration;
	
	public bool lookForward;

	public SplineWalkerMode mode;

	[Range(0f, 1f)]
	public float progress;

	public bool play;
	
	private bool goingForward = true;

	void Update () {
		if(play)
        {
			if (goingForward)
			{
				progress += Time.deltaTime / duration;
				// Once clamps progress at 1, and Loop wraps 1.1 to 0.1. Any other mode reflects
				// 1.1 to 0.9 and reverses direction.
				if (progress > 1f)
				{
					if (mode == SplineWalkerMode.Once)
					{
						progress = 1f;
					}
					else if (mode == SplineWalkerMode.Loop)
					{
						progress -= 1f;
					}
					else
					{
						progress = 2f - progress;
						goingForward = false;
					}
				}
			}
			else
			{
				progress -= Time.deltaTime / duration;
				if (progress < 0f)
				{
					// Going backward, a negative progress is mirrored (-0.1 becomes 0.1) and the
					// walker turns forward again.
					progress = -progress;
					goingForward = true;
				}
			}

			Vector3 position = spline.GetPoint(progress);
			transform.position = position;

			if (lookForward)
			{
				transform.LookAt(position + spline.GetDirection(progress));
			}
		}
	}

	public void Play()
	{
		progress = 0f;
		play = true;
	}
}
