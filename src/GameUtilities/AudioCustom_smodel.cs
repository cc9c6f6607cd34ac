using UnityEngine.Audio;
using UnityEngine;

namespace GameUtilities
{
    /// <summary>
    /// Base model for uses of the audio.
    /// </summary>
    [System.Serializable]
    public class AudioCustom_smodel
    {
        public AudioClip audioClip;
        public AudioMixerGroup output;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;
        public int priority = 128;

        public PitchMode pitchMode;
        public float maxPitch ;
        public float minPitch;
        public float semitoneOffset;


        public float[] semitones;

        /// <summary>
        /// Repeats the field defaults so objects built in code match serializer defaults. The
        /// single semitone 0 gives a pitch of 2^(offset/12).
        /// </summary>
        public AudioCustom_smodel()
        {
            priority = 128;
            volume = 1;
            pitch = 1;
            spatialBlend = 0;
            maxPitch = 1.5f;
            minPitch = 0.5f;
            semitones = new float[1];
            semitoneOffset = 0;

            
            
        }

        /// <summary>
        /// Only a clip and a mixer group are required; volume and pitch are not checked.
        /// </summary>
        public bool IsAvalible()
        {
            if (audioClip == null)
                return false;

            if (output == null)
                return false;

            return true;
        }

        /// <summary>
        /// Sets the audio source properties.
        /// </summary>
        /// <param name="audioSource">Audio source.</param>
        /// <param name="loop">If the audio plays in loop</param>
        public void SetAudioSource(AudioSource audioSource,bool loop)
        {
            // Each property is written only when it differs. This method sets values but does not
            // start playback.
            if (audioSource.clip != audioClip)
                audioSource.clip = audioClip;

            if(audioSource.outputAudioMixerGroup != output)
                audioSource.outputAudioMixerGroup = output;

            if (audioSource.priority != priority)
                audioSource.priority = priority;

            if (audioSource.volume != volume)
                audioSource.volume = volume;

            if (audioSource.spatialBlend != spatialBlend)
                audioSource.spatialBlend = spatialBlend;

            if (audioSource.loop != loop)
                audioSource.loop = loop;


            // Pitch equals 2^(semitones/12): 12 gives 2.0, -12 gives 0.5, and 7 gives about 1.498.
            if (pitchMode == PitchMode.RandomRange)
                audioSource.pitch = Random.Range(minPitch, maxPitch);
            else if (pitchMode == PitchMode.RandomSemitone && semitones.Length > 0)
            {
                float selectedSemitone = semitones[Random.Range(0, semitones.Length)];

                audioSource.pitch = Mathf.Pow(2, (selectedSemitone + semitoneOffset)/ 12.0f);
            }
            else
                audioSource.pitch = pitch;

            



        }

        /// <summary>
        /// Plays the one shot. Undesirable, without obeject pooling, create resource leaks until 
        /// the sounds are played and reproducing in the game builder.
        /// </summary>
        /// <param name="audioSource">Audio source.</param>
        public void PlayOneShot(AudioSource audioSource)
        {
            // The source's clip and volume are left untouched; volume is passed as PlayOneShot's
            // scale.
            if (audioSource.outputAudioMixerGroup != output)
                audioSource.outputAudioMixerGroup = output;

            if (audioSource.priority != priority)
                audioSource.priority = priority;

            if (audioSource.spatialBlend != spatialBlend)
                audioSource.spatialBlend = spatialBlend;

            if (pitchMode == PitchMode.RandomRange)
                audioSource.pitch = Random.Range(minPitch, maxPitch);
            else if (pitchMode == PitchMode.RandomSemitone && semitones.Length > 0)
            {
                float selectedSemitone = semitones[Random.Range(0, semitones.Length)];

                audioSource.pitch = Mathf.Pow(2, (selectedSemitone + semitoneOffset)/12.0f);
            }
            else
                audioSource.pitch = pitch;

            audioSource.PlayOneShot(audioClip, volume);
        }

        /// <summary>
        /// Modes to define the pitch of an AudioSource
        /// </summary>
        public enum PitchMode
        {
            /// <summary>
            /// Use the main pitch value
            /// </summary>
            Unique,
            /// <summary>
            /// Randomize the pitch based on Min and Max Pitch
            /// </summary>
            RandomRange,
            /// <summary>
            /// Randomize the pitch based on the values of semitone
            /// </summary>
            RandomSemitone
        }
    }
}
