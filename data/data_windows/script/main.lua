-- Entry script, run by the Lua script layer (LuaScript) once the manifest is in.
print("main.lua runs: NPC spawn distance " .. NPCCarManager.Instance.SpawnDistance)
