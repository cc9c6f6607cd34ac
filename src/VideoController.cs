/*
 * An empty component whose RequireComponent attribute makes Unity add an AudioSource alongside it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class VideoController : MonoBehaviour
{
    
}
