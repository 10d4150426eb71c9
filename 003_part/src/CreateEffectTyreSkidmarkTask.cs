/*
 * Runs tyre skidmark creation as a Task: Start builds an FxTyreSkidmark from the constructor
 * arguments and passes itself along. When creation finishes, the callback marks the request done
 * and hands the effect to CreateCompleted.
 */
using System;
using UnityEngine;

public class CreateEffectTyreSkidmarkTask : Task
{
    public Action<FxTyreSkidmark> CreateCompleted;

    private string _dataName = null;
    private Transform _dummyPoint = null;
    private Transform[] _wheelObjs = null;
    private float _wheelDiameter = 0;

    private FxTyreSkidmark _fxTS;

    public CreateEffectTyreSkidmarkTask(string dataName, Transform dummyPoint, Transform[] wheelObjs, float wheelDiameter)
    {
        this._dataName = dataName;
        this._dummyPoint = dummyPoint;
        this._wheelObjs = wheelObjs;
        this._wheelDiameter = wheelDiameter;
    }

    public override void Start()
    {
        _fxTS = new FxTyreSkidmark();
        _fxTS.Create(_dataName, _dummyPoint, _wheelObjs, _wheelDiameter, (ar) =>
        {
            // The task comes back through ar.Param rather than being captured, so the lambda uses
            // no outside state.
            var task = (CreateEffectTyreSkidmarkTask)ar.Param;
            task.Request.IsDone = true;
            task.OnCreateCompleted();
        }, this);

        base.Start();
    }

    public void OnCreateCompleted()
    {
        if (this.CreateCompleted != null )
            this.CreateCompleted(_fxTS);
    }
}
