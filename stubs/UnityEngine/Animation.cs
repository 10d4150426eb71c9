// Stand-in for UnityEngine's animation (not Unity's code): no playback; an Animator holds its
// controller, parameters and speed so code can read back what it set.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        /// <summary>Counts Rebind calls (a rebind resets the pose).</summary>
        public int rebindCount { get; private set; }
        public void Rebind() { rebindCount++; }
    }
}
