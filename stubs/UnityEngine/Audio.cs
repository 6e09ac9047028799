// Stand-in for the engine's audio types (UnityEngine): clips, sources and the listener volume; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A silent clip of that many samples (for the host's resources).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.objName = name;
            return c;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
