/*
 * Fills seven labels with localized text when the scene starts, indexing each experienceInfo array
 * by PersistentData.languange. The language must already be set, as DisclaimerCheck or
 * ChooseLanguage do, and every array needs an entry at that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExperienceLocalizationInfo : MonoBehaviour
{
    public LocalizationInfoSet_scrObj localizationInfo;

    public Text whereAreYou;
    public Text inside;
    public Text outside;
    public Text leftSign;
    public Text rightSign;
    public Text howDoYouFeel;
    public Text good;

    void Start()
    {
        whereAreYou.text = localizationInfo.experienceInfo.whereAreYou[PersistentData.languange];
        inside.text = localizationInfo.experienceInfo.inside[PersistentData.languange];
        outside.text = localizationInfo.experienceInfo.outside[PersistentData.languange];
        leftSign.text = localizationInfo.experienceInfo.leftSign[PersistentData.languange];
        rightSign.text = localizationInfo.experienceInfo.rightSign[PersistentData.languange];
        howDoYouFeel.text = localizationInfo.experienceInfo.howDoYouFeel[PersistentData.languange];
        good.text = localizationInfo.experienceInfo.good[PersistentData.languange];
    }
}
