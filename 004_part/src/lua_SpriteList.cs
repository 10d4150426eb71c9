/*
 * Binds SpriteList to Lua through SLua: GetSprite is forwarded with one string argument, and Name
 * and Sprites get getter and setter pairs, each pushing true as a success flag before any result.
 * reg builds the SpriteList type table and links it to MonoBehaviour.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using SLua;
using UnityEngine;

public class Lua_SpriteList : LuaObject {
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int GetSprite(IntPtr l) {
		try {
			SpriteList self=(SpriteList)checkSelf(l);
			System.String a1;
			checkType(l,2,out a1);
			// Whatever GetSprite returns for the string at index 2 is pushed after the flag,
			// giving 2 results.
			var ret=self.GetSprite(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_Name(IntPtr l) {
		try {
			SpriteList self=(SpriteList)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Name);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_Name(IntPtr l) {
		try {
			SpriteList self=(SpriteList)checkSelf(l);
			string v;
			checkType(l,2,out v);
			self.Name=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int get_Sprites(IntPtr l) {
		try {
			SpriteList self=(SpriteList)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Sprites);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static public int set_Sprites(IntPtr l) {
		try {
			SpriteList self=(SpriteList)checkSelf(l);
			System.Collections.Generic.List<UnityEngine.Sprite> v;
			// The whole List of Sprite from index 2 replaces Sprites.
			checkType<System.Collections.Generic.List<UnityEngine.Sprite>>(l,2,out v);
			self.Sprites=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	static public void reg(IntPtr l) {
		getTypeTable(l,"SpriteList");
		addMember(l,GetSprite);
		addMember(l,"Name",get_Name,set_Name,true);
		addMember(l,"Sprites",get_Sprites,set_Sprites,true);
		// null is passed where SkillNOS's wrapper passes its constructor, so this table gives Lua
		// no constructor for SpriteList.
		createTypeMetatable(l,null, typeof(SpriteList),typeof(UnityEngine.MonoBehaviour));
	}
}
