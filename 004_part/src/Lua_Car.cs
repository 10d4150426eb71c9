/*
 * Exposes the Car type to Lua through SLua. Each static function here is a native callback that
 * Lua calls with the Lua state pointer. It reads its arguments off the Lua stack, forwards them to
 * the matching Car member, and pushes results back. The reg method builds the Lua-side type table
 * named Car, attaches every method and property wrapper by name, and then creates the metatable
 * with the constructor, so reg must run on a Lua state before scripts use Car there. Every wrapper
 * follows one protocol: slot 1 holds the Car instance, arguments start at slot 2, a true success
 * flag is pushed before any return value, and the returned int counts the pushed values.
 */
using System;
using System.Collections.Generic;
using SLua;
using LuaInterface;
/// <summary>
/// Inherits checkSelf, checkType, pushValue, error and the registration helpers from LuaObject. It
/// keeps no state of its own, so all data read or written here lives on the Car instances passed in
/// from Lua.
/// </summary>
public class Lua_Car : LuaObject
{
    /// <summary>
    /// MonoPInvokeCallback marks the method as callable from native code under ahead-of-time
    /// compilation, and every wrapper below carries it because Lua invokes them through a
    /// LuaCSFunction pointer. This constructor reads nothing from the stack and builds a fresh Car
    /// with its parameterless constructor.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int constructor(IntPtr l)
    {
        try
        {
            Car o;
            o = new Car();
            // Two values go back to Lua, the success flag first and then the new Car, which is why
            // this method returns 2 while the method wrappers return 1.
            pushValue(l, true);
            pushValue(l, o);
            return 2;
        }
        catch (Exception e)
        {
            // Any exception, from argument reading or from Car itself, is caught and handed to
            // error so it is reported on the Lua side instead of unwinding through native code;
            // error's return value becomes this callback's result count.
            return error(l, e);
        }
    }
    /// <summary>
    /// Converts the Lua value at slot 2 into a System.Action through checkDelegate and passes it to
    /// Car.CreateFXs.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int CreateFXs(IntPtr l)
    {
        try
        {
            // checkSelf reads slot 1, the object the script called the method on; if that object
            // is not a Car, the cast throws and the catch below reports it.
            Car self = (Car)checkSelf(l);
            System.Action a1;
            // The operation code that checkDelegate returns is ignored here, unlike in
            // set__createCallback; only the converted delegate is forwarded.
            LuaDelegation.checkDelegate(l, 2, out a1);
            self.CreateFXs(a1);
            pushValue(l, true);
            // Only the success flag is pushed, so a Lua caller gets no result value from this
            // call.
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Takes only the instance in slot 1 and forwards to Car.DestoryFXs with no arguments.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int DestoryFXs(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.DestoryFXs();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Reads eight arguments from slots 2 through 9 in the order Car.Create declares them. A Lua
    /// call must supply them in that order after the instance: the string at slot 2, the CarSetting
    /// at 3, the Boolean at 4, the Transform at 5, the two Vector3 values at 6 and 7, the callback
    /// at 8 and the extra object at 9.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int Create(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.String a1;
            checkType(l, 2, out a1);
            CarSetting a2;
            checkType(l, 3, out a2);
            System.Boolean a3;
            checkType(l, 4, out a3);
            UnityEngine.Transform a4;
            checkType(l, 5, out a4);
            UnityEngine.Vector3 a5;
            checkType(l, 6, out a5);
            UnityEngine.Vector3 a6;
            checkType(l, 7, out a6);
            System.Action<AsyncResult> a7;
            // Slot 8 is converted by checkDelegate into the Action<AsyncResult> that Car.Create
            // receives, in the same way as the callback in CreateFXs; the operation code is
            // ignored here as well.
            LuaDelegation.checkDelegate(l, 8, out a7);
            System.Object a8;
            // Slot 9 is read as System.Object rather than as a specific type, so this slot is not
            // narrowed to one class.
            checkType(l, 9, out a8);
            // Exceptions thrown inside Car.Create are caught by the same handler as argument
            // errors, so the Lua caller sees an error instead of the success flag.
            self.Create(a1, a2, a3, a4, a5, a6, a7, a8);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Reset, Start, Stop and Destory below share one shape. Each takes the instance, calls the
    /// parameterless Car method of the same name, and pushes only the success flag.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int Reset(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.Reset();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int Start(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.Start();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int Stop(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.Stop();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Forwards to Car.Destory. This wrapper neither changes nor clears the Lua reference, so the
    /// script still holds the same object after the call.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int Destory(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.Destory();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Each Toggle wrapper from here on reads one Boolean from slot 2 and passes it through
    /// unchanged. Both true and false reach Car, and what each value does is decided in Car.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleCollision(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleCollision(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleBuffInvincible(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleBuffInvincible(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleCCTVCamera(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleCCTVCamera(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleFrontLight(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleFrontLight(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleBrakeLight(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleBrakeLight(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleLeftTurnLight(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleLeftTurnLight(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleRightTurnLight(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleRightTurnLight(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int ToggleTyreSkidmark(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean a1;
            checkType(l, 2, out a1);
            self.ToggleTyreSkidmark(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Reads one string at slot 2 and forwards it unchanged to Car.StartChangeBody.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int StartChangeBody(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.String a1;
            checkType(l, 2, out a1);
            self.StartChangeBody(a1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Lets Lua run Car.OnObjectUpdate directly. Nothing here schedules or repeats it, so each Lua
    /// call runs it exactly once.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int OnObjectUpdate(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            self.OnObjectUpdate();
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Property getters push the success flag and then the current value, and return 2. The paired
    /// setters read the new value from slot 2 and return 1. Each pair is registered together in reg
    /// under one Lua name.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_IsPlayer(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.IsPlayer);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// No validation happens in the setters; the value read from slot 2 is assigned to the Car
    /// member as it is.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_IsPlayer(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean v;
            checkType(l, 2, out v);
            self.IsPlayer = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_GUID(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.GUID);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_GUID(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.String v;
            checkType(l, 2, out v);
            self.GUID = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Info(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Info);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Info(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarInfo v;
            checkType(l, 2, out v);
            self.Info = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_CarObj(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.CarObj);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Assigns the CarObject read from slot 2 to self.CarObj.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_CarObj(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarObject v;
            checkType(l, 2, out v);
            self.CarObj = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Animator(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Animator);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Animator(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarAnimator v;
            checkType(l, 2, out v);
            self.Animator = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Motion(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Motion);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Motion(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarMotion v;
            checkType(l, 2, out v);
            self.Motion = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Sense(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Sense);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Sense(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarSense v;
            checkType(l, 2, out v);
            self.Sense = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_EventListener(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.EventListener);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_EventListener(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            CarEventListener v;
            checkType(l, 2, out v);
            self.EventListener = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_ThisCollider(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.ThisCollider);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Accepts a UnityEngine.BoxCollider from slot 2, so Lua can swap the collider reference the
    /// Car holds.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_ThisCollider(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            UnityEngine.BoxCollider v;
            checkType(l, 2, out v);
            self.ThisCollider = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_RigidbodyCom(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.RigidbodyCom);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Accepts a UnityEngine.Rigidbody from slot 2 and assigns it to RigidbodyCom.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_RigidbodyCom(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            UnityEngine.Rigidbody v;
            checkType(l, 2, out v);
            self.RigidbodyCom = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Effects(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Effects);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Replaces the whole Dictionary&lt;string, Effect&gt; with the one read from slot 2. No
    /// entries are merged into the dictionary that was there before.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Effects(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            Dictionary<System.String,Effect> v;
            checkType(l, 2, out v);
            self.Effects = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_Effect_TyreSkidmark(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.Effect_TyreSkidmark);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Assigns the FxTyreSkidmark read from slot 2. This field and the Effects dictionary are set
    /// independently, and neither setter updates the other.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_Effect_TyreSkidmark(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            FxTyreSkidmark v;
            checkType(l, 2, out v);
            self.Effect_TyreSkidmark = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_AudioMgr(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.AudioMgr);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_AudioMgr(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            AudioManager v;
            checkType(l, 2, out v);
            self.AudioMgr = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_IsStart(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.IsStart);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// IsStart and IsCreated are plain Boolean writes here. Setting them from Lua does not call
    /// Start or Create.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_IsStart(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean v;
            checkType(l, 2, out v);
            self.IsStart = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_IsCreated(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.IsCreated);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_IsCreated(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Boolean v;
            checkType(l, 2, out v);
            self.IsCreated = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_AudioSourceList(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.AudioSourceList);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Like set_Effects, this swaps in a whole List&lt;AudioSource&gt; rather than editing the
    /// existing list.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_AudioSourceList(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            List<UnityEngine.AudioSource> v;
            checkType(l, 2, out v);
            self.AudioSourceList = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// The underscore-prefixed members _taskMgr, _createCallback and _createResult are exposed to
    /// Lua in the same way as the other properties.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get__taskMgr(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self._taskMgr);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set__taskMgr(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            TaskManager v;
            checkType(l, 2, out v);
            self._taskMgr = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Write-only from Lua: reg passes null as the getter for _createCallback, so scripts can
    /// assign or combine the callback but have no getter to read it back.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set__createCallback(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            System.Action<AsyncResult> v;
            // checkDelegate's return code chooses the operation. A code of 0 replaces the field, 1
            // combines v onto the existing multicast delegate, and 2 removes v from it. For
            // example, if _createCallback holds A and Lua adds B, op is 1 and the field becomes
            // A+B. A later removal of A with op 2 leaves only B.
            int op = LuaDelegation.checkDelegate(l, 2, out v);
            if (op == 0)
                self._createCallback = v;
            else if (op == 1)
                self._createCallback += v;
            else if (op == 2)
                self._createCallback -= v;
            // Any other op code leaves the field untouched but still pushes the success flag.
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get__createResult(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self._createResult);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Overwrites the stored AsyncResult with the value read from slot 2. Lua can read it back
    /// through get__createResult.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set__createResult(IntPtr l)
    {
        try
        {
            Car self = (Car)checkSelf(l);
            AsyncResult v;
            checkType(l, 2, out v);
            self._createResult = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    /// <summary>
    /// Registers every wrapper in this class on the given Lua state. It performs the registration
    /// once per call, and the steps must run in the order shown.
    /// </summary>
    static public void reg(IntPtr l)
    {
        // getTypeTable opens the table for the Lua name Car. The addMember calls that follow fill
        // it, and createTypeMetatable at the end finishes it, so new members must be added between
        // these two calls.
        getTypeTable(l, "Car");
        // Method wrappers are registered under their own C# method names, so renaming a wrapper
        // changes the name Lua scripts use to call it.
        addMember(l, CreateFXs);
        addMember(l, DestoryFXs);
        addMember(l, Create);
        addMember(l, Reset);
        addMember(l, Start);
        addMember(l, Stop);
        addMember(l, Destory);
        addMember(l, ToggleCollision);
        addMember(l, ToggleBuffInvincible);
        addMember(l, ToggleCCTVCamera);
        addMember(l, ToggleFrontLight);
        addMember(l, ToggleBrakeLight);
        addMember(l, ToggleLeftTurnLight);
        addMember(l, ToggleRightTurnLight);
        addMember(l, ToggleTyreSkidmark);
        addMember(l, StartChangeBody);
        addMember(l, OnObjectUpdate);
        // Properties pass an explicit Lua name, a getter, a setter and true for an instance
        // member. Scripts use the name string, not the wrapper name, so the two can differ without
        // breaking Lua code.
        addMember(l, "IsPlayer", get_IsPlayer, set_IsPlayer, true);
        addMember(l, "GUID", get_GUID, set_GUID, true);
        addMember(l, "Info", get_Info, set_Info, true);
        addMember(l, "CarObj", get_CarObj, set_CarObj, true);
        addMember(l, "Animator", get_Animator, set_Animator, true);
        addMember(l, "Motion", get_Motion, set_Motion, true);
        addMember(l, "Sense", get_Sense, set_Sense, true);
        addMember(l, "EventListener", get_EventListener, set_EventListener, true);
        addMember(l, "ThisCollider", get_ThisCollider, set_ThisCollider, true);
        addMember(l, "RigidbodyCom", get_RigidbodyCom, set_RigidbodyCom, true);
        addMember(l, "Effects", get_Effects, set_Effects, true);
        addMember(l, "Effect_TyreSkidmark", get_Effect_TyreSkidmark, set_Effect_TyreSkidmark, true);
        addMember(l, "AudioMgr", get_AudioMgr, set_AudioMgr, true);
        addMember(l, "IsStart", get_IsStart, set_IsStart, true);
        addMember(l, "IsCreated", get_IsCreated, set_IsCreated, true);
        addMember(l, "AudioSourceList", get_AudioSourceList, set_AudioSourceList, true);
        addMember(l, "_taskMgr", get__taskMgr, set__taskMgr, true);
        // A null getter makes _createCallback settable but not readable from Lua. This pairs with
        // set__createCallback's assign, add and remove handling.
        addMember(l, "_createCallback", null, set__createCallback, true);
        addMember(l, "_createResult", get__createResult, set__createResult, true);
        // Passing the constructor here routes construction of a Car from Lua to the constructor
        // wrapper above. typeof(Car) ties the finished metatable to the C# Car type, so values
        // pushed as Car use these members.
        createTypeMetatable(l, constructor, typeof(Car));
    }
}
