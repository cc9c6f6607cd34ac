/*
 * Holds, in a ScriptableObject, one entry per exercise with context, good-feedback and
 * bad-feedback clips in two languages. LocalizedAudio returns the Portuguese clip for language 1
 * and the Spanish clip for any other value.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New AudioLocationEx", menuName = "CC2Setup/AudioLocationExSetup", order = 4)]
public class AudioLocalization_scrObj : ScriptableObject
{
    /// <summary>
    /// 30 is only the initial capacity; the list starts empty.
    /// </summary>
    public List<ExerciseAudio> exerciseList = new List<ExerciseAudio>(30);
}

/// <summary>
/// The narrator clips of a single exercise, the audio twin of ExerciseText.
/// </summary>
[System.Serializable]
public class ExerciseAudio
{
    public string exerciseName;
    public LocalizedAudio contex;
    public LocalizedAudio feedbackGood;
    public LocalizedAudio feedbackBad;
}

[System.Serializable]
public class LocalizedAudio
{
    public AudioClip portuguese;
    public AudioClip spanish;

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
