/*
 * Caches the Animator at Start, optionally plays a named state at once, and lets other code fire
 * Animator triggers by name.
 */
using UnityEngine;

public class CharacterContx_ctrl : MonoBehaviour
{
    Animator animCharContx;

    public bool playOnStart;
    public string startAnimation;

    void Start()
    {
        animCharContx = GetComponent<Animator>();

        if (playOnStart)
            animCharContx.Play(startAnimation);
    }

    void Update()
    {

    }

    public void PlayAnimationChar(string nameAnim)
    {
        // Needs Start to have cached the Animator first.
        animCharContx.SetTrigger(nameAnim);
    }
}
