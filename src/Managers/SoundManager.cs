/*
 * Controls two serialized AudioSources using on/off flags stored in PlayerPrefs, both of which
 * default to 1 (on).
 */
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>Plays the background music and effects; the on/off volumes are kept in PlayerPrefs.</summary>
    public class SoundManager : TMonoSingleton<SoundManager>
    {
        [SerializeField] private AudioSource m_bgmSource;
        [SerializeField] private AudioSource m_sfxSource;

        public int BGMVolume
        {
            get { return PlayerPrefs.GetInt("sound_bgm", 1); }
            set
            {
                PlayerPrefs.SetInt("sound_bgm", value);
                // Music follows the setting at once, while effects are checked on each PlaySFX
                // call instead.
                m_bgmSource.mute = value == 0;
            }
        }

        public int SFXVolume
        {
            get { return PlayerPrefs.GetInt("sound_sfx", 1); }
            set { PlayerPrefs.SetInt("sound_sfx", value); }
        }

        public override void Initialize()
        {
            // Applies the saved music setting at startup.
            m_bgmSource.mute = BGMVolume == 0;
        }

        public void PlaySFX(AudioClip clip, Transform target = null, float volume = 1f, float pitch = -1f, bool loop = false, float delay = 0f)
        {
            // Only a stored value of exactly 1 plays the clip; 0 or any other number skips it.
            if (SFXVolume == 1)
                m_sfxSource.PlayOneShot(clip, volume);
        }
    }
}
