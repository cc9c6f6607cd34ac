/*
 * Lists three walking modes for a spline walker: Once, Loop and PingPong.
 */
using UnityEngine;


public enum SplineWalkerMode {
    Once,
    Loop,
    PingPong
}
