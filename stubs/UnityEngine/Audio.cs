// Stand-in for the engine's audio types (UnityEngine): clips, sources and the listener volume; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        // A silent clip of that many samples (for the host's resources).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            c.objName = name;
            c.length = frequency > 0 ? lengthSamples / (float)frequency : 0f;
            return c;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
    }
}
