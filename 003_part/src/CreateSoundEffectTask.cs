/*
 * Runs sound creation as a Task. Start asks AudioManager for audio bound to a GameObject and
 * passes itself along. The completion callback gets the task back via ar.Param, marks its request
 * done, then notifies listeners.
 */
using System;
using UnityEngine;

public class CreateSoundEffectTask : Task
{
    public Action<string, Audio> CreateCompleted;

    private AudioManager _audioMgr = null;
    private string _dataName = null;
    private GameObject _bindTo = null;

    private Audio _audio;

    public CreateSoundEffectTask(AudioManager audioMgr, string dataName, GameObject bindTo)
    {
        this._audioMgr = audioMgr;
        this._dataName = dataName;
        this._bindTo = bindTo;
    }

    public override void Start() 
    {
        _audio = _audioMgr.CreateAudio(_dataName, _bindTo, (ar) =>
        {
            var task = (CreateSoundEffectTask)ar.Param;
            task.Request.IsDone = true;
            task.OnCreateCompleted();
        }, this);

        base.Start();
    }

    public void OnCreateCompleted()
    {
        // StopAudio runs for this data name before CreateCompleted receives the name and the Audio
        // that CreateAudio returned.
        _audioMgr.StopAudio(_dataName);

        if (this.CreateCompleted != null)
            this.CreateCompleted(_dataName, _audio);
    }
}
