// Stand-in for UnityEngine.ParticleSystem (Unity engine, not available here): it keeps its playing state and
// draws nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
