// Stand-in for UnityEngine.ParticleSystem (not Unity's code): holds its playing flag only.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
