/// <summary>
/// Exposes NPCCarManager to Lua through SLua. Each static callback follows the same path: it reads
/// the managed object from Lua stack slot 1, converts the remaining slots to CLR arguments,
/// forwards the call or field access, and pushes a leading true followed by any result. reg must
/// run once against a Lua state to build the "NPCCarManager" type table, which points at these
/// callbacks, and the constructor becomes the table's creation function. Exceptions from argument
/// conversion or from the manager itself are caught in each callback and returned to Lua, so they
/// never unwind through the native Lua stack. The class keeps no state of its own.
/// </summary>
public class Lua_NPCCarManager : SLua.LuaObject{
    /// <summary>
    /// Nothing else in the class uses this instance constructor, because every callback and reg are
    /// static and work only on the Lua state they are passed.
    /// </summary>
    public Lua_NPCCarManager(){}
/// <summary>
/// MonoPInvokeCallback marks each static callback so it can be handed to native Lua as a function
/// pointer under ahead-of-time compilation, where a plain managed delegate could not be marshalled.
/// Every callback in the class carries it.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 constructor(System.IntPtr l) {
    // The constructor reads no stack slots, so any arguments Lua passes to the creation call are
    // ignored and the manager is always built with its parameterless constructor.
    try {
        NPCCarManager o;
        		o=new NPCCarManager();
        		// True is pushed before the new object so that the caller sees a success flag
        		// followed by the value. The return of 2 tells Lua how many values were pushed.
        		SLua.LuaObject.pushValue(l,true);
        		SLua.LuaObject.pushValue(l,o);
        		return 2;
    } catch(System.Exception c) {
        // The exception is handed to SLua's error helper, whose return value becomes the result
        // count, so the Lua side receives a failure report rather than a managed exception.
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Init takes seven arguments after self, in fixed stack order. Slot 2 is a GameCarSetting, slots 3
/// to 7 are five string lists, and slot 8 is a callback. A Lua call such as mgr:Init(setting, l1,
/// l2, l3, l4, l5, fn) fills slots 1 to 8 in that order.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Init(System.IntPtr l) {
    try {
        // Slot 1 is the receiver of a Lua colon call. The explicit cast throws if that object is
        // not an NPCCarManager, and the catch below reports the failure.
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        GameCarSetting a1;
        // checkType fills the out variable from the given slot, so the slot number rather than the
        // variable name decides which Lua argument is read.
        SLua.LuaObject.checkType<GameCarSetting>(l,2,out a1);
        System.Collections.Generic.List<System.String> a2;
        // The five list arguments are all List<String>, so swapping two of them on the Lua side
        // converts without error and passes them to Init in the wrong positions.
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.String>>(l,3,out a2);
        System.Collections.Generic.List<System.String> a3;
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.String>>(l,4,out a3);
        System.Collections.Generic.List<System.String> a4;
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.String>>(l,5,out a4);
        System.Collections.Generic.List<System.String> a5;
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.String>>(l,6,out a5);
        System.Collections.Generic.List<System.String> a6;
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.String>>(l,7,out a6);
        System.Action a7;
        // checkDelegate wraps the Lua value in slot 8 as a System.Action, so Init can call back
        // into Lua later through an ordinary delegate.
        SLua.LuaDelegation.checkDelegate(l,8,out a7);
        // Every argument is converted before this call, so a conversion failure on any slot means
        // Init never runs and the manager is left untouched.
        self.Init(a1,a2,a3,a4,a5,a6,a7);
        // Init returns void, so only the success flag is pushed and the result count is 1.
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Start, ReStart, Pause and Continue share one shape: they take no arguments beyond self, forward
/// the call, and return only the success flag.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Start(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        // Any exception thrown inside Start reaches the same catch as a conversion error, so Lua
        // cannot tell the two apart from the result count alone.
        self.Start();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// ReStart is a distinct member from Start. Each is registered under its own name in reg.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 ReStart(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.ReStart();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Pause forwards with no arguments. Nothing in this wrapper tracks whether the manager is already
/// paused.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Pause(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.Pause();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Continue forwards in the same way as Pause, with no state check in the binding.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Continue(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.Continue();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// OnCarOver reads one GameCar from slot 2 and passes it on. The wrapper checks only its type, not
/// which manager the car came from.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 OnCarOver(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        GameCar a1;
        SLua.LuaObject.checkType<GameCar>(l,2,out a1);
        self.OnCarOver(a1);
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// UpdateSetting takes an NPCCarSpawnSetting from slot 2. The SpawnSetting property setter below
/// assigns the same type directly instead of calling this method.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 UpdateSetting(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        NPCCarSpawnSetting a1;
        SLua.LuaObject.checkType<NPCCarSpawnSetting>(l,2,out a1);
        self.UpdateSetting(a1);
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Reset and ClearNPC both take no arguments and return only the success flag. Which one Lua calls
/// decides which manager method runs.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Reset(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.Reset();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 ClearNPC(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.ClearNPC();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// AddNPC reads a GameCar from slot 2 and a Boolean from slot 3. For example, mgr:AddNPC(car, true)
/// puts mgr, car and true in slots 1, 2 and 3.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 AddNPC(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        GameCar a1;
        SLua.LuaObject.checkType<GameCar>(l,2,out a1);
        System.Boolean a2;
        // Value types such as Boolean use the non-generic checkType overload, whereas reference
        // types like GameCar use the generic form.
        SLua.LuaObject.checkType(l,3,out a2);
        self.AddNPC(a1,a2);
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Update runs once per Lua call. Nothing in this binding schedules it, so the Lua side decides how
/// often it runs.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 Update(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        self.Update();
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Every getter pushes true and then the property value, and returns 2, so Lua receives the value
/// as the second result behind the success flag.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_SpawnSetting(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        // The value is read at call time, so Lua sees whatever the field holds at that moment.
        SLua.LuaObject.pushValue(l,self.SpawnSetting);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// Every setter reads the new value from slot 2, assigns it, and returns only the success flag.
/// Slot 1 holds the object, so an assignment like mgr.SpawnSetting = s places s in slot 2.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_SpawnSetting(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        NPCCarSpawnSetting v;
        SLua.LuaObject.checkType<NPCCarSpawnSetting>(l,2,out v);
        // The setting object is assigned directly, without the UpdateSetting call exposed above.
        self.SpawnSetting=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// The four distance properties that follow are Single values and are forwarded with no range or
/// sign check in the binding.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_SpawnStartDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.SpawnStartDistance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_SpawnStartDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        // The Lua number in slot 2 is converted to a Single before assignment, so a
        // double-precision value from Lua is narrowed to float.
        SLua.LuaObject.checkType(l,2,out v);
        // No check runs between conversion and assignment here, so whatever float Lua supplies is
        // stored.
        self.SpawnStartDistance=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_SpawnDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.SpawnDistance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_SpawnDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.SpawnDistance=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// ReverseSpawnDistance is a separate field from SpawnDistance, and each has its own getter and
/// setter pair.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_ReverseSpawnDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.ReverseSpawnDistance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_ReverseSpawnDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.ReverseSpawnDistance=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// DestroyDistance is a float like the other distances and is converted and stored the same way.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_DestroyDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.DestroyDistance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_DestroyDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.DestroyDistance=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// NpcAIPercentage, NpcDoublePercentage and NpcExtProb are Single fields passed through unchanged.
/// The binding does not limit them to any range.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_NpcAIPercentage(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.NpcAIPercentage);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_NpcAIPercentage(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.NpcAIPercentage=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_NpcDoublePercentage(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.NpcDoublePercentage);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_NpcDoublePercentage(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.NpcDoublePercentage=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_NpcExtProb(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.NpcExtProb);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_NpcExtProb(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.NpcExtProb=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// NpcExtPercentages is a List of Single, unlike the scalar fields around it, so its getter hands
/// Lua the list object itself.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_NpcExtPercentages(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.NpcExtPercentages);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_NpcExtPercentages(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Collections.Generic.List<System.Single> v;
        // The setter assigns the list that checkType produced from slot 2 in place of the current
        // one.
        SLua.LuaObject.checkType<System.Collections.Generic.List<System.Single>>(l,2,out v);
        self.NpcExtPercentages=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// PoolCars and PoolExtCars are Int32 fields, converted from the Lua number in slot 2 by the Int32
/// overload of checkType.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_PoolCars(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.PoolCars);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_PoolCars(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Int32 v;
        SLua.LuaObject.checkType(l,2,out v);
        // The integer is stored as converted, and the binding does not compare it with any other
        // field.
        self.PoolCars=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_PoolExtCars(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.PoolExtCars);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_PoolExtCars(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Int32 v;
        SLua.LuaObject.checkType(l,2,out v);
        self.PoolExtCars=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// ShowFxCanHitDistance is another Single field forwarded without checks.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_ShowFxCanHitDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.ShowFxCanHitDistance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_ShowFxCanHitDistance(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Single v;
        SLua.LuaObject.checkType(l,2,out v);
        self.ShowFxCanHitDistance=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// PoliceCarDataName is a String, converted from slot 2 by the string overload of checkType.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_PoliceCarDataName(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.PoliceCarDataName);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_PoliceCarDataName(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.String v;
        SLua.LuaObject.checkType(l,2,out v);
        self.PoliceCarDataName=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// IsPolice is a Boolean field read and written directly.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_IsPolice(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.IsPolice);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_IsPolice(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Boolean v;
        SLua.LuaObject.checkType(l,2,out v);
        self.IsPolice=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// IsInit is exposed with a setter, so Lua can change this flag directly, without calling Init.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_IsInit(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.IsInit);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_IsInit(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        System.Boolean v;
        SLua.LuaObject.checkType(l,2,out v);
        // The flag is assigned as given. No other field is changed alongside it in this setter.
        self.IsInit=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// NpcRoot is a UnityEngine.Transform, converted with the generic checkType because Transform is a
/// reference type.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_NpcRoot(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.NpcRoot);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_NpcRoot(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        UnityEngine.Transform v;
        SLua.LuaObject.checkType<UnityEngine.Transform>(l,2,out v);
        self.NpcRoot=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// TaskMgr holds a TaskManager reference that Lua can read or replace.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_TaskMgr(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.TaskMgr);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_TaskMgr(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        TaskManager v;
        SLua.LuaObject.checkType<TaskManager>(l,2,out v);
        self.TaskMgr=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// PlayerCar is a GameCar reference, the same type that OnCarOver and AddNPC accept.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_PlayerCar(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.PlayerCar);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_PlayerCar(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        GameCar v;
        SLua.LuaObject.checkType<GameCar>(l,2,out v);
        self.PlayerCar=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// RefTexture is a UnityEngine.Texture reference forwarded as is.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_RefTexture(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        SLua.LuaObject.pushValue(l,true);
        SLua.LuaObject.pushValue(l,self.RefTexture);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 set_RefTexture(System.IntPtr l) {
    try {
        NPCCarManager self=(NPCCarManager)SLua.LuaObject.checkSelf(l);
        UnityEngine.Texture v;
        SLua.LuaObject.checkType<UnityEngine.Texture>(l,2,out v);
        self.RefTexture=v;
        SLua.LuaObject.pushValue(l,true);
        return 1;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
/// <summary>
/// get_Instance does not call checkSelf, because it reads the static NPCCarManager.Instance rather
/// than a field of the object in slot 1.
/// </summary>
[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
static public System.Int32 get_Instance(System.IntPtr l) {
    try {
        SLua.LuaObject.pushValue(l,true);
        // Whatever Instance holds at call time is pushed after the success flag.
        SLua.LuaObject.pushValue(l,NPCCarManager.Instance);
        return 2;
    } catch(System.Exception c) {
        return SLua.LuaObject.error(l, c);
    }
}
    /// <summary>
    /// reg fills the type table in one pass against the given Lua state. getTypeTable must come
    /// first and createTypeMetatable last, with every addMember between them.
    /// </summary>
    static public void reg(System.IntPtr l) {
        // getTypeTable opens the table under the name "NPCCarManager", which is the name Lua code
        // uses to reach these members.
        SLua.LuaObject.getTypeTable(l,"NPCCarManager");
        // Method entries pass only the callback, and SLua takes the Lua-side name from the
        // callback method's own name, so renaming a callback renames the Lua method.
        SLua.LuaObject.addMember(l,Init);
        SLua.LuaObject.addMember(l,Start);
        SLua.LuaObject.addMember(l,ReStart);
        SLua.LuaObject.addMember(l,Pause);
        SLua.LuaObject.addMember(l,Continue);
        SLua.LuaObject.addMember(l,OnCarOver);
        SLua.LuaObject.addMember(l,UpdateSetting);
        SLua.LuaObject.addMember(l,Reset);
        SLua.LuaObject.addMember(l,ClearNPC);
        SLua.LuaObject.addMember(l,AddNPC);
        SLua.LuaObject.addMember(l,Update);
        // Property entries give the Lua name explicitly with a getter and a setter. The trailing
        // true registers each one as an instance member, reached through an NPCCarManager object.
        SLua.LuaObject.addMember(l,"SpawnSetting",get_SpawnSetting,set_SpawnSetting,true);
        SLua.LuaObject.addMember(l,"SpawnStartDistance",get_SpawnStartDistance,set_SpawnStartDistance,true);
        SLua.LuaObject.addMember(l,"SpawnDistance",get_SpawnDistance,set_SpawnDistance,true);
        SLua.LuaObject.addMember(l,"ReverseSpawnDistance",get_ReverseSpawnDistance,set_ReverseSpawnDistance,true);
        SLua.LuaObject.addMember(l,"DestroyDistance",get_DestroyDistance,set_DestroyDistance,true);
        SLua.LuaObject.addMember(l,"NpcAIPercentage",get_NpcAIPercentage,set_NpcAIPercentage,true);
        SLua.LuaObject.addMember(l,"NpcDoublePercentage",get_NpcDoublePercentage,set_NpcDoublePercentage,true);
        SLua.LuaObject.addMember(l,"NpcExtProb",get_NpcExtProb,set_NpcExtProb,true);
        SLua.LuaObject.addMember(l,"NpcExtPercentages",get_NpcExtPercentages,set_NpcExtPercentages,true);
        SLua.LuaObject.addMember(l,"PoolCars",get_PoolCars,set_PoolCars,true);
        SLua.LuaObject.addMember(l,"PoolExtCars",get_PoolExtCars,set_PoolExtCars,true);
        SLua.LuaObject.addMember(l,"ShowFxCanHitDistance",get_ShowFxCanHitDistance,set_ShowFxCanHitDistance,true);
        SLua.LuaObject.addMember(l,"PoliceCarDataName",get_PoliceCarDataName,set_PoliceCarDataName,true);
        SLua.LuaObject.addMember(l,"IsPolice",get_IsPolice,set_IsPolice,true);
        SLua.LuaObject.addMember(l,"IsInit",get_IsInit,set_IsInit,true);
        SLua.LuaObject.addMember(l,"NpcRoot",get_NpcRoot,set_NpcRoot,true);
        SLua.LuaObject.addMember(l,"TaskMgr",get_TaskMgr,set_TaskMgr,true);
        SLua.LuaObject.addMember(l,"PlayerCar",get_PlayerCar,set_PlayerCar,true);
        SLua.LuaObject.addMember(l,"RefTexture",get_RefTexture,set_RefTexture,true);
        // Instance is registered with no setter and with false, which makes it a static member of
        // the type table, matching get_Instance's lack of a receiver.
        SLua.LuaObject.addMember(l,"Instance",get_Instance,null,false);
        // createTypeMetatable closes the table and binds the constructor callback and the CLR
        // type, so calls to the Lua type create objects through the constructor callback.
        SLua.LuaObject.createTypeMetatable(l,constructor, typeof(NPCCarManager));
    }
}
