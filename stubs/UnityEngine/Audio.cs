// Stands in for part of the Unity engine: AudioClip and AudioSource (silent; only the playing state is kept).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        double m_Start;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => m_Playing && clip != null && (loop || Time.s_Time < m_Start + clip.length);

        public void Play()
        {
            m_Playing = true;
            m_Start = Time.s_Time;
        }
        public void Stop() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) { }
    }
}
