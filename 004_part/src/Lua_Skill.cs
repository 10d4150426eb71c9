/*
 * Exposes Skill to Lua through static callbacks. Each callback takes the C# object from stack slot
 * 1 with checkSelf and answers with true first. Getters push true and the value and return 2.
 * Setters read slot 2 with checkType, assign the value, push true and return 1. Any exception is
 * caught and handed to error, which pushes false and the message. reg collects these callbacks
 * under the name "Skill" and builds the type's tables.
 */
using System;
using LuaInterface;
using SLua;
using UnityEngine;

/// <summary>
/// Binds Skill, the parent of SkillNOS, to Lua with the same success-flag convention: the toggle and
/// the cooldown and run timers that a script reads through any skill. Skill is only made as a
/// subclass, so it has no constructor here.
/// </summary>
public class Lua_Skill : LuaObject {
	/// <summary>
	/// Toggle expects a boolean in slot 2 after self; a missing or non-boolean argument throws in
	/// checkType and comes back to Lua as the false flag plus the message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int Toggle(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			System.Boolean a1;
			checkType(l,2,out a1);
			self.Toggle(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_IsCDing(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			// The success flag goes first and the value second, which is why getters return 2 and
			// setters only 1.
			pushValue(l,true);
			pushValue(l,self.IsCDing);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_IsOn(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.IsOn);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Assigns the field directly; it does not go through Toggle.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_IsOn(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			bool v;
			checkType(l,2,out v);
			self.IsOn=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_CDDuration(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.CDDuration);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_CDDuration(IntPtr l) {
		// The same pattern as the other float setters: a non-number in slot 2 throws before
		// anything is assigned, so the skill is left unchanged.
		try {
			Skill self=(Skill)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.CDDuration=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_CDDeltaTime(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.CDDeltaTime);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_CDDeltaTime(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.CDDeltaTime=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PlayDuration(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.PlayDuration);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_PlayDuration(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.PlayDuration=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_PlayDeltaTime(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.PlayDeltaTime);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_PlayDeltaTime(IntPtr l) {
		try {
			Skill self=(Skill)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.PlayDeltaTime=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// LuaScript registers this before Lua_SkillNOS, so Skill's tables already exist when the
	/// subclass is registered.
	/// </summary>
	static public void reg(IntPtr l) {
		getTypeTable(l,"Skill");
		addMember(l,Toggle);
		// A null setter makes IsCDing read-only from Lua.
		addMember(l,"IsCDing",get_IsCDing,null,true);
		addMember(l,"IsOn",get_IsOn,set_IsOn,true);
		addMember(l,"CDDuration",get_CDDuration,set_CDDuration,true);
		addMember(l,"CDDeltaTime",get_CDDeltaTime,set_CDDeltaTime,true);
		addMember(l,"PlayDuration",get_PlayDuration,set_PlayDuration,true);
		addMember(l,"PlayDeltaTime",get_PlayDeltaTime,set_PlayDeltaTime,true);
		// No constructor is passed and no parent type is named, so Skill is registered as a root
		// type.
		createTypeMetatable(l,null, typeof(Skill));
	}
}
