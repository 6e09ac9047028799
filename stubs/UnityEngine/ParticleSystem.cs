// Stand-in for the engine's ParticleSystem (UnityEngine): a duration; nothing is emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] float systemDuration = 1f;

        public struct MainModule
        {
            readonly ParticleSystem owner;
            internal MainModule(ParticleSystem owner) { this.owner = owner; }
            public float duration { get { return owner.systemDuration; } set { owner.systemDuration = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        /// <summary>
        /// These do nothing here, whereas Unity's Play and Stop start and halt emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}
