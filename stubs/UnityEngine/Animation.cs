// Stand-in for UnityEngine's animation (not Unity's code): no playback and no state machine; an
// Animator holds its controller, parameters, speed and the state last played, so code can read
// back what it set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public enum AnimatorUpdateMode { UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        Dictionary<string, object> _params = new Dictionary<string, object>();
        AnimatorStateInfo _state;

        /// <summary>A rebind resets the pose and the parameters.</summary>
        public void Rebind() { _params.Clear(); }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetBool(string name, bool value) { _params[name] = value; }
        public bool GetBool(string name) { object v; return _params.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { _params[name] = value; }
        public float GetFloat(string name) { object v; return _params.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { _params[name] = value; }
        /// <summary>A trigger stays set (no state machine consumes it).</summary>
        public void SetTrigger(string name) { _params[name] = true; }

        /// <summary>Plays a state of the base layer ("Base" is "Base Layer.Base").</summary>
        public void Play(string stateName) { _state.fullPathHash = StringToHash("Base Layer." + stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _state; }
    }
}
