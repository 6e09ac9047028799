// Stand-in for the engine's ParticleSystem (UnityEngine): play state and duration; nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float systemDuration = 1f;
        bool playing;

        public struct MainModule
        {
            readonly ParticleSystem owner;
            internal MainModule(ParticleSystem owner) { this.owner = owner; }
            public float duration { get { return owner.systemDuration; } set { owner.systemDuration = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
    }
}
