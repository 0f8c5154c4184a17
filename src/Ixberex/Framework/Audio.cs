/*
 * AudioMgr plays sound effects and looping music on two AudioSources it adds to its own GameObject
 * on first need. The two switches live in PlayerPrefs, defaulting to on; clips load from Resources
 * only while the matching switch is on, so play calls made while it is off return silently. The
 * last requested music name is kept even while music is off, so switching music on resumes it.
 * MusicMgr only passes its calls to AudioMgr.
 */
using UnityEngine;

namespace Ixberex
{
    /// <summary>Sounds and the background music from Resources "Sound/&lt;name&gt;"; the two switches are kept in PlayerPrefs.</summary>
    public class AudioMgr : TMonoSingleton<AudioMgr>
    {
        private const string SOUND_KEY = "AudioMgr_SoundEnable";
        private const string MUSIC_KEY = "AudioMgr_MusicEnable";

        private AudioSource m_SoundSource;
        private AudioSource m_MusicSource;
        private string m_MusicName;

        public bool isSoundEnable
        {
            get { return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
                // Stops only a source that already exists, so switching sound off never creates
                // one.
                if (!value && m_SoundSource != null)
                {
                    m_SoundSource.Stop();
                }
            }
        }

        public bool isMusicEnable
        {
            get { return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
                if (!value)
                {
                    MusicSource.Stop();
                }
                else if (!string.IsNullOrEmpty(m_MusicName) && !MusicSource.isPlaying)
                {
                    // Reached when a track was requested earlier and the source is idle, so
                    // switching music on while a track plays does not restart it.
                    PlayMusic(m_MusicName);
                }
            }
        }

        private AudioSource SoundSource
        {
            get
            {
                if (m_SoundSource == null)
                {
                    m_SoundSource = gameObject.AddComponent<AudioSource>();
                }
                return m_SoundSource;
            }
        }

        private AudioSource MusicSource
        {
            get
            {
                if (m_MusicSource == null)
                {
                    m_MusicSource = gameObject.AddComponent<AudioSource>();
                    m_MusicSource.loop = true;
                }
                return m_MusicSource;
            }
        }

        public void PlaySound(string soundName, bool loop = false)
        {
            AudioClip clip = LoadClip(soundName, isSoundEnable);
            if (clip == null)
            {
                return;
            }
            if (loop)
            {
                // A looping sound replaces the clip on the shared source, so a later looping call
                // cuts it off, while one-shots mix over it.
                SoundSource.clip = clip;
                SoundSource.loop = true;
                SoundSource.Play();
            }
            else
            {
                SoundSource.PlayOneShot(clip);
            }
        }

        public void PlaySoundShoot(string soundName)
        {
            PlaySound(soundName, false);
        }

        public void PlayMusic(string musicName)
        {
            // Stored before the switch check, so a request made while music is off plays once
            // isMusicEnable is set true.
            m_MusicName = musicName;
            AudioClip clip = LoadClip(musicName, isMusicEnable);
            if (clip == null)
            {
                return;
            }
            MusicSource.clip = clip;
            MusicSource.loop = true;
            MusicSource.Play();
        }

        public void StopMusic()
        {
            // Clearing the name keeps a later isMusicEnable = true from restarting the stopped
            // track.
            m_MusicName = null;
            if (m_MusicSource != null)
            {
                m_MusicSource.Stop();
            }
        }

        private AudioClip LoadClip(string clipName, bool enabled)
        {
            if (!enabled || string.IsNullOrEmpty(clipName))
            {
                return null;
            }
            // A missing clip is logged and null is returned, which callers treat as nothing to
            // play.
            AudioClip clip = Resources.Load<AudioClip>("Sound/" + clipName);
            if (clip == null)
            {
                Log.e("AudioMgr: no clip Sound/" + clipName);
            }
            return clip;
        }
    }

    /// <summary>Background music through AudioMgr; silent while music is off.</summary>
    public class MusicMgr : TSingleton<MusicMgr>
    {
        public void PlayBgMusic(string musicName)
        {
            TMonoSingleton<AudioMgr>.S.PlayMusic(musicName);
        }

        public void StopBgMusic()
        {
            TMonoSingleton<AudioMgr>.S.StopMusic();
        }
    }
}
