using System.Collections.Generic;
using GameUtilities;
using UnityEngine;

public class AudioSet_Manager : MonoBehaviour
{
    public GameAudio_GModel gameAudioSet;

    /// <summary>
    /// Holds inspector-assigned data only; its Unity callbacks do nothing.
    /// </summary>
    public List<AudioData> allSceneAudios;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
