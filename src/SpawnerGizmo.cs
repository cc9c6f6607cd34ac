/*
 * Draws a Spawner icon at this object's position in the Scene view.
 */
using UnityEngine;

public class SpawnerGizmo : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Spawner", true);
    }
}
