// Stand-in for UnityStandardAssets.Cameras.LookatTarget (not its code): a component that turns
// its transform toward the target each frame.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class LookatTarget : MonoBehaviour
    {
        Transform _target;

        public void SetTarget(Transform target) { _target = target; }

        void LateUpdate()
        {
            if (_target != null) transform.LookAt(_target);
        }
    }
}
