// Stand-in for SLua's LuaObject and LuaInterface's callback types (not SLua's code), over a KeraLua
// state. A binding's functions answer with a leading true and their results, or (through error) false
// and the exception's message; Lua calls each through a wrapper that returns the results or raises a
// Lua error with that message. getTypeTable, addMember and createTypeMetatable build a global class
// table per type (methods, static properties, a constructor call) and an instance metatable (instance
// properties, then the parent's members). pushValue/checkType move numbers, strings, booleans, Vector3
// (a table x,y,z), lists (Lua array tables) and C# objects (userdata with the metatable of the nearest
// registered type, or a plain one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;
using LuaInterface;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr l);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}

namespace SLua
{
    public class LuaObject
    {
        // Run once per state with the registry and the global table.
        const string Setup = @"
local reg, G = ...
local error, pairs, rawget, rawset, getmetatable, setmetatable, tostring = error, pairs, rawget, rawset, getmetatable, setmetatable, tostring
local function check(ok, ...)
    if ok then return ... end
    error((...), 2)
end
local function wrap(f) return function(...) return check(f(...)) end end
reg['slua:System.Object'] = { __slua = true, __name = 'object', __gc = reg['slua.gc'], __eq = reg['slua.eq'] }
reg['slua.class'] = function(name, methods, get, set, sget, sset, ctor, parent)
    local cls = {}
    local mt = { __slua = true, __name = name, __class = cls, __gc = reg['slua.gc'], __eq = reg['slua.eq'] }
    local pcls = parent and parent.__class
    for k, f in pairs(methods) do cls[k] = wrap(f) end
    setmetatable(cls, {
        __index = function(t, k)
            if sget[k] then return check(sget[k](t)) end
            if pcls then return pcls[k] end
        end,
        __newindex = function(t, k, v)
            if sset[k] then return check(sset[k](t, v)) end
            if sget[k] then error(name .. '.' .. k .. ' is read-only', 2) end
            if pcls then pcls[k] = v else rawset(t, k, v) end
        end,
        __call = function(t, ...)
            if not ctor then error(name .. ' has no constructor', 2) end
            return check(ctor(t, ...))
        end })
    mt.__index = function(o, k)
        if get[k] then return check(get[k](o)) end
        local f = rawget(cls, k)
        if f ~= nil then return f end
        if parent and parent.__index then return parent.__index(o, k) end
    end
    mt.__newindex = function(o, k, v)
        if set[k] then return check(set[k](o, v)) end
        if parent and parent.__newindex then return parent.__newindex(o, k, v) end
        error(getmetatable(o).__name .. '.' .. tostring(k) .. ' cannot be set', 2)
    end
    G[name] = cls
    return mt
end";

        // Delegates handed to Lua, kept alive for as long as a state may call them.
        static readonly Dictionary<LuaCSFunction, LuaFunction> _alive = new Dictionary<LuaCSFunction, LuaFunction>();
        static readonly LuaFunction _gc = Gc, _eq = Eq;
        [ThreadStatic] static List<(string name, LuaCSFunction get, LuaCSFunction set, int kind)> _members;
        [ThreadStatic] static string _typeName;

        static Lua Open(IntPtr l)
        {
            Lua L = Lua.FromIntPtr(l);
            bool ready = L.GetField(LuaRegistry.Index, "slua.class") != LuaType.Nil;
            L.Pop(1);
            if (!ready)
            {
                L.PushCFunction(_gc);
                L.SetField((int)LuaRegistry.Index, "slua.gc");
                L.PushCFunction(_eq);
                L.SetField((int)LuaRegistry.Index, "slua.eq");
                L.LoadString(Setup, "slua");
                L.PushCopy((int)LuaRegistry.Index);
                L.PushGlobalTable();
                Call(L, 2, 0);
            }
            return L;
        }

        static void Call(Lua L, int args, int results)
        {
            if (L.PCall(args, results, 0) != LuaStatus.OK)
            {
                string msg = L.ToString(-1, false);
                L.Pop(1);
                throw new Exception(msg);
            }
        }

        static void PushFunction(Lua L, LuaCSFunction f)
        {
            LuaFunction lf;
            if (!_alive.TryGetValue(f, out lf))
                _alive[f] = lf = new LuaFunction(f);
            L.PushCFunction(lf);
        }

        public static void getTypeTable(IntPtr l, string t)
        {
            Open(l);
            _typeName = t;
            _members = new List<(string, LuaCSFunction, LuaCSFunction, int)>();
        }

        public static void addMember(IntPtr l, LuaCSFunction func)
        {
            _members.Add((func.Method.Name, func, null, 0));
        }

        public static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool isInstance)
        {
            _members.Add((name, get, set, isInstance ? 1 : 2));
        }

        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self)
        {
            createTypeMetatable(l, con, self, null);
        }

        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self, Type parent)
        {
            Lua L = Open(l);
            L.GetField(LuaRegistry.Index, "slua.class");
            L.PushString(_typeName);
            // Tables methods, get, set, sget, sset; kind 0 = method, 1 = instance property, 2 = static
            // property, so table t > 0 holds kind (t + 1) / 2, getters in odd tables and setters in even.
            for (int t = 0; t < 5; t++)
            {
                L.NewTable();
                foreach (var m in _members)
                {
                    LuaCSFunction f = t == 0 ? (m.kind == 0 ? m.get : null)
                        : m.kind == (t + 1) / 2 ? (t % 2 == 1 ? m.get : m.set) : null;
                    if (f == null) continue;
                    PushFunction(L, f);
                    L.SetField(-2, m.name);
                }
            }
            if (con != null) PushFunction(L, con); else L.PushNil();
            if (parent == null || L.GetField(LuaRegistry.Index, "slua:" + parent.FullName) != LuaType.Table)
            {
                if (parent != null) L.Pop(1);
                L.PushNil();
            }
            Call(L, 8, 1);
            L.SetField((int)LuaRegistry.Index, "slua:" + self.FullName);
            _members = null;
        }

        public static void pushValue(IntPtr l, object o)
        {
            Lua L = Lua.FromIntPtr(l);
            if (o == null || (o is UnityEngine.Object u && u == null)) L.PushNil();
            else if (o is bool b) L.PushBoolean(b);
            else if (o is string s) L.PushString(s);
            else if (o is int || o is long || o is short || o is byte || o is Enum) L.PushInteger(Convert.ToInt64(o));
            else if (o is float || o is double) L.PushNumber(Convert.ToDouble(o));
            else if (o is UnityEngine.Vector3 v)
            {
                L.NewTable();
                L.PushNumber(v.x); L.SetField(-2, "x");
                L.PushNumber(v.y); L.SetField(-2, "y");
                L.PushNumber(v.z); L.SetField(-2, "z");
            }
            else if (o is IList list)
            {
                L.NewTable();
                for (int i = 0; i < list.Count; i++)
                {
                    pushValue(l, list[i]);
                    L.RawSetInteger(-2, i + 1);
                }
            }
            else
            {
                Open(l);
                IntPtr p = L.NewUserData(IntPtr.Size);
                Marshal.WriteIntPtr(p, GCHandle.ToIntPtr(GCHandle.Alloc(o)));
                for (Type t = o.GetType(); ; t = t.BaseType)
                {
                    if (L.GetField(LuaRegistry.Index, "slua:" + t.FullName) == LuaType.Table) break;
                    L.Pop(1);
                }
                L.SetMetaTable(-2);
            }
        }

        // The C# object in a userdata made by pushValue, or null for any other value.
        static object ToObject(Lua L, int p)
        {
            if (L.Type(p) != LuaType.UserData || !L.GetMetaTable(p)) return null;
            bool ours = L.GetField(-1, "__slua") == LuaType.Boolean;
            L.Pop(2);
            return ours ? GCHandle.FromIntPtr(Marshal.ReadIntPtr(L.ToUserData(p))).Target : null;
        }

        static int Gc(IntPtr l)
        {
            Lua L = Lua.FromIntPtr(l);
            GCHandle.FromIntPtr(Marshal.ReadIntPtr(L.ToUserData(1))).Free();
            return 0;
        }

        static int Eq(IntPtr l)
        {
            Lua L = Lua.FromIntPtr(l);
            object a = ToObject(L, 1), b = ToObject(L, 2);
            L.PushBoolean(a != null && a.Equals(b));
            return 1;
        }

        public static object checkSelf(IntPtr l)
        {
            object o = ToObject(Lua.FromIntPtr(l), 1);
            if (o == null) throw new ArgumentException("argument 1: self expected (call the method with ':')");
            return o;
        }

        public static void checkType<T>(IntPtr l, int p, out T v)
        {
            v = (T)ToValue(Lua.FromIntPtr(l), p, typeof(T), p);
        }

        // The value at stack slot p as a t; arg is the argument number that an error names.
        static object ToValue(Lua L, int p, Type t, int arg)
        {
            p = L.AbsIndex(p);
            LuaType lt = L.Type(p);
            if (t == typeof(bool) && lt == LuaType.Boolean) return L.ToBoolean(p);
            if (t == typeof(string) && lt == LuaType.String) return L.ToString(p, false);
            if ((t == typeof(float) || t == typeof(double)) && lt == LuaType.Number) return Convert.ChangeType(L.ToNumber(p), t);
            if (t == typeof(int) && lt == LuaType.Number)
            {
                double d = L.ToNumber(p);
                if (d != Math.Floor(d) || d < int.MinValue || d > int.MaxValue)
                    throw new ArgumentException("argument " + arg + ": number has no integer representation");
                return (int)d;
            }
            if (t == typeof(UnityEngine.Vector3) && lt == LuaType.Table)
            {
                bool xyz = (L.GetField(p, "x") == LuaType.Number) & (L.GetField(p, "y") == LuaType.Number)
                    & (L.GetField(p, "z") == LuaType.Number);
                var v = xyz ? new UnityEngine.Vector3((float)L.ToNumber(-3), (float)L.ToNumber(-2), (float)L.ToNumber(-1)) : default(UnityEngine.Vector3);
                L.Pop(3);
                if (xyz) return v;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && lt == LuaType.Table)
            {
                IList list = (IList)Activator.CreateInstance(t);
                for (int i = 1, n = L.RawLen(p); i <= n; i++)
                {
                    L.RawGetInteger(p, i);
                    list.Add(ToValue(L, -1, t.GetGenericArguments()[0], arg));
                    L.Pop(1);
                }
                return list;
            }
            if (!t.IsValueType && lt == LuaType.Nil) return null;
            if (t == typeof(object) && (lt == LuaType.Boolean || lt == LuaType.String || lt == LuaType.Number))
                return lt == LuaType.Boolean ? L.ToBoolean(p) : lt == LuaType.String ? L.ToString(p, false) : L.ToNumber(p);
            object o = ToObject(L, p);
            if (o != null && t.IsInstanceOfType(o)) return o;
            throw new ArgumentException("argument " + arg + ": " + t.Name + " expected, got "
                + (o != null ? o.GetType().Name : L.TypeName(lt)));
        }

        public static int error(IntPtr l, Exception e)
        {
            Lua L = Lua.FromIntPtr(l);
            L.PushBoolean(false);
            L.PushString(e.Message);
            return 2;
        }
    }
}
