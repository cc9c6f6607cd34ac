/*
 * Editor asset holding per-exercise configuration. Each entry has a child and a parent set of
 * three difficulty levels, and each level gives a duration and three star point values.
 * Controllers use the child set for ages at or below ageChild.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New ExerciseSetup", menuName = "CC2Setup/ExerciseSetup", order = 1)]
public class ExerciseSetup_scrObj : ScriptableObject
{
    //Age limit for a list of exercise parameters 
    public int ageChild;
    /// <summary>
    /// 30 is only the initial capacity; the list starts empty until entries are added in the
    /// inspector.
    /// </summary>
    public List<ProfileData> exerciseList = new List<ProfileData>(30);
}

[System.Serializable]
public class ExerciseData
{
    public float exerciseDuration;
    public float pointsForStar1;
    public float pointsForStar2;
    public float pointsForStar3;

    public ExerciseData()
    {
        // These defaults apply to new levels: 20 s with stars at 10, 20 and 30 points.
        this.exerciseDuration = 20f;
        this.pointsForStar1 = 10f;
        this.pointsForStar2 = 20f;
        this.pointsForStar3 = 30f;
    }
}

[System.Serializable]
public class DifficultyLevelsData
{
    public ExerciseData level1;
    public ExerciseData level2;
    public ExerciseData level3;
}

[System.Serializable]
public class ProfileData
{
    public string exerciseName;
    public DifficultyLevelsData child;
    public DifficultyLevelsData parent;
}
