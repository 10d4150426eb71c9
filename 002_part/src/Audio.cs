/*
 * Audio attaches an AudioSource to a GameObject and loads a clip for an asset path through the
 * asset manager, passing itself as the async state. When an AudioClip arrives, it is stopped, set
 * not to play on awake, and the caller's callback receives a result holding the path and the
 * caller's state. An empty path or a null object only logs an error, so the Audio keeps a null
 * Source and the callback is never called.
 */
using UnityEngine;

public class CreateAudioResult : AsyncResult
{
    public string AssetPath = "";
}


public class Audio 
{
    public string AssetPath = "";
    public GameObject BindGo = null;
    public AudioSource Source = null;

    CreateAudioResult _result = new CreateAudioResult();
    System.Action<CreateAudioResult> _callback = null;

    public Audio(string assetPath,GameObject bindGo,System.Action<CreateAudioResult> callback,object state)
    {
        if (string.IsNullOrEmpty(assetPath) || bindGo == null)
        {
            Debug.LogError("Create Audio failed ! dataName :" + assetPath + " bindGo : " + bindGo);
            return;
        }

        AssetPath = assetPath;
        BindGo = bindGo;
        _callback = callback;
        _result.Param = state;
        _result.AssetPath = assetPath;


        string bundleName = "";
        string bundleRelativePath = "";
        Utility.Instance.GetAssetBundleName(AssetPath, out bundleRelativePath, out bundleName);


        Source = bindGo.AddComponent<AudioSource>();

        Root.Instance.AssetMgr.LoadBundleAsync(assetPath, delegate(LoadObjectResult lor)
        {
            // The instance comes back through AsyncState, which is the last argument passed to
            // LoadBundleAsync.
            Audio self = (Audio)lor.AsyncState;
            self.Source.clip = lor.Obj as AudioClip;
            // If the loaded object is not an AudioClip, the clip stays null and the callback is
            // never called.
            if (self.Source.clip != null)
            {
                self.Source.playOnAwake = false;
                self.Source.Stop();
		        self.OnCreateCompleted();
            }
	   }, this);
    }

    public void OnCreateCompleted()
    {
        if (_callback != null) _callback(_result);
    }
}
