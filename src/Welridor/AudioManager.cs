/*
 * Plays music and sound effects through two inspector-set AudioSources and exposes itself as a
 * static Instance so other scripts can reach it. Effects are chosen by clip name or by index into
 * clipEntries. They are played as one-shots, so they overlap instead of cutting each other off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welridor
{

    public class AudioManager : MonoBehaviour
    {
        #region FIELDS
        [SerializeField] AudioSource sfxAudioSource;
        [SerializeField] AudioSource musicAudioSource;

        [SerializeField] List<ClipEntry> clipEntries;
        #endregion

        #region PROPERTIES
        public static AudioManager Instance { get; private set; } 
        #endregion

        #region PRIVATE-METHOD
        /// <summary>
        /// Each Awake overwrites Instance, so the last one to wake wins, and Instance is null
        /// before any Awake.
        /// </summary>
        void Awake() =>
            Instance = this;
        #endregion

        #region PUBLCI-METHOD
        //Ssetting music volume 
        public void SetMusicVolume(float volume) =>
            musicAudioSource.volume = volume;

        //Turning on/off music
        public void ToggleMusic(bool isOn)
        {
            // Turning on always calls Play, which restarts the source from the beginning if it is
            // already playing.
            if(!isOn)
            {
                if(musicAudioSource.isPlaying)
                    musicAudioSource.Stop();
            }
            else
                musicAudioSource.Play();
        }

        public void SetSFXVolume(float volume) =>
            sfxAudioSource.volume = volume;

        public void ToggleSFX(bool isOn)
        {
            if(!isOn)
            {
                if(sfxAudioSource.isPlaying)
                    sfxAudioSource.Stop();
            }
            else
                sfxAudioSource.Play();
        }

        //Playing SFX by clip name (i.e. AudioManager.Instance.PlaySFX("BuySound"))
        public void PlaySFX(string name)
        {
            // Names match exactly and case-sensitively, and only the first matching entry is
            // played.
            var entries = clipEntries.Where(x => x.name.Equals(name));

            if(entries == null || !entries.Any())
            {
                Debug.LogError("No entry named " + name);
                return;
            }
            //Playing clip without interrupting other SFX
            sfxAudioSource.PlayOneShot(entries.First().clip);
        } 

        /// <summary>
        /// An out-of-range index is silently ignored. The index follows the list order set in the
        /// inspector.
        /// </summary>
        public void PlaySfx(int index)
        {
            if(index >= 0 && index < clipEntries.Count)
            {
                sfxAudioSource.PlayOneShot(clipEntries[index].clip);
            }
        }
        #endregion

        #region INNER-CLASS
        [Serializable]
        public class ClipEntry
        {
            public string name;
            public AudioClip clip;
        } 
        #endregion
    }
}
