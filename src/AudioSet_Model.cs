using System.Collections.Generic;
using UnityEngine;
using GameUtilities;


/// <summary>
/// Class that contains the sequences audios to access from the sets or sequences of audios
/// </summary>
public class AudioSet_Model : MonoBehaviour
{
    public GameAudio_GModel gameAudio;
    public List<AudioData> audioList;

    private void Awake()
    {
    }

    /// <summary>
    /// Return the info of the audio file
    /// </summary>
    /// <param name="name">Name.</param>
    public AudioData GetAudio(string name)
    {
        if (audioList == null)
            return null;

        // Returns the first exact name match. Returns null when none matches or the list is null.
        return audioList.Find(i => i.name == name);
    }
}
