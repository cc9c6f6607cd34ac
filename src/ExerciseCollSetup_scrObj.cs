using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the collaborative scenes: the sub-exercise titles and the feedback panel labels.
/// </summary>
[CreateAssetMenu(fileName = "New ExerciseCollSetup", menuName = "CC2Setup/ExerciseCollSetup", order = 6)]
public class ExerciseCollSetup_scrObj : ScriptableObject
{
    public List<ExerciseCollSetup> exerciseList = new List<ExerciseCollSetup>(30);
}

[System.Serializable]
public class ExerciseCollSetup
{
    public string exerciseName;
    /// <summary>
    /// One title per sub-exercise, in the order of the scene's title texts.
    /// </summary>
    public LocalizedCollTextGameplay[] titleExercise;
    public LocalizedCollTextGameplay currentScore;
    public LocalizedCollTextGameplay highScore;
    public LocalizedCollTextGameplay finishDate;
    public LocalizedCollTextGameplay updateScoreGood;
    public LocalizedCollTextGameplay updateScoreFail;
}
