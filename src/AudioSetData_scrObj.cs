using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creatable from the Assets menu under GameSetup/AudioSet List.
/// </summary>
[CreateAssetMenu(fileName = "NewAudioSet", menuName = "GameSetup/AudioSet List", order = 1)]
public class AudioSet_scrObj : ScriptableObject
{
    //Custom Types
    public List<AudioSetData_smodel> audioList = new List<AudioSetData_smodel>(2);

    public Object callerObj;
    public int selectedID;

    /// <summary>
    /// Gets all the names of the audio items .
    /// In addition, it manually resolves the list.
    /// </summary>
    public void GetNamesNoAlloc(ref string[] names)
    {
        if(audioList == null)
        {
            names = new string[0];
            return;
        }

        names = new string[audioList.Count];

        for (int i = 0; i < audioList.Count; i++)
        {
            names[i] = audioList[i].name;
        }
    }

      
}

/// <summary>
/// This data model is not use for PropertyDrawers ¡¡¡
/// </summary>
[System.Serializable]
public class AudioSetData_smodel
{
    public string name;
    public GameUtilities.AudioCustom_smodel audio = new GameUtilities.AudioCustom_smodel();

    /// <summary>
    /// New entries start with AudioCustom_smodel defaults.
    /// </summary>
    public AudioSetData_smodel()
    {
        name = "New Audio";
        audio = new GameUtilities.AudioCustom_smodel();
    }
}
