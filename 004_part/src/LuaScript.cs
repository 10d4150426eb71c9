using UnityEngine;
using System;
using KeraLua;

/// <summary>
/// The Lua script layer: one Lua state with every binding registered. Init runs the entry script
/// "main" once the base has its scripts; require and DoFile read scripts through ReadScriptFile;
/// Update also calls the script's global Update when there is one. print goes to Debug.Log, and a
/// Lua error is logged with Debug.LogError.
/// </summary>
public class LuaScript : Script
{
    Lua _lua = new Lua();
    LuaFunction _searcher, _print;

    public Lua LuaState { get { return _lua; } }

    public LuaScript()
    {
        _lua.Encoding = System.Text.Encoding.UTF8;
        _searcher = Search;
        _print = Print;
    }

    /// <summary>
    /// 初始化: 注册绑定, 执行 main
    /// </summary>
    public override void Init(Action onCompleted)
    {
        base.Init(delegate()
        {
            IntPtr l = _lua.Handle;
            Lua_Car.reg(l);
            Lua_NPCCarManager.reg(l);
            // 父类先于子类注册
            Lua_Skill.reg(l);
            Lua_SkillNOS.reg(l);
            Lua_SpriteList.reg(l);

            _lua.PushCFunction(_print);
            _lua.SetGlobal("print");
            _lua.LoadString("table.insert(package.searchers, 2, ...)");
            _lua.PushCFunction(_searcher);
            Call(1);

            DoFile("main");
            onCompleted();
        });
    }

    /// <summary>
    /// 更新: 调用脚本的全局 Update
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (_lua.GetGlobal("Update") == LuaType.Function)
            Call(0);
        else
            _lua.Pop(1);
    }

    /// <summary>
    /// 调用脚本解释器 dofile
    /// </summary>
    public override void DoFile(string luaFileName)
    {
        if (_lua.LoadBuffer(ReadScriptFile(luaFileName), "@" + luaFileName) == LuaStatus.OK)
            Call(0);
        else
            LogError();
    }

    void Call(int args)
    {
        if (_lua.PCall(args, 0, 0) != LuaStatus.OK)
            LogError();
    }

    void LogError()
    {
        Debug.LogError(_lua.ToString(-1, false));
        _lua.Pop(1);
    }

    /// <summary>
    /// require 的查找器: 经 ReadScriptFile 读取 ("a.b" 即 a/b.lua), 找不到时返回说明
    /// </summary>
    int Search(IntPtr l)
    {
        Lua L = Lua.FromIntPtr(l);
        string name = L.ToString(1, false);
        byte[] bytes = null;
        try { bytes = ReadScriptFile(name.Replace('.', '/')); } catch (Exception) { }
        if (bytes == null || bytes.Length == 0)
            L.PushString("\n\tno script '" + name + "'");
        else
            L.LoadBuffer(bytes, "@" + name);
        return 1;
    }

    static int Print(IntPtr l)
    {
        Lua L = Lua.FromIntPtr(l);
        string line = "";
        for (int i = 1; i <= L.GetTop(); i++)
            line += (i > 1 ? "\t" : "") + L.ToString(i, true);
        Debug.Log(line);
        return 0;
    }
}
