using UnityEngine;

/// <summary>
/// Cubic segments joined end to end: 3k + 1 points in local space, where each segment shares its
/// last point with the next. t runs from 0 to 1 over the whole spline.
/// </summary>
public class BezierSpline : MonoBehaviour {

	[SerializeField]
	private Vector3[] points;

	[SerializeField]
	private bool loop;

	/// <summary>
	/// A looped spline ends on its first point, so its last segment closes the path.
	/// </summary>
	public bool Loop {
		get {
			return loop;
		}
	}

	public int ControlPointCount {
		get {
			return points.Length;
		}
	}

	private int CurveCount {
		get {
			return (points.Length - 1) / 3;
		}
	}

	/// <summary>
	/// On a looped spline the first and last points are the same point, so moving one moves both.
	/// </summary>
	public void SetControlPoint (int index, Vector3 point) {
		points[index] = point;
		if (loop) {
			if (index == 0) {
				points[points.Length - 1] = point;
			}
			else if (index == points.Length - 1) {
				points[0] = point;
			}
		}
	}

	public Vector3 GetPoint (float t) {
		int i = GetCurveStart(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	private Vector3 GetVelocity (float t) {
		int i = GetCurveStart(ref t);
		// As in BezierCurve, subtracting transform.position leaves a direction.
		return transform.TransformPoint(
			Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)
		) - transform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}

	/// <summary>
	/// Turns the spline's t into the index of its segment's first point and the t within that
	/// segment. t of 1 or more gives the end of the last segment, below 0 the start of the first.
	/// </summary>
	private int GetCurveStart (ref float t) {
		if (t >= 1f) {
			t = 1f;
			return points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int i = (int)t;
		t -= i;
		return i * 3;
	}

	/// <summary>
	/// Appends one segment that goes on along the x axis from the last point.
	/// </summary>
	public void AddCurve () {
		Vector3 point = points[points.Length - 1];
		System.Array.Resize(ref points, points.Length + 3);
		point.x += 1f;
		points[points.Length - 3] = point;
		point.x += 1f;
		points[points.Length - 2] = point;
		point.x += 1f;
		points[points.Length - 1] = point;

		if (loop) {
			points[points.Length - 1] = points[0];
		}
	}

	/// <summary>
	/// Back to a single segment. Unity also calls this when the component is added or reset in
	/// the editor.
	/// </summary>
	public void Reset () {
		points = new Vector3[] {
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
	}
}
