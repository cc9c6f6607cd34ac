/*
 * Serializable settings for one named clip: mixer group, loop flag, volume, pitch, spatial blend
 * and semitone options, found by name through AudioSet_Model.GetAudio.
 */
using UnityEngine.Audio;
using UnityEngine;

namespace GameUtilities
{
    [System.Serializable]
    public class AudioData
    {
        public string name = "New Audio";
        public AudioMixerGroup audioGroup;
        public AudioClip audioClip;

        public bool loop;

        [Range(0, 1)]
        public float volume = 1;

        [Range(-3, 3)]
        public float pitch = 1;

        [Range(0, 1)]
        public float spatialBlend;

        [Tooltip("Define more than one semitones for randomize the audio pitch")]
        public bool usePitchBySemitone;

        public float semitoneOffset = -4;
        public float[] semitone= new float[0];

        /// <summary>
        /// The constructor repeats the field defaults, and semitone starts as an empty array.
        /// </summary>
        public AudioData()
        {
            name = "New Audio";
            volume = 1;
            pitch = 1;
            spatialBlend = 0;
            semitoneOffset = -4;
        }
    }
}
