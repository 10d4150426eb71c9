/*
 * Turns encrypted bundle bytes into an AssetBundle as a queued task. The constructor decrypts the
 * bytes at once through Utility.Instance.Decrypt. Start begins creating the bundle in memory, and
 * Update polls that request, copying its progress until it is done. It then passes the bundle to
 * the callback in a CreateBundleResult.
 */
using System;
using UnityEngine;

/// <summary>
/// 加载结果
/// </summary>
class CreateBundleResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    public string Id { get; set; }
    /// <summary>
    /// AssetBundle对象
    /// </summary>
    public AssetBundle Bundle { get; set; }
}

/// <summary>
/// 创建并解密AssetBundle
/// </summary>
class CreateBundleTask : Task
{
    public string ID = "";

    private Action<CreateBundleResult> _callback;

    private CreateBundleResult _result = null;

    private byte[] _decryptedData = null;

    private AssetBundleCreateRequest _request = null;

    public CreateBundleTask(string id, byte[] encryptedData, Action<CreateBundleResult> callback, object state)
    {
        ID = id;
        _callback = callback;

        _result = new CreateBundleResult();
        _result.AsyncState = state;
        _result.Id = id;

        // Decryption runs right here, inside the code that constructs the task, not later when the
        // task manager starts it.
        _decryptedData = Utility.Instance.Decrypt(encryptedData);
    }


    public override void Start()
    {
        _request = AssetBundle.CreateFromMemory(_decryptedData);

        base.Start();
    }

    public override void Stop()
    {
        _request = null;

        base.Stop();
    }


    public override void Update()
    {

        if (_request != null)
        {
            //完成
            if (_request.isDone)
            {
                Request.Progress = 1;
                // Done is set even when there is no callback, so the owning TaskManager moves on
                // either way.
                Request.IsDone = true;
                if (_callback != null)
                {
                    _result.ResponseCode = 0;
                    // ResponseCode is 0 here whatever the outcome, so callers test Bundle for null
                    // instead.
                    _result.Bundle = _request.assetBundle;
                    _callback(_result);
                }
            }
            //进度
            else
            {
                Request.Progress = _request.progress;
            }

        }

    }
}
