// Stand-in for the Unity player's frame loop (not Unity's code). The host calls Engine.Frame()
// once per frame: pending Start, Update, InvokeRepeating timers, coroutines (waiting on a WWW or
// for the next frame), OnAnimatorMove (on objects with an Animator), LateUpdate, end-of-frame
// coroutines, then the frame's Destroy calls. Time is simulated with a fixed Step.
// An exception thrown from a message is logged, as Unity does, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the whole scene in static lists: objects join through Register or Adopt, and Wake
    /// sends Awake and then OnEnable. Frame walks a snapshot of the live behaviours, so behaviours
    /// woken during a frame get Start on the next one. Messages are found by reflection and cached
    /// per type, name and argument count, and a component without the method is skipped silently.
    /// Destroy only queues an object with its due time, while DestroyNow tears it down at once,
    /// children first, sending OnDisable and OnDestroy and dropping its coroutines and invokes.
    /// </summary>
    public static class Engine
    {
        /// <summary>Seconds of simulated time per frame.</summary>
        public static float Step = 1f / 30f;

        static List<GameObject> _objects = new List<GameObject>();
        static List<Coroutine> _coroutines = new List<Coroutine>();
        static List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Rate; }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.Advance(Step);
            Input.NextFrame();
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
                if (!b.started && b is MonoBehaviour && Live(b)) { b.started = true; Call(b, "Start"); }
            // FixedUpdate is never sent here, unlike Unity, which calls it at steps of
            // fixedDeltaTime.
            foreach (Behaviour b in live) if (Live(b)) Call(b, "Update");
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Due > Time.time || !_invokes.Contains(e)) continue;
                if (e.Owner.destroyed) { _invokes.Remove(e); continue; }
                e.Due += e.Rate;
                if (Live(e.Owner)) Call(e.Owner, e.Method);
            }
            RunCoroutines(false);
            foreach (Behaviour b in live) if (Live(b) && b.GetComponent<Animator>() != null) Call(b, "OnAnimatorMove");
            foreach (Behaviour b in live) if (Live(b)) Call(b, "LateUpdate");
            RunCoroutines(true);
            // Queued destroys run after the end-of-frame coroutines, so those coroutines still see
            // objects destroyed earlier in the frame; Unity destroys them before rendering, ahead
            // of WaitForEndOfFrame.
            foreach (KeyValuePair<Object, float> d in _destroyQueue.ToArray())
                if (d.Value <= Time.time) { _destroyQueue.Remove(d); DestroyNow(d.Key); }
        }

        /// <summary>Runs frames until the condition holds or maxFrames pass; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame();
            return condition();
        }

        /// <summary>Destroys every scene object and resets time, input and queues (between runs).</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            Time.Reset();
            Input.Reset();
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.isActiveAndEnabled; }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awoken && b.enabled) list.Add(b);
                }
            }
            return list;
        }

        internal static void Register(GameObject go) { _objects.Add(go); }

        /// <summary>Enabled box colliders of active scene objects (for Physics).</summary>
        internal static List<BoxCollider> Colliders()
        {
            List<BoxCollider> list = new List<BoxCollider>();
            foreach (GameObject go in _objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is BoxCollider && ((BoxCollider)c).enabled) list.Add((BoxCollider)c);
            return list;
        }

        /// <summary>Puts an object tree built outside the scene into it, then wakes it.</summary>
        internal static void Adopt(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) all.Add(t.gameObject);
            foreach (GameObject g in all) { g.inScene = true; Register(g); }
            foreach (GameObject g in all)
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray()) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.destroyed) Call(c, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.activeSelf != active && active) return;
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (active && !c.awoken) Wake(c);
                else if (b != null && b.awoken && b.enabled) Call(b, active ? "OnEnable" : "OnDisable");
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) ActiveChanged(t.gameObject, active);
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
            _methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on a component if it has it; logs what it throws.</summary>
        internal static void Call(Component c, string method, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), method, args.Length);
            if (m == null) return;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in _objects)
                {
                    if (go.destroyed || go.transform.parent != null || go.name != rootName || !go.activeSelf) continue;
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in _objects)
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    if (!(c is Transform)) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                _objects.Remove(go);
                go.transform.destroyed = true;
            }
            else if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                Behaviour b = comp as Behaviour;
                if (b != null && b.awoken && b.enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable");
                if (comp.awoken) Call(comp, "OnDestroy");
                comp.gameObject.components.Remove(comp);
                _coroutines.RemoveAll(co => co.owner == comp);
                _invokes.RemoveAll(e => e.Owner == comp);
            }
            obj.destroyed = true;
        }

        // ---- cloning (Instantiate) ----

        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneInternal();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = go != null ? go : comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Value is Component && !(kv.Value is Transform)) CopyFields(kv.Key, kv.Value, map);
            clone.name = src.name + "(Clone)";
            Adopt(clone);
            return go != null ? (Object)clone : map[comp];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            Transform st = src.transform, dt = dst.transform;
            if (parent != null) dt.SetParent(parent, false);
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st.children) CloneTree(child.gameObject, dt, map);
            return dst;
        }

        /// <summary>
        /// Copies what Unity serializes: every field of an engine type, and a project type's public
        /// and [SerializeField] fields; references into the cloned hierarchy point at the copies.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : v; }
            Array a = v as Array;
            if (a != null)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = v as IList;
            if (list != null && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(Remap(e, map));
                return copy;
            }
            // Any other value, including an instance of a plain serializable class or a
            // Dictionary, is copied as the same reference, so the clone and the original share it;
            // Unity deep-copies serializable classes and does not copy types it cannot serialize.
            return v;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { routine = routine, owner = owner };
            Advance(co);
            if (!co.done) _coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            co.wait = co.routine.Current;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                object w = co.wait;
                if ((w is WaitForEndOfFrame) != endOfFrame) continue;
                // Any other yielded value, such as null or a nested Coroutine, resumes on the next
                // frame here, whereas Unity waits until a yielded Coroutine finishes; a WWW is
                // always done, so it also resumes next frame.
                if (!(w is WWW) || ((WWW)w).isDone) Advance(co);
            }
            _coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
        }
    }
}
