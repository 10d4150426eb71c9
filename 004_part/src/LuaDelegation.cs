using System;
using KeraLua;
using LuaInterface;

namespace SLua
{
    /// <summary>
    /// Generated glue: a Lua function at a stack slot wrapped as the delegate a binding hands on.
    /// The int returned tells how the value is applied (0 set, 1 add, 2 remove); a plain function
    /// or nil always sets, nil giving a null delegate.
    /// </summary>
    public class LuaDelegation : LuaObject
    {
        public static int checkDelegate(IntPtr l, int p, out Action ua)
        {
            Action<object[]> f = checkFunction(l, p);
            ua = f == null ? (Action)null : () => f(new object[0]);
            return 0;
        }

        public static int checkDelegate(IntPtr l, int p, out Action<AsyncResult> ua)
        {
            Action<object[]> f = checkFunction(l, p);
            ua = f == null ? (Action<AsyncResult>)null : ar => f(new object[] { ar });
            return 0;
        }

        /// <summary>
        /// The function is kept in the registry and called on the main state; a Lua error in it is
        /// logged and the caller goes on.
        /// </summary>
        static Action<object[]> checkFunction(IntPtr l, int p)
        {
            Lua L = Lua.FromIntPtr(l);
            if (L.IsNoneOrNil(p)) return null;
            if (L.Type(p) != LuaType.Function)
                throw new ArgumentException("argument " + p + ": function expected, got " + L.TypeName(L.Type(p)));
            L.PushCopy(p);
            int r = L.Ref(LuaRegistry.Index);
            Lua main = L.MainThread;
            return args =>
            {
                main.RawGetInteger(LuaRegistry.Index, r);
                foreach (object a in args)
                    pushValue(main.Handle, a);
                if (main.PCall(args.Length, 0, 0) != LuaStatus.OK)
                {
                    UnityEngine.Debug.LogError(main.ToString(-1, false));
                    main.Pop(1);
                }
            };
        }
    }
}
