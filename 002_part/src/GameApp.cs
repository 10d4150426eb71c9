/*
 * Bootstraps the app from one persistent component. Awake publishes the static instance and keeps
 * it across scene loads. Start launches a repeating timer and initialises Utility and Root. Update
 * drives Root and then the Lua script every frame. CheckData and LoadStreamingAssets fetch a
 * platform zip when local asset data is absent, then run a stored completion handler.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameApp : MonoBehaviour
{
    public enum Platform
    {
        Android = 1,
        iOS = 2,
        Windows = 3
    }

    /// <summary>
    /// Values count up from 1000, so AppStore is 1001, PCNormal 1002, VR_Mojing 1003 and
    /// VR_HTC_Vive 1004.
    /// </summary>
    public enum Channel
    {
        GooglePlay = 1000,
        AppStore,
        PCNormal,
        VR_Mojing,
        VR_HTC_Vive
    }

    public Platform CurPlatform = Platform.Android;
    public Channel CurChannel = Channel.GooglePlay;

	/// <summary>
	/// Stored by CheckData and run by LoadStreamingAssets once a download has been written.
	/// </summary>
	private Action _checkDataCompletedHander = null;

    static private GameApp _instance;
	static public GameApp Instance { get { return _instance; } }

	public string Server;
	public int FrameRate { get { return Application.targetFrameRate; } set { Application.targetFrameRate = value; } }

	public void SetScript(Script script)
	{
		Root.Instance.LuaScript = script; 
	}

    void Awake()
    {
        // Set in Awake, before any Start runs, so other scripts can read Instance from their own
        // Start.
        _instance = this;
        DontDestroyOnLoad(this);

        Application.runInBackground = true; 
    }

    // Use this for initialization
    void Start ()
    {
        // Runs OnTimeUpdate by name, first after 0.5 seconds and then every 0.1 seconds.
        InvokeRepeating("OnTimeUpdate", 0.5f, 0.1f);

        Init();
    }

    // Update is called once per frame
    void Update ()
    {
		// Root updates before the Lua script, so the script sees this frame's Root state.
		Root.Instance.Update();
        
		if (Root.Instance.LuaScript != null) Root.Instance.LuaScript.Update();
    }

    
    void OnDestroy()
    {
    }

    void Init()
    {
        Utility.Instance.Init(transform);
		// The Lua script is initialised only inside Root's completion callback, after Root has
		// finished its own setup.
		Root.Instance.Init(this.gameObject, () => 
			{
				if (Root.Instance.LuaScript != null) Root.Instance.LuaScript.Init(() => { });
			}
		);
    }


	private void OnTimeUpdate()
    {
    }
    
    void OnGUI()
    {
    }

    private bool CheckData(Action onCompleted)
    {
        var dataDir = Application.persistentDataPath + "/data_" +
                                Utility.Instance.GetPlatformFolder(Application.platform) + "/asset/";
        Debug.Log("assetDir" + dataDir);
        var assetDir = dataDir + "asset";
        // Data counts as missing when either the folder or the "asset" file inside it does not
        // exist.
        if (!System.IO.Directory.Exists(dataDir) || !System.IO.File.Exists(assetDir))
        {
            Debug.Log("assetDir is null, need to unpack zip");
            StartCoroutine(LoadStreamingAssets());

            // StartCoroutine runs only until the WWW yield, so the handler is in place before the
            // coroutine can read it.
            _checkDataCompletedHander = onCompleted;
            return false;
        }
        return true;
    }

    private IEnumerator LoadStreamingAssets()
    {
        var zipFileName = "data_" + Utility.Instance.GetPlatformFolder(Application.platform) + ".zip";
        var zipUrl = Utility.Instance.AppUrl + zipFileName;
        var zipFile = Utility.Instance.CachePath + zipFileName;
        Debug.Log("zipUrl : " + zipUrl);
        Debug.Log("zipFile : " + zipFile);

        var www = new WWW(zipUrl);
        yield return www;
        // On a download error the coroutine ends and the completion handler is never called.
        if (www.error != null)
        {
            Debug.Log("Warning error: loadStreamingAssets");
            yield break;
        }

        var bytes = www.bytes;
        if (bytes != null)
        {
            using (var fs = new System.IO.FileStream(zipFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            yield return new WaitForEndOfFrame();

            System.IO.File.Delete(zipFile);
            yield return new WaitForEndOfFrame();
            Debug.Log("LoadStreamingAssets Completed !");

            if (_checkDataCompletedHander != null)
				_checkDataCompletedHander();
        }
    }

    private void CheckAssetBundles()
    {
    }

    private void CheckScripts()
    {
    }
}
