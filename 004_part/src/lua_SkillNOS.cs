/*
 * Exposes SkillNOS to Lua through SLua. Each static method is a native callback that reads its
 * arguments from the Lua stack, then calls, reads or writes the matching SkillNOS member and
 * pushes the results back. Every callback first pushes true as a success flag, then returns the
 * count of values it pushed: 1 for a method or setter, 2 for a getter or the constructor. When an
 * exception is thrown, the callback returns the value of error instead. reg builds the SkillNOS
 * type table from these callbacks and links it to Skill, so that inherited members resolve from
 * Lua.
 */
using System;
using LuaInterface;
using SLua;
using UnityEngine;

/// <summary>
/// Holds only static callbacks and keeps no state of its own; all state read or written lives in
/// the SkillNOS objects and in the static ID.
/// </summary>
public class Lua_SkillNOS : LuaObject {
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int constructor(IntPtr l) {
		try {
			SkillNOS o;
			GameCar a1;
			// Stack index 1 holds the class table the call comes through, so the GameCar passed
			// from Lua is read at index 2.
			checkType<GameCar>(l,2,out a1);
			o=new SkillNOS(a1);
			pushValue(l,true);
			// The new object follows the success flag, which gives 2 results; Lua receives the
			// flag and the instance.
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int OnCreateFXCompleted(IntPtr l) {
		try {
			// checkSelf takes the value at stack index 1, the object Lua called the method on; the
			// cast throws if that value is another type, and the catch then returns through error.
			SkillNOS self=(SkillNOS)checkSelf(l);
			System.String a1;
			// The name string is read at index 2 and the Effect at index 3, matching the two
			// parameters of OnCreateFXCompleted in order.
			checkType(l,2,out a1);
			Effect a2;
			checkType<Effect>(l,3,out a2);
			self.OnCreateFXCompleted(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			// On any exception, the value error returns is handed back in place of the normal
			// result count.
			return error(l,e);
		}
	}
	/// <summary>
	/// StartWork, StopWork, StartPlay, StopPlay, Update and OnfxVentNOSCreateCompleted take nothing
	/// beyond self, and each returns only the success flag.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int StartWork(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			self.StartWork();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int StopWork(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			self.StopWork();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int StartPlay(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			self.StartPlay();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int StopPlay(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			self.StopPlay();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int Update(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			// Update runs here only when Lua calls it through this wrapper, and nothing in this
			// wrapper repeats or schedules it.
			self.Update();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int OnfxVentNOSCreateCompleted(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			// Unlike OnCreateFXCompleted, this callback takes no name or Effect from the stack.
			self.OnfxVentNOSCreateCompleted();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_ID(IntPtr l) {
		// ID is static on SkillNOS, so no checkSelf is done and the value is read from the type;
		// reg registers it with false to mark a static member.
		try {
			pushValue(l,true);
			pushValue(l,SkillNOS.ID);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_ID(IntPtr l) {
		try {
			string v;
			// The new value is read at index 2 because no instance occupies the stack ahead of it,
			// and the assignment changes ID for every SkillNOS at once.
			checkType(l,2,out v);
			SkillNOS.ID=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSAddition_Level1(IntPtr l) {
		try {
			// Each instance getter pushes the flag and then the current value, returning 2, and
			// each setter reads the new value at index 2, because index 1 holds self.
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSAddition_Level1);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSAddition_Level1(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			// The number from Lua is read as a float before it is stored, and the same pattern
			// repeats for the other three NOSAddition levels.
			checkType(l,2,out v);
			self.NOSAddition_Level1=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSAddition_Level2(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSAddition_Level2);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSAddition_Level2(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.NOSAddition_Level2=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSAddition_Level3(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSAddition_Level3);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSAddition_Level3(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.NOSAddition_Level3=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSAddition_Level4(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSAddition_Level4);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSAddition_Level4(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.NOSAddition_Level4=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_IsPlaying(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.IsPlaying);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_IsPlaying(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			bool v;
			checkType(l,2,out v);
			// This wrapper only assigns IsPlaying and makes no StartPlay or StopPlay call itself.
			self.IsPlaying=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSDurationMin(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSDurationMin);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSDurationMin(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.NOSDurationMin=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_NOSCD(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.NOSCD);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_NOSCD(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.NOSCD=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_CanExitNOS(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.CanExitNOS);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_CanExitNOS(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			bool v;
			checkType(l,2,out v);
			self.CanExitNOS=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_CanEnterNOS(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.CanEnterNOS);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_CanEnterNOS(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			bool v;
			checkType(l,2,out v);
			self.CanEnterNOS=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_FillNOSTime(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.FillNOSTime);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_FillNOSTime(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.FillNOSTime=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get__fxVentNOSMatList1(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self._fxVentNOSMatList1);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set__fxVentNOSMatList1(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			MaterialList v;
			// The field is replaced with whatever MaterialList object Lua passes at index 2.
			checkType<MaterialList>(l,2,out v);
			self._fxVentNOSMatList1=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get__fxVentNOSMatList2(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self._fxVentNOSMatList2);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set__fxVentNOSMatList2(IntPtr l) {
		try {
			SkillNOS self=(SkillNOS)checkSelf(l);
			MaterialList v;
			checkType<MaterialList>(l,2,out v);
			self._fxVentNOSMatList2=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// getTypeTable opens the table named SkillNOS that the addMember calls fill. Methods are added
	/// by delegate, and properties by name with a getter, a setter and a flag that is true for
	/// instance members and false for the static ID.
	/// </summary>
	static public void reg(IntPtr l) {
		getTypeTable(l,"SkillNOS");
		addMember(l,OnCreateFXCompleted);
		addMember(l,StartWork);
		addMember(l,StopWork);
		addMember(l,StartPlay);
		addMember(l,StopPlay);
		addMember(l,Update);
		addMember(l,OnfxVentNOSCreateCompleted);
		addMember(l,"ID",get_ID,set_ID,false);
		addMember(l,"NOSAddition_Level1",get_NOSAddition_Level1,set_NOSAddition_Level1,true);
		addMember(l,"NOSAddition_Level2",get_NOSAddition_Level2,set_NOSAddition_Level2,true);
		addMember(l,"NOSAddition_Level3",get_NOSAddition_Level3,set_NOSAddition_Level3,true);
		addMember(l,"NOSAddition_Level4",get_NOSAddition_Level4,set_NOSAddition_Level4,true);
		addMember(l,"IsPlaying",get_IsPlaying,set_IsPlaying,true);
		addMember(l,"NOSDurationMin",get_NOSDurationMin,set_NOSDurationMin,true);
		addMember(l,"NOSCD",get_NOSCD,set_NOSCD,true);
		addMember(l,"CanExitNOS",get_CanExitNOS,set_CanExitNOS,true);
		addMember(l,"CanEnterNOS",get_CanEnterNOS,set_CanEnterNOS,true);
		addMember(l,"FillNOSTime",get_FillNOSTime,set_FillNOSTime,true);
		addMember(l,"_fxVentNOSMatList1",get__fxVentNOSMatList1,set__fxVentNOSMatList1,true);
		addMember(l,"_fxVentNOSMatList2",get__fxVentNOSMatList2,set__fxVentNOSMatList2,true);
		// createTypeMetatable finishes the table, attaching the constructor so that Lua can create
		// a SkillNOS and naming Skill as the parent type, so members not bound here are looked up
		// there.
		createTypeMetatable(l,constructor, typeof(SkillNOS),typeof(Skill));
	}
}
