/*
 * Gives a button a pressed look by nudging its icon 3 units left and 4 down, then back, and
 * briefly locks the button after release.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventButtonDisplacement : MonoBehaviour
{
    public Image iconBtn;
    Button btn;

    void Start()
    {
        btn = GetComponent<Button>();
        btn.interactable = true;
    }

    public void DisplacementIcon()
    {
        // RefreshPositionIcon adds the same (3, 4) back, so the two calls must pair or the icon's
        // position shifts by that offset each time.
        iconBtn.rectTransform.anchoredPosition = new Vector2(iconBtn.rectTransform.anchoredPosition.x - 3, iconBtn.rectTransform.anchoredPosition.y - 4);
    }

    public void RefreshPositionIcon()
    {
        GameUtilities.PlaySound.PlayOneShot(PersistentData.effectsGroup, "sfx_menu_switch_1", 1f);
        iconBtn.rectTransform.anchoredPosition = new Vector2(iconBtn.rectTransform.anchoredPosition.x + 3, iconBtn.rectTransform.anchoredPosition.y + 4);

        // Timeline: 0.1 s after release the button stops being interactable, and 0.5 s after that
        // it is enabled again, about 0.6 s in all.
        Invoke("DeactivateBtn", 0.1f);
    }

    public void DeactivateBtn()
    {
        btn.interactable = false;
        Invoke("ActivateBtn", 0.5f);
    }

    public void ActivateBtn()
    {
        btn.interactable = true;
    }
}
