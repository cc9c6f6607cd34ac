/*
 * Editor asset of in-game message lists. Each entry groups gameplay, second-player and tutorial
 * messages, each with a Portuguese and a Spanish version. The three text classes pick a version by
 * the same language-number rule.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New LocationExGameplay", menuName = "CC2Setup/LocationExGameplaySetup", order = 3)]
public class LocalizedTextGameplay_scrObj : ScriptableObject
{
    public List<TextExerciseGameplay> exerciseList = new List<TextExerciseGameplay>(30);
}

[System.Serializable]
public class TextExerciseGameplay
{
    public string nameText;
    public LocalizedTextGameplay[] msgGameplay;
    public LocalizedTextGameplay[] secondPlayer;
    public LocalizedTextTutorial[] textTutorial;
}
        
[System.Serializable]
public class LocalizedTextGameplay {

    [TextArea(2, 20)]
    public string portuguese;

    [TextArea(2, 20)]
    public string spanish;

    /// <summary>
    /// Returns portuguese for 1 and spanish for any other value.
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
public class LocalizedTextTutorial {

    [TextArea(2, 20)]
    public string portuguese;

    [TextArea(2, 20)]
    public string spanish;

    /// <summary>
    /// Same rule: 1 gives portuguese, anything else gives spanish.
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
public class LocalizedCollTextGameplay {

    [TextArea(2, 20)]
    public string portuguese;

    [TextArea(2, 20)]
    public string spanish;

    /// <summary>
    /// Language 1 reads portuguese; unknown numbers fall back to spanish.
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
