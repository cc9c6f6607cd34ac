/*
 * Shows the disclaimer in one of two languages and pages through it. PersistentData.languange 1
 * selects the Portuguese content and any other value the Spanish content. An object named PopUp
 * shows a single scrolling block; any other object lays the text out as pages 1200 units apart
 * horizontally and points the ScrollRect's content at the visible page. NextDisclaimerPage and
 * PrevDisclaimerPage find the current page by comparing disclaimerRect.content with each page,
 * then tween all pages sideways so the target sits at x 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class Disclaimer : MonoBehaviour
{
    public ScrollRect disclaimerRect;

    public RectTransform spanishDisclaimer;
    public RectTransform[] spanishPages;

    public RectTransform portugueseDisclaimer;
    public RectTransform[] portuguesePages;

    public Text accept;

    public void ShowDisclaimer()
    {
        if (PersistentData.languange == 1)
        {
            // The layout is chosen by GameObject name, so renaming the PopUp object switches it to
            // the paged layout.
            if (transform.name == "PopUp")
            {
                spanishDisclaimer.gameObject.SetActive(false);

                portugueseDisclaimer.gameObject.SetActive(true);
                
                disclaimerRect.content = portugueseDisclaimer;
            }
            else
            {
                spanishPages[0].gameObject.SetActive(false);
                spanishPages[1].gameObject.SetActive(false);

                portuguesePages[0].gameObject.SetActive(true);
                portuguesePages[1].gameObject.SetActive(true);
                portuguesePages[2].gameObject.SetActive(true);

                // Pages sit side by side 1200 units apart at the same height, with page 0 starting
                // at x 0 and the others to its right.
                portuguesePages[0].anchoredPosition = new Vector2(0, 6277);
                portuguesePages[1].anchoredPosition = new Vector3(1200, 6277);
                portuguesePages[2].anchoredPosition = new Vector3(2400, 6277);

                // The ScrollRect scrolls whichever page is its content, so content must follow the
                // visible page.
                disclaimerRect.content = portuguesePages[0];
            }

            accept.text = "ACEITAR";
        }
        else
        {
            if (transform.name == "PopUp")
            {
                spanishDisclaimer.gameObject.SetActive(true);

                portugueseDisclaimer.gameObject.SetActive(false);

                disclaimerRect.content = spanishDisclaimer;
            }
            else
            {
                spanishPages[0].gameObject.SetActive(true);
                spanishPages[1].gameObject.SetActive(true);

                portuguesePages[0].gameObject.SetActive(false);
                portuguesePages[1].gameObject.SetActive(false);
                portuguesePages[2].gameObject.SetActive(false);

                spanishPages[0].anchoredPosition = new Vector3(0, 3748);
                spanishPages[1].anchoredPosition = new Vector3(1200, 3748);
                disclaimerRect.content = spanishPages[0];
            }

            accept.text = "ACEPTAR";
        }
        
        // Slides this panel to local y 0 to bring it into view.
        iTween.MoveTo(gameObject, iTween.Hash("y", 0, "isLocal", true, "time", 0.5f));
    }

    public void CloseButton(GameObject disclaimer)
    {
        // Slides the panel down to local y -720, the same hiding position
        // ChooseLanguage.DeclineButton uses.
        iTween.MoveTo(disclaimer, iTween.Hash("y", -720, "isLocal", true, "time", 0.5f));
    }

    public void NextDisclaimerPage()
    {
        if (PersistentData.languange == 1)
        {
            // Shifting every page left by 1200 brings the next one to x 0: from page 0 the
            // positions become -1200, 0 and 1200. On the last page neither branch matches and
            // nothing moves.
            if (disclaimerRect.content == portuguesePages[0])
            {
                disclaimerRect.content = portuguesePages[1];

                iTween.MoveTo(portuguesePages[0].gameObject, iTween.Hash("x", -1200, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[1].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[2].gameObject, iTween.Hash("x", 1200, "isLocal", true, "time", 0.15f));
            }
            else if (disclaimerRect.content == portuguesePages[1])
            {
                disclaimerRect.content = portuguesePages[2];

                iTween.MoveTo(portuguesePages[0].gameObject, iTween.Hash("x", -2400, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[1].gameObject, iTween.Hash("x", -1200, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[2].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
            }
        }
        else
        {
            // The Spanish layout has two pages, so this goes to the second page; calling it again
            // repeats the same move.
            disclaimerRect.content = spanishPages[1];


            iTween.MoveTo(spanishPages[0].gameObject, iTween.Hash("x", -1200, "isLocal", true, "time", 0.15f));
            iTween.MoveTo(spanishPages[1].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
        }
    }

    public void PrevDisclaimerPage()
    {
        if (PersistentData.languange == 1)
        {
            // Reverses NextDisclaimerPage by shifting every page right by 1200; on page 0 nothing
            // moves.
            if (disclaimerRect.content == portuguesePages[1])
            {
                disclaimerRect.content = portuguesePages[0];

                iTween.MoveTo(portuguesePages[0].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[1].gameObject, iTween.Hash("x", 1200, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[2].gameObject, iTween.Hash("x", 2400, "isLocal", true, "time", 0.15f));
            }
            else if (disclaimerRect.content == portuguesePages[2])
            {
                disclaimerRect.content = portuguesePages[1];

                iTween.MoveTo(portuguesePages[0].gameObject, iTween.Hash("x", -1200, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[1].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
                iTween.MoveTo(portuguesePages[2].gameObject, iTween.Hash("x", 1200, "isLocal", true, "time", 0.15f));
            }
        }
        else
        {
            // Returns to the first Spanish page from either page.
            disclaimerRect.content = spanishPages[0];

            iTween.MoveTo(spanishPages[0].gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 0.15f));
            iTween.MoveTo(spanishPages[1].gameObject, iTween.Hash("x", 1200, "isLocal", true, "time", 0.15f));
        }
    }
}
