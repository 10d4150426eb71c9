// The start: does the host's (Unity's) part and no more. It points the engine stand-in's
// persistent data path at data/ (or the folder given as the first argument), creates the
// GameObject "GameApp" with the GameApp component, hands in the Lua script layer (which runs
// script/main.lua) and runs frames, printing what the game logs.
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : "data";
        Application.persistentDataPath = System.IO.Path.GetFullPath(dataPath);
        Console.WriteLine("GameApp starting, data at " + Application.persistentDataPath);

        GameObject app = new GameObject("GameApp");
        app.AddComponent<GameApp>();
        GameApp.Instance.SetScript(new LuaScript());

        for (int i = 0; i < 90; i++)
            Engine.Frame();
        Console.WriteLine("Ran " + Time.frameCount + " frames");
        return 0;
    }
}
