/*
 * Editor asset of localized exercise texts. Each exercise entry holds arrays of context,
 * good-feedback and bad-feedback texts. Each element pairs a name with a Portuguese and a Spanish
 * string chosen by a language number.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New LocationEx", menuName = "CC2Setup/LocationExCollSetup", order = 3)]
public class LocalizationCollExercise_scrObj : ScriptableObject
{
    public List<ExerciseCollText> exerciseList = new List<ExerciseCollText>(30);
}

[System.Serializable]
public class ExerciseCollText
{
    public string exerciseName;
    public TextColl[] context;
    public TextColl[] feedbackGood;
    public TextColl[] feedbackBad;
}

[System.Serializable]
public class LocalizedCollText
{

    [TextArea(2, 20)]
    public string portuguese;

    [TextArea(2, 20)]
    public string spanish;

    /// <summary>
    /// Language 1 returns portuguese; any other number, including 0 or 2, returns spanish.
    /// </summary>
    public string GetLocalizedText(int language)
    {
        switch (language)
        {
            case 1:
                return portuguese;         
            default:
                return spanish;
        }
    }
}

[System.Serializable]
public class TextColl
{
    public string exerciseNameContex;
    public LocalizedCollText text;
}
