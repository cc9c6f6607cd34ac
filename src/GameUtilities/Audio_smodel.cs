using UnityEngine;


namespace GameUtilities
{
    /// <summary>
    /// Customized model to use the extern or intern audios in the game
    /// </summary>
    [System.Serializable]
    public class Audio_smodel
    {
        //Audio represent the AudioSet manager try to create. This represent an option to use audio script API or locally options.
        //In other case he audio is manager file through the Audio Event Manager

        public AudioSet_scrObj audioSet;
        /// <summary>
        /// Index into audioSet.audioList, read only when isCustom is false.
        /// </summary>
        public int audioID;

        public AudioCustom_smodel audio;
        public AudioSource audioSource;
        /// <summary>
        /// When true, the inline audio is used; when false, the entry selected from audioSet is
        /// used.
        /// </summary>
        public bool isCustom;


        /// <summary>
        /// Same checks as the logging overload, without output. In custom mode, audio itself must
        /// already be assigned.
        /// </summary>
        public bool IsAvalible()
        {
            //If the instructions are null no are avalibles
            if(isCustom)
            {
                //Avoid audio and output group null

                if (audio.audioClip == null)
                    return false;

                if (audio.output == null)
                    return false;
            }
            else
            {
                if (audioSet == null)
                    return false;

                if (audioSet.audioList == null)
                    return false;

                // Rejects an empty list and an index at or past the end.
                if((audioSet.audioList.Count <= 0) || (audioID >= audioSet.audioList.Count))
                    return false;

                if (audioSet.audioList[audioID].audio == null)
                    return false;

                if (audioSet.audioList[audioID].audio.audioClip == null)
                    return false;

                if (audioSet.audioList[audioID].audio.output == null)
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Is available the specified debugObj.
        /// </summary>
        /// <param name="debugObj">Debug object.</param>
        public bool IsAvalible(Object debugObj)
        {
            //If the instructions are null no are avalibles
            if (isCustom)
            {
                //Avoid audio and output group null

                if (audio.audioClip == null)
                {
                    Debug.Log("Audio_smodel: Miss custom AudioClip (AudioCLip) ", debugObj);
                    return false;
                }

                if (audio.output == null)
                {
                    Debug.Log("Audio_smodel: Miss custom Output (AudioMixerGroup) ", debugObj);
                    return false;
                }
            }
            else
            {
                if (audioSet == null)
                {
                    Debug.Log("Audio_smodel: Miss AudioSet (AudioSet_scrObj) ", debugObj);
                    return false;
                }

                if (audioSet.audioList == null)
                {
                    Debug.Log("Audio_smodel: The AudioSet list is null", debugObj);
                    return false;
                }



                if (audioSet.audioList.Count <= 0)
                {
                    Debug.Log("Audio_smodel:  The AudioSet list is empty ", debugObj);
                    return false;
                }

                if (audioID >= audioSet.audioList.Count)
                {
                    Debug.Log("Audio_smodel:  Audio not found in AudioSet list", debugObj);
                    return false;
                }

                if (audioSet.audioList[audioID].audio == null)
                {
                    Debug.Log("Audio_smodel: The audio required in AudioSet is null", debugObj);
                    return false;
                }

                if (audioSet.audioList[audioID].audio.audioClip == null)
                {
                    Debug.Log("Audio_smodel: Miss AudioClip(AudioCLip) in AudioSet", debugObj);
                    return false;
                }



                if (audioSet.audioList[audioID].audio.output == null)
                {
                    Debug.Log("Audio_smodel: Miss Output(AudioMixerGroup) in AudioSet", debugObj);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Plays the one shot.
        /// </summary>
        /// <param name="audioSource">Audio source where the audio would be played</param>
        public void PlayOneShot(AudioSource audioSource)
        {
            // Makes no availability check. A set entry that does not resolve is skipped silently,
            // so call IsAvalible first.
            if(isCustom)
                audio.PlayOneShot(audioSource);
            else
            {
                // audioSet.audioList must not be null when this line is reached.
                if (audioSet != null && audioSet.audioList.Count > 0 && audioID < audioSet.audioList.Count)
                {
                    audioSet.audioList[audioID].audio.PlayOneShot(audioSource);
                }
            }

        }

        /// <summary>
        /// Generate a new AudioSource if the last source is null or his parent is different there a desired parent
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="localposition">Localposition.</param>
        public void PlayOneShot(Transform parent, Vector3 localposition)
        {
            // Created once and kept in audioSource, so later calls reuse the same source.
            if (audioSource == null)
                audioSource = PlaySound.CreateAudioSource(parent, false);

            if (audioSource.transform.parent != parent)
            {
                // World position is kept during reparenting, then reset to the new parent's
                // origin.
                audioSource.transform.SetParent(parent,true);
                audioSource.transform.localPosition = Vector3.zero; 
            }

            if (isCustom)
                audio.PlayOneShot(audioSource);
            else
            {
                if (audioSet != null && audioSet.audioList.Count > 0 && audioID < audioSet.audioList.Count)
                {
                    audioSet.audioList[audioID].audio.PlayOneShot(audioSource);
                }
            }
        }
    }
}
