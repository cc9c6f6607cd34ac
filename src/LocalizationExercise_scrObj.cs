/*
 * Editor asset that holds, for each exercise, one context text and one good and one bad feedback
 * text. Each text has a Portuguese and a Spanish version.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New LocationEx", menuName = "CC2Setup/LocationExSetup", order = 2)]
public class LocalizationExercise_scrObj : ScriptableObject
{
    public List<ExerciseText> exerciseList = new List<ExerciseText>(30);
}

[System.Serializable]
public class ExerciseText
{
    public string exerciseName;
    public LocalizedText context;
    public LocalizedText feedbackGood;
    public LocalizedText feedbackBad;
}

[System.Serializable]
public class LocalizedText
{

    [TextArea(2, 20)]
    public string portuguese;

    [TextArea(2, 20)]
    public string spanish;

    /// <summary>
    /// Only 1 selects portuguese; every other value selects spanish.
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
