/*
 * Wraps creation of an Effect in a Task. The constructor picks one of three modes: a ready
 * GameObject, a GameObject with dummy points, or a data name with dummy points. Start builds the
 * Effect; the first two modes finish inside Start, while the third completes in the Effect's
 * callback, which gets this task back through Param. Completion always sets Request.IsDone before
 * raising CreateCompleted with the data name (null in the first two modes) and the Effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateEffectTask : Task
{
    public System.Action<string, Effect> CreateCompleted;

    private GameObject _fxGo;
    private float _duration;
    private List<Transform> _dummyPoints;
    private string _dataName;
    private TYPE _type;
    private Effect _fx;

    public CreateEffectTask(GameObject fxGo, float duration)
    {
        _type = TYPE.TYPE1;
        _fxGo = fxGo;
        _duration = duration;
    }

    public CreateEffectTask(GameObject fxGo, List<Transform> dummyPoints, float duration)
    {
        _type = TYPE.TYPE2;
        _fxGo = fxGo;
        _dummyPoints = dummyPoints;
        _duration = duration;
    }

    public CreateEffectTask(string dataName, List<Transform> dummyPoints, float duration)
    {
        _type = TYPE.TYPE3;
        _dataName = dataName;
        _dummyPoints = dummyPoints;
        _duration = duration;
    }

    public override void Start()
    {
        switch (_type)
        {
            case TYPE.TYPE1:
                {
                    _fx = new Effect(_fxGo, _duration);
                    Request.IsDone = true;
                    OnCreateCompleted();
                    break;
                }
            case TYPE.TYPE2:
                {
                    _fx = new Effect(_fxGo, _dummyPoints, _duration);
                    Request.IsDone = true;
                    OnCreateCompleted();
                    break;
                }
            case TYPE.TYPE3:
                {
                    _fx = new Effect(_dataName, _dummyPoints, _duration, (ar) =>
                    {
                        CreateEffectTask task = (CreateEffectTask)ar.Param;
                        task.Request.IsDone = true;
                        task.OnCreateCompleted();
                    }, this);
                    break;
                }
        }

        // Runs after the switch, so in the two GameObject modes completion has already been
        // raised; in the data-name mode it depends on when the Effect's callback fires.
        base.Start();
    }

    public void OnCreateCompleted()
    {
        if (CreateCompleted != null)
            CreateCompleted(_dataName, _fx);
    }

    private enum TYPE
    {
        TYPE1,
        TYPE2,
        TYPE3
    }
}
