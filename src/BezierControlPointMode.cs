/*
 * Lists three modes for a Bezier control point: Free, Aligned and Mirrored.
 */
using UnityEngine;


public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}
