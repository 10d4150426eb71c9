/*
 * Script supplies script and table files (.lua and .csv) as decrypted bytes. On Android, Init
 * walks the app data script directory recursively and queues one download per such file. It then
 * queues a callback task that calls onCompleted, and Update must be called to drive the queue.
 * Each download is decrypted and cached under its relative path without extension. On Android,
 * ReadScriptFile serves only from that cache and returns null on a miss. On other platforms it
 * downloads from the script URL on each call, waiting until the request is done, and decrypts the
 * result.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class Script
{
    TaskManager _taskMgr = new TaskManager();
    Dictionary<string, byte[]> _luaScripts = new Dictionary<string, byte[]>();

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init(System.Action onCompleted)
    {
        // Off Android nothing is preloaded, so completion is reported at once.
        if (Application.platform == RuntimePlatform.Android)
        {
            EnumLoadScript(Utility.Instance.AppDataScriptPath);
            // Added after every download task queued by EnumLoadScript, so onCompleted sits behind
            // them in the queue.
            CallbackTask callback = new CallbackTask();
            callback.CallbackHander = delegate() { onCompleted(); };
            _taskMgr.AddTask(callback);

            _taskMgr.Start();
        }
        else
        {
            onCompleted();
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public virtual void Update()
    {
        _taskMgr.Update();
    }

    /// <summary>
    /// 调用脚本解释器 dofile
    /// </summary>
    public virtual void DoFile(string luaFileName)
    {

    }

    /// <summary>
    /// 读取文件
    /// </summary>
    public byte[] ReadScriptFile(string scriptName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            byte[] bytes = null;

            // The trimmed name is only used when no extension is stripped.
            string scriptNameTemp = scriptName.Trim();
            // The name is not trimmed here, so trailing spaces leave the extension in place and the
            // lookup misses.
            string extName = scriptName.Substring(System.Math.Max(0, scriptName.Length - 4)).ToLower();
            if (extName.EndsWith(".lua") || extName.EndsWith(".csv"))
            {
                // For example, "ui/main.lua" becomes "ui/main", the form EnumLoadScript uses as a
                // key.
                scriptNameTemp = scriptName.Substring(0, scriptName.Length - 4);
            }

            if (_luaScripts.ContainsKey(scriptNameTemp))
            {
                bytes = _luaScripts[scriptNameTemp];
            }

            return bytes;
        }
        else
        {
            string path = "";  // 文件路径

            // A bare name gets ".lua"; for example, "ui/main" is fetched as "ui/main.lua".
            if (!scriptName.EndsWith(".csv") && !scriptName.EndsWith(".lua"))
                scriptName = scriptName + ".lua";

            byte[] encodeBytes = null;
            path = (Utility.Instance.AppDataScriptUrl + scriptName).Trim();
            WWW www = new WWW(path);
            // Waits on the calling thread until the request finishes.
            while (!www.isDone) { }
            // Clone keeps the bytes usable after the request is disposed below.
            encodeBytes = (byte[])www.bytes.Clone();
            www.Dispose();
            www = null;

            byte[] decodeBytes = Utility.Instance.Decrypt(encodeBytes);
            return decodeBytes;
        }

    }

    /// <summary>
    /// 枚举需要启动时加载的Lua脚本
    /// </summary>
    void EnumLoadScript(string path)
    {
        string[] files = Directory.GetFiles(path);
        foreach (string file in files)
        {
            // The root is stripped and backslashes become slashes, so root + "ui\\main.lua" yields
            // "ui/main.lua".
            string name = file.Replace(Utility.Instance.AppDataScriptPath, "");
            name = name.Replace('\\', '/').Trim();

            string extName = name.Substring(name.Length - 4).ToLower();
            if (!extName.EndsWith(".lua") && !extName.EndsWith(".csv"))
            {
                continue;
            }

            // A .lua and a .csv with the same base name map to one key, and whichever is stored
            // later wins.
            string scriptName = name.Substring(0, name.Length - 4);
            string path2 = (Utility.Instance.AppDataScriptUrl + name).Trim();
            LoadWWWTask loadWwwTask = new LoadWWWTask(scriptName, path2, delegate(LoadWWWResult lwr)
            {
                Script self = lwr.AsyncState as Script;
                // A failed download has no Www; that script is not preloaded.
                if (lwr.Www == null) return;

                byte[] encodeBytes = (byte[])lwr.Www.bytes.Clone();
                byte[] decodeBytes = Utility.Instance.Decrypt(encodeBytes);

                self.OnLoaded(lwr.Id, decodeBytes);
            }, this);

            _taskMgr.AddTask(loadWwwTask);
        }

        // Subdirectories are walked after this directory's files, so their downloads queue later.
        string[] dirs = Directory.GetDirectories(path);
        foreach (string dir in dirs)
            EnumLoadScript(dir);

    }

    public void OnLoaded(string scriptName, byte[] content)
    {
        // The indexer overwrites any earlier content stored under the same name.
        _luaScripts[scriptName] = content;
    }
}
