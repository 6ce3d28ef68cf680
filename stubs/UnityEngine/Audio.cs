// Stand-in for Unity's audio. There is no sound device: a source only keeps time, and a clip that does not loop
// stops playing once its length has passed.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        double m_Started, m_Played;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;

        double Elapsed => m_Played + (m_Playing ? Time.s_Time - m_Started : 0);
        public bool isPlaying => m_Playing && (loop || clip == null || Elapsed < clip.length);

        public void Play()
        {
            if (m_Playing) m_Played = 0;
            m_Started = Time.s_Time;
            m_Playing = true;
        }

        public void Pause()
        {
            m_Played = Elapsed;
            m_Playing = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Played = 0;
        }
    }
}
