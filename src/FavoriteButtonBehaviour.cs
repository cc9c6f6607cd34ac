/*
 * BeginAnimation sets the Animator bool begin on the given image; ResetButton clears it and makes
 * this object's Button clickable again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FavoriteButtonBehaviour : MonoBehaviour
{
    public Sprite firstFrame;

    public void BeginAnimation(Image animation)
    {
        animation.GetComponent<Animator>().SetBool("begin", true);
    }

    public void ResetButton(Image favoriteButton)
    {
        favoriteButton.GetComponent<Animator>().SetBool("begin", false);
        GetComponent<Button>().interactable = true;
    }
}
