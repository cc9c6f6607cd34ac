/*
 * When OnEndAnim runs, the game clip plays at full volume and this object deactivates itself.
 */
using UnityEngine;

public class EndCountdownAnim : MonoBehaviour
{
    public AudioSource music;
    public AudioClip gameMusicClip;

    public void OnEndAnim()
    {
        music.clip = gameMusicClip;
        music.volume = 1.0f;
        music.Play();

        gameObject.SetActive(false);
    }
}
