/*
 * Defines an asset, created from the GameSetup/ExerciseImageSet menu, holding four sprite lists in
 * ImageSetData plus tips with text and audio, mini-game images, warm-ups and stretches.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewExerciseImage", menuName = "GameSetup/ExerciseImageSet", order = 1)]
public class ExerciseImageSet_scrObj : ScriptableObject
{
    public ImageSetData exerciseImageSet;

    public TipSet[] tips = new TipSet[0];

    public Sprite[] miniGames = new Sprite[5];

    public Sprite[] warmUps = new Sprite[0];

    public Sprite[] stretches = new Sprite[0];
}

[System.Serializable]
public class ImageSetData
{
    public Sprite[] individualInside;
    public Sprite[] dualInside;
    public Sprite[] individualOutside;
    public Sprite[] dualOutside;
}

[System.Serializable]
public class TipSet
{
    public Sprite tipImage;

    /// <summary>
    /// TextArea shows each tip name as a box of 2 to 20 lines in the inspector.
    /// </summary>
    [TextArea(2, 20)]
    public string[] tipName;

    public string[] tipDescription;

    public AudioClip[] tipAudio;
}
