/*
 * Spawns one copy of a visual effect under each of a list of attach points, then shows and hides
 * those copies together. A copy comes from an object already found under one of the points, from a
 * passed prefab, or from an asset loaded asynchronously, in which case OnCreate builds the copies.
 * Each copy gets an FxDetail that gathers its Animators and ParticleSystems, so Play can restart
 * them and Stop can halt them. Newly built copies are left inactive by Stop until Play is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Effect
{
    public string DataName;
    public GameObject[] FxObjects;
    public FxDetail[] FxObjectDetails;
    public float Duration = 0f;
    public float DeltaTime = 0f;

    private List<Transform> _dummyPoints = null;

    /// <summary>
    /// The callback runs once the copies exist, and _result carries the caller's state in Param.
    /// </summary>
    private Action<AsyncResult> _callback = null;
    private AsyncResult _result = new AsyncResult();

    public Effect(string dataName,List<Transform> dummyPoints, float duration,Action<AsyncResult> callback,object state)
    {
        DataName = dataName;
        Duration = duration;
        _dummyPoints = dummyPoints;
        _callback = callback;
        _result.Param = state;

        string name = "";
        string abName;
        Utility.Instance.GetAssetBundleName(dataName, out abName, out name);

        Transform tf = null;
        // Finds the first point that already has a child with the asset name; tf then serves as
        // the template for points that lack one.
        if (_dummyPoints != null)
        {
            for (int i = 0; i < _dummyPoints.Count; i++)
            {
                if (_dummyPoints[i]!=null)
                    tf = _dummyPoints[i].Find(name);
                if (tf != null)
                    break;
            }
        }
        if (tf != null)
        {
            FxObjects = new GameObject[_dummyPoints.Count];
            FxObjectDetails = new FxDetail[_dummyPoints.Count];
            for (int i = 0; i < _dummyPoints.Count; i++)
            {
                // A missing point gets no instance, and its entries stay null.
                if (_dummyPoints[i] == null)
                    continue;
                Transform existTf = _dummyPoints[i].Find(name);
                // A point that already carries the effect reuses that child instead of getting a
                // clone, so Destory later destroys that existing child as well.
                if (existTf == null)
                {
                    FxObjects[i] = GameObject.Instantiate(tf.gameObject) as GameObject;
                    // Instantiate appends (Clone) to the name, and removing it keeps the name
                    // equal to the asset name, so a later Find by name locates this copy.
                    FxObjects[i].name = FxObjects[i].name.Replace("(Clone)", "");
                    FxObjects[i].transform.parent = _dummyPoints[i];
                    // Zeroing local position and rotation and setting unit scale after parenting
                    // centres the copy on its point.
                    FxObjects[i].transform.localPosition = Vector3.zero;
                    FxObjects[i].transform.localEulerAngles = Vector3.zero;
                    FxObjects[i].transform.localScale = Vector3.one;
                }
                else
                {
                    FxObjects[i] = existTf.gameObject;
                }
                FxObjectDetails[i] = new FxDetail(FxObjects[i].transform);
            }
            // In this branch the callback runs synchronously inside the constructor, before the
            // caller holds the Effect reference.
            Stop();
            if (_callback != null)
                _callback(_result);
        }
        else
        {
            // No point has the effect yet, so the asset is loaded with this Effect passed as the
            // async state. OnCreate, and with it the callback, runs later, and only if the loaded
            // object is non-null.
            Root.Instance.AssetMgr.LoadBundleAsync(dataName, (lor) =>
            {
                Effect effect = lor.AsyncState as Effect;
                if (effect != null && lor.Obj != null)
                    effect.OnCreate(lor.Obj);
            }, this);
        }
    }
    /// <summary>
    /// Clones fxGo once per point and fires no callback. dummyPoints must be non-null here, and a
    /// null fxGo leaves FxObjects null, so Play, Stop and Destory then do nothing.
    /// </summary>
    public Effect(GameObject fxGo, List<Transform> dummyPoints,float duration)
    {
        if (fxGo != null)
        {
            _dummyPoints = dummyPoints;
            FxObjects = new GameObject[_dummyPoints.Count];
            FxObjectDetails = new FxDetail[_dummyPoints.Count];
            Duration = duration;
            for (int i = 0; i < _dummyPoints.Count; i++)
            {
                FxObjects[i] = GameObject.Instantiate(fxGo) as GameObject;
                FxObjects[i].name = FxObjects[i].name.Replace("(Clone)", "");
                FxObjects[i].transform.parent = _dummyPoints[i];
                FxObjects[i].transform.localPosition = Vector3.zero;
                FxObjects[i].transform.localEulerAngles = Vector3.zero;
                FxObjects[i].transform.localScale = Vector3.one;
                FxObjectDetails[i] = new FxDetail(FxObjects[i].transform);
            }
            Stop();
        }
    }
    /// <summary>
    /// Wraps fxGo itself rather than a clone and has no points, so Destory destroys the object that
    /// was passed in.
    /// </summary>
    public Effect(GameObject fxGo,float duration)
    {
        if (fxGo != null)
        {
            FxObjects = new GameObject[1];
            FxObjects[0] = fxGo;
            FxObjectDetails = new FxDetail[1];
            FxObjectDetails[0] = new FxDetail(fxGo.transform);
            Duration = duration;
            Stop();
        }
    }
    public void OnCreate(UnityEngine.Object obj)
    {
        // Returns early when arrays of matching length already exist, so a repeat call neither
        // duplicates copies nor fires the callback again.
        if(FxObjects!=null && FxObjectDetails != null && _dummyPoints != null 
            && FxObjects.Length==FxObjectDetails.Length 
            && FxObjects.Length==_dummyPoints.Count)
            return;
        FxObjects = new GameObject[_dummyPoints.Count];
        FxObjectDetails = new FxDetail[_dummyPoints.Count];
        for (int i = 0; i < _dummyPoints.Count; i++)
        {
            FxObjects[i] = GameObject.Instantiate(obj) as GameObject;
            FxObjects[i].SetActive(true);
            FxObjects[i].name = FxObjects[i].name.Replace("(Clone)", "");
            FxObjects[i].transform.parent = _dummyPoints[i];
            FxObjects[i].transform.localPosition = Vector3.zero;
            FxObjects[i].transform.localEulerAngles = Vector3.zero;
            FxObjects[i].transform.localScale = Vector3.one;
            FxObjectDetails[i] = new FxDetail(FxObjects[i].transform);
        }
        Stop();
        if (_callback != null)
            _callback(_result);
    }
    /// <summary>
    /// Activates each copy, then calls Rebind so every Animator restarts from its initial state,
    /// and restarts every particle system; null entries left by missing points are skipped.
    /// </summary>
    public void Play()
    {
        if (FxObjects == null)
            return;
        for (int i = 0; i < FxObjects.Length; i++)
        {
            if (FxObjects[i] != null)
                FxObjects[i].SetActive(true);
            if (FxObjectDetails != null && FxObjectDetails.Length>i && FxObjectDetails[i] != null && FxObjectDetails[i].Animators!= null)
            {
                for (int j = 0; j < FxObjectDetails[i].Animators.Count; j++)
                    if (FxObjectDetails[i].Animators[j] != null)
                        FxObjectDetails[i].Animators[j].Rebind();
            }
            if (FxObjectDetails != null && FxObjectDetails.Length > i && FxObjectDetails[i] != null && FxObjectDetails[i].ParticleSystems != null)
            {
                for (int j = 0; j < FxObjectDetails[i].ParticleSystems.Count; j++)
                    if (FxObjectDetails[i].ParticleSystems[j] != null)
                        FxObjectDetails[i].ParticleSystems[j].Play();
            }
        }
    }
    /// <summary>
    /// Halts particle emission and deactivates each copy, keeping both arrays so Play can reuse the
    /// same copies.
    /// </summary>
    public void Stop()
    {
        if (FxObjects == null)
            return;
        for (int i = 0; i < FxObjects.Length; i++)
        {
            if (FxObjectDetails != null && FxObjectDetails.Length > i && FxObjectDetails[i] != null && FxObjectDetails[i].ParticleSystems != null)
                FxObjectDetails[i].Stop();
            if (FxObjects[i] != null)
                FxObjects[i].SetActive(false);
        }
    }
    /// <summary>
    /// Destroys every copy in reverse order and nulls the entries of both arrays. The arrays keep
    /// their length, so a later OnCreate still sees matching lengths and returns early.
    /// </summary>
    public void Destory()
    {
        if (FxObjects != null)
        {
            for(int i = FxObjects.Length - 1; i >= 0; i--)
            {
                GameObject.Destroy(FxObjects[i]);
                FxObjects[i] = null;
            }
        }
        if (FxObjectDetails != null)
        {
            for (int i = 0; i < FxObjectDetails.Length; i++)
                FxObjectDetails[i] = null;
            Array.Clear(FxObjectDetails, 0, FxObjectDetails.Length);
        }
    }
    
    /// <summary>
    /// Caches the Animators and ParticleSystems found on a transform and all its descendants,
    /// inactive ones included, once at construction; components added later are not picked up.
    /// </summary>
    public class FxDetail
    {
        public List<Animator> Animators = new List<Animator>();
        public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
        public FxDetail(Transform tf)
        {
            EnumAllAnimator(tf);
            EnumAllParticleSystem(tf);
        }
        public void Play()
        {
            for (int i = 0; i < Animators.Count; i++)
                Animators[i].Rebind();
            for (int i = 0; i < ParticleSystems.Count; i++)
                ParticleSystems[i].Play();
        }
        public void Stop()
        {
            for (int i = 0; i < ParticleSystems.Count; i++)
                ParticleSystems[i].Stop();
        }
        ~FxDetail()
        {
            for (int i = 0; i < Animators.Count; i++)
                Animators[i] = null;
            Animators.Clear();
            Animators = null;
            for (int i = 0; i < ParticleSystems.Count; i++)
                ParticleSystems[i] = null;
            ParticleSystems.Clear();
            ParticleSystems = null;
        }
        void EnumAllAnimator(Transform tf)
        {
            Animator tmp = tf.GetComponent<Animator>();
            if (tmp != null)
                Animators.Add(tmp);
            if (tf.childCount == 0)
                return;
            for (int i = 0; i < tf.childCount; i++)
            {
                EnumAllAnimator(tf.GetChild(i));
            }
        }
        /// <summary>
        /// Depth-first: a node's own component is added before those of its children, which are
        /// visited in child order.
        /// </summary>
        void EnumAllParticleSystem(Transform tf)
        {
            ParticleSystem tmp = tf.GetComponent<ParticleSystem>();
            if (tmp != null)
                ParticleSystems.Add(tmp);
            if (tf.childCount == 0)
                return;
            for (int i = 0; i < tf.childCount; i++)
            {
                EnumAllParticleSystem(tf.GetChild(i));
            }
        }
    }
}
