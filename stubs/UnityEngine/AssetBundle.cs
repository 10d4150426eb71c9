// Stand-in for UnityEngine's AssetBundle, AssetBundleManifest and WWW (not Unity's code). A bundle
// is a UTF-8 text file; missing art is a blank placeholder that holds only its name:
//
//   # comment
//   asset Car_A GameObject            starts an asset: name and type (any Object type of the build)
//   . 0,0,0 BoxCollider Animator      one object a line: path from the asset root ("." = root),
//   Body 0,0.5,0 MeshRenderer         local position, then components (engine or project types);
//   "Raceway/Lane 0" 0,0,0 LaneObject a path holding spaces is written in double quotes;
//                                     a component may take values in braces: MaterialList{Name=fire}
//                                     (pairs split by ';', a vector written x,y,z, a material
//                                     by its name: MeshRenderer{material=Ghost})
//   asset EngineL3 AudioClip          other types hold only their name (and brace values)
//   asset AssetBundleManifest AssetBundleManifest
//   car/npccar/car_a: effect/common   under a manifest: a bundle and the bundles it depends on
//   scene Area01                      a scene: loading it creates root "Area01" with the lines below
//
// WWW reads file:// URLs and plain paths from disk at once; any other URL ends with an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Parse turns the text into an AssetBundle. It builds GameObject assets as hierarchies kept
    /// out of the scene, and it creates other types by reflection. For bundles from
    /// CreateFromMemory, it also records their scenes in a static table. LoadScene rebuilds a
    /// recorded scene's lines into a new tree each time it is called and passes that tree to
    /// Engine.Adopt, and Unload removes the bundle's scenes from the table.
    /// </summary>
    public class AssetBundle : Object
    {
        Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        Dictionary<string, List<string>> _scenes = new Dictionary<string, List<string>>();
        static Dictionary<string, List<string>> _loadedScenes = new Dictionary<string, List<string>>();
        static Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>Creation is done at once; assetBundle is null when the bytes are no bundle.</summary>
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundle ab = null;
            try { ab = Parse(System.Text.Encoding.UTF8.GetString(binary), true); }
            catch (Exception e) { Debug.LogError("AssetBundle could not be created: " + e.Message); }
            return new AssetBundleCreateRequest { assetBundle = ab, isDone = true };
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest { asset = LoadAsset(name), isDone = true };
        }

        public Object LoadAsset(string name)
        {
            Object o;
            return _assets.TryGetValue(name, out o) ? o : null;
        }

        /// <summary>Its scenes can no longer be loaded; with true its assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            foreach (string s in _scenes.Keys) _loadedScenes.Remove(s);
            if (unloadAllLoadedObjects)
                foreach (Object o in _assets.Values) o.destroyed = true;
        }

        internal static AsyncOperation LoadScene(string name)
        {
            List<string> lines;
            if (!_loadedScenes.TryGetValue(name, out lines))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            // Each load builds the scene's objects under one new root named after the scene, and a
            // second load gives a second tree; in Unity, a scene's objects are separate roots.
            Engine.Adopt(Build(name, lines));
            return new AsyncOperation { isDone = true };
        }

        internal static AssetBundle Parse(string text, bool registerScenes)
        {
            AssetBundle ab = new AssetBundle();
            string kind = null, name = null, typeName = null;
            List<string> body = new List<string>();
            Action flush = () =>
            {
                if (kind == "scene") ab._scenes[name] = new List<string>(body);
                else if (kind == "asset") ab._assets[name] = MakeAsset(name, typeName, body);
                body.Clear();
            };
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if ((t[0] == "asset" && t.Length == 3) || (t[0] == "scene" && t.Length == 2))
                {
                    flush();
                    kind = t[0]; name = t[1]; typeName = t.Length > 2 ? t[2] : null;
                }
                else if (kind == null) throw new FormatException("line outside an asset: " + line);
                else body.Add(line);
            }
            flush();
            if (registerScenes)
                foreach (KeyValuePair<string, List<string>> s in ab._scenes) _loadedScenes[s.Key] = s.Value;
            return ab;
        }

        static Object MakeAsset(string name, string typeSpec, List<string> body)
        {
            string typeName;
            Dictionary<string, string> values = Values(typeSpec, out typeName);
            if (typeName == "GameObject") return Build(name, body);
            Type type = FindType(typeName);
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            Apply(o, values);
            AssetBundleManifest m = o as AssetBundleManifest;
            if (m != null)
                foreach (string line in body)
                {
                    int colon = line.IndexOf(':');
                    m.dependencies[line.Substring(0, colon).Trim()] =
                        line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                }
            return o;
        }

        /// <summary>Builds an object tree outside the scene (an asset) from object lines.</summary>
        static GameObject Build(string rootName, List<string> lines)
        {
            GameObject root = new GameObject(rootName, false);
            foreach (string line in lines)
            {
                string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (line[0] == '"')
                {
                    int q = line.IndexOf('"', 1);
                    t = (line.Substring(1, q - 1).Replace(' ', '\0') + line.Substring(q + 1)).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    t[0] = t[0].Replace('\0', ' ');
                }
                Transform tf = root.transform;
                if (t[0] != ".")
                    foreach (string part in t[0].Split('/'))
                    {
                        Transform next = tf.Find(part);
                        if (next == null)
                        {
                            next = new GameObject(part, false).transform;
                            next.SetParent(tf, false);
                        }
                        tf = next;
                    }
                if (t.Length > 1) tf.localPosition = (Vector3)Convert(t[1], typeof(Vector3));
                for (int i = 2; i < t.Length; i++)
                {
                    string typeName;
                    Dictionary<string, string> values = Values(t[i], out typeName);
                    Type type = FindType(typeName);
                    Component c = type == typeof(Transform) ? tf : tf.gameObject.GetComponent(type);
                    if (c == null || type != c.GetType()) c = tf.gameObject.AddComponent(type);
                    if (c is MeshFilter) ((MeshFilter)c).sharedMesh = new Mesh { name = tf.name };   // blank art
                    Apply(c, values);
                }
            }
            return root;
        }

        static Dictionary<string, string> Values(string spec, out string typeName)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            int brace = spec.IndexOf('{');
            typeName = brace < 0 ? spec : spec.Substring(0, brace);
            if (brace >= 0)
                foreach (string pair in spec.Substring(brace + 1).TrimEnd('}').Split(';'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) values[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
            return values;
        }

        static void Apply(object target, Dictionary<string, string> values)
        {
            foreach (KeyValuePair<string, string> kv in values)
            {
                Type t = target.GetType();
                FieldInfo f = t.GetField(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, Convert(kv.Value, f.FieldType)); continue; }
                PropertyInfo p = t.GetProperty(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p == null) throw new FormatException(t.Name + " has no member " + kv.Key);
                p.SetValue(target, Convert(kv.Value, p.PropertyType));
            }
        }

        static object Convert(string s, Type type)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(Vector3))
            {
                string[] p = s.Split(',');
                return new Vector3(float.Parse(p[0], inv), float.Parse(p[1], inv), float.Parse(p[2], inv));
            }
            if (type == typeof(Material)) return new Material((Shader)null) { name = s };
            return System.Convert.ChangeType(s, type, inv);
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (_types.TryGetValue(name, out type)) return type;
            foreach (Type t in typeof(AssetBundle).Assembly.GetTypes())
                if (t.Name == name && typeof(Object).IsAssignableFrom(t) && (type == null || t.Namespace == "UnityEngine"))
                    type = t;
            if (type == null) throw new FormatException("unknown type " + name);
            _types[name] = type;
            return type;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        /// <summary>Direct and indirect dependencies of a bundle; none for a bundle it does not list.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all);
            return all.ToArray();
        }

        void Collect(string bundle, List<string> all)
        {
            string[] deps;
            if (!dependencies.TryGetValue(bundle, out deps)) return;
            foreach (string d in deps)
                if (!all.Contains(d)) { all.Add(d); Collect(d, all); }
        }
    }

    public class WWW : IDisposable
    {
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

        public WWW(string url)
        {
            this.url = url;
            string path = url;
            if (url.StartsWith("file://")) path = url.Substring("file://".Length);
            else if (url.Contains("://")) { error = "Cannot connect to destination host"; bytes = new byte[0]; return; }
            try { bytes = System.IO.File.ReadAllBytes(path); }
            catch (Exception) { error = "Couldn't open file " + path; bytes = new byte[0]; }
        }

        public void Dispose() { }
    }
}
