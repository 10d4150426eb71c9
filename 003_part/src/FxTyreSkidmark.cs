using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tyre skid marks: one copy of the mark effect per wheel, kept at the wheel's ground contact
/// point (wheel centre less half the wheel diameter) while switched on.
/// </summary>
public class FxTyreSkidmark
{
    public List<GameObject> Marks = new List<GameObject>();
    public bool IsOn = false;

    private Transform _dummyPoint = null;
    private Transform[] _wheelObjs = null;
    private float _wheelDiameter = 0;

    private Action<AsyncResult> _callback = null;
    private AsyncResult _result = new AsyncResult();

    /// <summary>
    /// Calls back once the mark is loaded, or failed to load (ResultCode 1), with Param = state.
    /// </summary>
    public void Create(string dataName, Transform dummyPoint, Transform[] wheelObjs, float wheelDiameter, Action<AsyncResult> callback, object state)
    {
        _dummyPoint = dummyPoint;
        _wheelObjs = wheelObjs;
        _wheelDiameter = wheelDiameter;
        _callback = callback;
        _result.Param = state;

        Root.Instance.AssetMgr.LoadBundleAsync(dataName, (lor) =>
        {
            FxTyreSkidmark self = (FxTyreSkidmark)lor.AsyncState;
            self.OnCreate(lor.Obj as GameObject);
        }, this);
    }

    private void OnCreate(GameObject template)
    {
        if (template != null && _wheelObjs != null)
        {
            for (int i = 0; i < _wheelObjs.Length; i++)
            {
                GameObject mark = GameObject.Instantiate(template) as GameObject;
                mark.name = template.name;
                mark.transform.parent = _dummyPoint;
                Marks.Add(mark);
            }
        }
        Switch(false);

        _result.ResultCode = template != null ? 0 : 1;
        if (_callback != null)
            _callback(_result);
    }

    public void Switch(bool on)
    {
        IsOn = on;
        for (int i = 0; i < Marks.Count; i++)
            Marks[i].SetActive(on);
        OnIdle();
    }

    /// <summary>
    /// Called each frame by the car.
    /// </summary>
    public void OnIdle()
    {
        if (!IsOn)
            return;
        for (int i = 0; i < Marks.Count; i++)
            Marks[i].transform.position = _wheelObjs[i].position - Vector3.up * (_wheelDiameter * 0.5f);
    }
}
