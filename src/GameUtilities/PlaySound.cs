using UnityEngine.Audio;
using UnityEngine;

namespace GameUtilities
{
    /// <summary>
    /// Plays clips once without a source in the scene: each call makes a temporary AudioSource,
    /// routed to the given mixer group, that is destroyed when the clip has ended.
    /// </summary>
    public static class PlaySound
    {
        public static void PlayOneShot(AudioMixerGroup output, AudioClip audioClip, float volume)
        {
            AudioSource audioSource = CreateAudioSource(null, false);
            audioSource.outputAudioMixerGroup = output;
            audioSource.PlayOneShot(audioClip, volume);

            Object.Destroy(audioSource.gameObject, audioClip.length);
        }

        public static void PlayOneShot(AudioMixerGroup output, AudioClip audioClip)
        {
            PlayOneShot(output, audioClip, 1f);
        }

        /// <summary>
        /// Without a mixer group the source plays straight to the listener.
        /// </summary>
        public static void PlayOneShot(AudioClip audioClip, float volume)
        {
            PlayOneShot(null, audioClip, volume);
        }

        public static void PlayOneShot(AudioClip audioClip)
        {
            PlayOneShot(null, audioClip, 1f);
        }

        /// <summary>
        /// The clip is loaded by name from a Resources folder.
        /// </summary>
        public static void PlayOneShot(AudioMixerGroup output, string clipName, float volume)
        {
            PlayOneShot(output, Resources.Load<AudioClip>(clipName), volume);
        }

        /// <summary>
        /// Uses the model's clip, mixer group, volume and pitch mode. The source lives as long as
        /// the clip takes at the chosen pitch.
        /// </summary>
        public static void PlayOneShot(AudioCustom_smodel audio)
        {
            AudioSource audioSource = CreateAudioSource(null, false);
            audio.PlayOneShot(audioSource);

            Object.Destroy(audioSource.gameObject, audio.audioClip.length / audioSource.pitch);
        }

        /// <summary>
        /// Creates a child object of parent (or a root object when parent is null) holding an
        /// AudioSource that loops or not as asked.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="loop">If the audio plays in loop</param>
        public static AudioSource CreateAudioSource(Transform parent, bool loop)
        {
            GameObject audioObject = new GameObject("AudioSource");
            audioObject.transform.SetParent(parent, false);

            AudioSource audioSource = audioObject.AddComponent<AudioSource>();
            audioSource.loop = loop;

            return audioSource;
        }
    }
}
