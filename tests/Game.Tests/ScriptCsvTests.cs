/*
 * Tests reading of script and table files. Script writes a file under Utility's AppDataScriptPath
 * before the app starts. The tests then read it through Root's LuaScript, through a Script
 * subclass passed to World.StartApp, or through CSVHelper. On Android, Init is expected to preload
 * the .lua and .csv files before calling back. The subclasses therefore read inside that callback,
 * to see exactly what the preload holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ScriptCsvTests
{
    static void Script(string name, string text)
    {
        // Folders in the name are created first, so names such as "table/cars.csv" or
        // "ui/login.lua" can be written.
        string path = Utility.Instance.AppDataScriptPath + name;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    [Fact]
    public void ReadScriptFileReadsLuaByDefaultAndCsvByName()
    {
        World.New();
        World.Manifest();
        Script("main.lua", "print(1)");
        Script("table/cars.csv", "id,name");
        World.StartApp();

        // A name with no extension is expected to read the .lua file; the same file is read when
        // ".lua" is given, and a .csv name is read as given.
        Assert.Equal("print(1)", Encoding.UTF8.GetString(Root.Instance.LuaScript.ReadScriptFile("main")));
        Assert.Equal("print(1)", Encoding.UTF8.GetString(Root.Instance.LuaScript.ReadScriptFile("main.lua")));
        Assert.Equal("id,name", Encoding.UTF8.GetString(Root.Instance.LuaScript.ReadScriptFile("table/cars.csv")));
    }

    /// <summary>Notes what the preload holds when Init calls back.</summary>
    class PreloadScript : Script
    {
        public byte[] Login, Table, Readme, Hud;
        public override void Init(Action onCompleted)
        {
            // The reads run inside the callback given to base.Init and before onCompleted, so the
            // fields show what the preload held when Init finished.
            base.Init(() => { Login = ReadScriptFile("ui/login"); Table = ReadScriptFile("table/cars.csv"); Readme = ReadScriptFile("readme.txt"); Hud = ReadScriptFile("hud"); onCompleted(); });
        }
    }

    [Fact]
    public void OnAndroidInitPreloadsEveryLuaAndCsvFileThenCallsBack()
    {
        World.New(RuntimePlatform.Android);
        World.Manifest();
        Script("ui/login.lua", "login()");
        Script("table/cars.csv", "id");
        Script("readme.txt", "x");
        Script("hud.lua", "hud()");
        PreloadScript script = new PreloadScript();
        World.StartApp(script);
        Assert.True(Engine.RunUntil(() => script.Login != null, 30));

        Assert.Equal("login()", Encoding.UTF8.GetString(script.Login));
        Assert.Equal("id", Encoding.UTF8.GetString(script.Table));
        // readme.txt is neither .lua nor .csv, so it is not preloaded and the read gives null.
        Assert.Null(script.Readme);
        Assert.Equal("hud()", Encoding.UTF8.GetString(script.Hud));
    }

    /// <summary>Loses a script in a subfolder once the preload has started.</summary>
    class LostScript : PreloadScript
    {
        public override void Init(Action onCompleted)
        {
            base.Init(onCompleted);
            // The file is deleted after base.Init has begun the preload; the test expects that
            // script to be left out without an exception being logged.
            File.Delete(Utility.Instance.AppDataScriptPath + "ui/login.lua");
        }
    }

    [Fact]
    public void OnAndroidAScriptThatFailsToLoadIsLeftOutAndInitStillCallsBack()
    {
        World.New(RuntimePlatform.Android);
        World.Manifest();
        Script("hud.lua", "hud()");
        Script("ui/login.lua", "login()");
        LostScript script = new LostScript();
        World.StartApp(script);
        Assert.True(Engine.RunUntil(() => script.Hud != null, 30));

        Assert.Null(script.Login);
        Assert.DoesNotContain(World.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ReadCsvParsesATableAndReadsBackWhatWriteCsvWrote()
    {
        World.New();
        World.Manifest();
        // The "2,Car_B,extra" row has three fields against the header's two; the assertion below
        // expects it to be dropped.
        Script("table/cars.csv", "id,name\r\n1,Car_A\r\n2,Car_B,extra\r\n3,Car_C\r\n");
        World.StartApp();

        List<List<string>> table = CSVHelper.ReadCSV("table/cars.csv");
        Assert.Equal("id,name|1,Car_A|3,Car_C", Text(table));

        // WriteCSV takes a full path, while ReadCSV takes a path under the script folder; both
        // name the same file here.
        CSVHelper.WriteCSV(table, Utility.Instance.AppDataScriptPath + "out/copy.csv");
        Assert.Equal(Text(table), Text(CSVHelper.ReadCSV("out/copy.csv")));
    }

    static string Text(List<List<string>> table)
    {
        // Cells are joined with commas and rows with "|", so a table compares as a single string.
        return string.Join("|", table.ConvertAll(r => string.Join(",", r)));
    }
}
