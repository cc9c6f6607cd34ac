using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New AudioLocationEx", menuName = "CC2Setup/AudioLocationExCollSetup", order = 5)]
public class AudioLocalizationColl_scrObj : ScriptableObject
{
    public List<ExerciseCollAudio> exerciseList = new List<ExerciseCollAudio>(30);
}

/// <summary>
/// The narrator clips of a collaborative exercise, one per sub-exercise in each slot.
/// </summary>
[System.Serializable]
public class ExerciseCollAudio
{
    public string exerciseName;
    public LocalizedCollAudio[] contex;
    public LocalizedCollAudio[] feedbackGood;
    public LocalizedCollAudio[] feedbackBad;
}

[System.Serializable]
public class LocalizedCollAudio
{
    public AudioClip portuguese;
    public AudioClip spanish;

    /// <summary>
    /// A language of 1 selects Portuguese. Any other value falls back to Spanish.
    /// </summary>
    public AudioClip GetLocalizedAudio(int language)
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
