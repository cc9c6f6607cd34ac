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
    public LocalizedAudio[] contex;
    public LocalizedAudio[] feedbackGood;
    public LocalizedAudio[] feedbackBad;
}
