/*
 * Gathers shared helpers. It builds paths into a per-platform data folder and splits asset paths
 * into bundle and asset names. It creates objects under a parent with a reset local transform. It
 * queues frame and time waits that Update advances each frame, and it saves and loads JSON files.
 * The waits live in two lists: WaitForFrames and WaitForTime start a wait and append it, and
 * Update ticks every wait and then drops the ones that are over. Saving and loading share one
 * settings object whose resolver writes all of an object's fields, private ones included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// 工具：数据路径、ab包名、对象创建、等待与存档
/// Data lives under persistentDataPath + "/data_" + platform folder: bundles in "asset/", scripts
/// in "script/".
/// </summary>
public class Utility : TSingleton<Utility>
{
    private Transform _root = null;
    private float _globalStartTime = 0;

    /// <summary>
    /// Each list holds waits that were started and have not yet finished; finished ones are removed
    /// in Update.
    /// </summary>
    private List<CountDownFrame> _frameWaits = new List<CountDownFrame>();
    private List<CountDownTime> _timeWaits = new List<CountDownTime>();

    public void Init(Transform root)
    {
        _root = root;
    }

    /// <summary>
    /// Every platform other than Android and iPhone, such as the editor or a Mac player, maps to
    /// "windows".
    /// </summary>
    public string GetPlatformFolder(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            default:
                return "windows";
        }
    }

    //随包资源
    public string AppUrl { get { return "file://" + Application.streamingAssetsPath + "/"; } }

    //缓存目录
    public string CachePath { get { return Application.temporaryCachePath + "/"; } }

    //数据目录
    public string AppDataUrl { get { return "file://" + AppDataPath; } }

    public string AppDataScriptPath { get { return AppDataPath + "script/"; } }

    public string AppDataScriptUrl { get { return "file://" + AppDataScriptPath; } }

    private string AppDataPath
    {
        // On Android this gives persistentDataPath + "/data_android/"; the trailing slash lets
        // AppDataScriptPath append "script/" directly.
        get { return Application.persistentDataPath + "/data_" + GetPlatformFolder(Application.platform) + "/"; }
    }

    /// <summary>
    /// The data is stored plain, so the bytes come back as they are.
    /// </summary>
    public byte[] Decrypt(byte[] data)
    {
        return data;
    }

    /// <summary>
    /// "Car/NPCCar/Car_A" gives bundle "car/npccar/car_a" and asset "Car_A".
    /// </summary>
    public void GetAssetBundleName(string assetPath, out string bundleName, out string assetName)
    {
        // The whole path is lowercased, folders included, while the asset name keeps its case. A
        // path with no '/' gives LastIndexOf -1, so the asset name is the whole path.
        bundleName = assetPath.ToLower();
        assetName = assetPath.Substring(assetPath.LastIndexOf('/') + 1);
    }

    /// <summary>
    /// An empty child at local zero; with no parent it is a root object.
    /// </summary>
    public GameObject CreateGameObject(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        ResetUnder(go.transform, parent);
        return go;
    }

    public GameObject CloneGameObject(Transform parent, GameObject template, string name)
    {
        GameObject go = GameObject.Instantiate(template) as GameObject;
        // Instantiate names the copy with a "(Clone)" suffix; the given name replaces it.
        go.name = name;
        ResetUnder(go.transform, parent);
        return go;
    }

    private void ResetUnder(Transform tf, Transform parent)
    {
        // The transform is parented with worldPositionStays false, then its local values are
        // reset, so it sits exactly on the parent whatever the template's transform was.
        tf.SetParent(parent, false);
        tf.localPosition = Vector3.zero;
        tf.localRotation = Quaternion.identity;
        tf.localScale = Vector3.one;
    }

    public void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        // Recurses depth-first through every descendant, inactive children included.
        for (int i = 0; i < go.transform.childCount; i++)
            SetLayer(go.transform.GetChild(i).gameObject, layer);
    }

    public void WaitForFrames(int frames, Action<AsyncResult> callback, object state)
    {
        CountDownFrame cd = new CountDownFrame(frames, callback, state);
        cd.Start();
        _frameWaits.Add(cd);
    }

    public void WaitForTime(float seconds, Action<AsyncResult> callback, object state)
    {
        CountDownTime cd = new CountDownTime(seconds, callback, state);
        cd.Start();
        _timeWaits.Add(cd);
    }

    /// <summary>
    /// Ticked by Root.Update; a wait is dropped once it has called back.
    /// </summary>
    public void Update()
    {
        // A copy is iterated so that a callback which starts a new wait can add to the list
        // without breaking the loop; such a wait gets its first tick on the next Update.
        foreach (CountDownFrame cd in _frameWaits.ToArray())
            cd.OnFrameUpdate();
        // Finished waits are removed only after every wait has been ticked, never during the loop.
        _frameWaits.RemoveAll(cd => cd.IsOver);
        foreach (CountDownTime cd in _timeWaits.ToArray())
            cd.OnFrameUpdate();
        _timeWaits.RemoveAll(cd => cd.IsOver);
    }

    public void StartGlobalTimer()
    {
        // Uses real time, which is not affected by Time.timeScale or pauses.
        _globalStartTime = Time.realtimeSinceStartup;
    }

    //存档：persistentDataPath下的key.json，保存全部字段（含私有字段）
    public T LoadData<T>(string key) where T : class
    {
        string path = SavePath(key);
        // A missing file gives null; a file holding invalid JSON makes JsonConvert throw instead.
        if (!File.Exists(path))
            return null;
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), _saveSettings);
    }

    public void SaveData<T>(string key, T data)
    {
        // Overwrites any earlier save under the same key.
        File.WriteAllText(SavePath(key), JsonConvert.SerializeObject(data, _saveSettings));
    }

    private string SavePath(string key)
    {
        // The key becomes the file name, so "player" is stored as persistentDataPath/player.json.
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }

    /// <summary>
    /// Replace makes loading build new objects and lists for fields instead of filling the ones the
    /// constructor made; a list that starts with default items therefore ends up holding only the
    /// saved items.
    /// </summary>
    private static readonly JsonSerializerSettings _saveSettings = new JsonSerializerSettings
    {
        ContractResolver = new FieldsResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    /// <summary>
    /// Serializes fields instead of properties, so private state is saved and restored.
    /// </summary>
    private class FieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            // Walks from the type up to just below object, one level at a time, because GetFields
            // on a derived type does not return its bases' private fields. DeclaredOnly keeps each
            // field to one entry. Fields holding delegates are left out.
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                        members.Add(f);
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            // The default resolver marks private fields as unreadable and readonly fields as
            // unwritable; forcing both on lets every collected field round-trip.
            p.Readable = p.Writable = true;
            return p;
        }
    }
}
