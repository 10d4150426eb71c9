/*
 * Runs two Lua scripts through LuaScript on a started app and checks what they print into
 * World.Logs. main.lua sets members of a bound Car and of NPCCarManager.Instance, calls its
 * methods and requires game.loop, whose global Update then runs each frame. C# then creates a
 * player car and pushes a SpriteList as the global sprites before it sets PlayerCar, so the first
 * Update that sees the player also finds sprites.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LuaTests
{
    /// <summary>
    /// The npc line expects 120.0 and 10, so PoolCars reads 8 before the +2; the parentheses keep
    /// only pcall's false and drop its error.
    /// </summary>
    const string Main = @"
local car = Car()
car.GUID = 'lua-car'
car.IsPlayer = true
print('car', car.GUID, car.IsPlayer)
local mgr = NPCCarManager.Instance
mgr.SpawnDistance = 120
mgr.PoolCars = mgr.PoolCars + 2
mgr:Continue()
mgr:Pause()
mgr:Update()
print('npc', mgr.SpawnDistance, mgr.PoolCars)
print('missing', (pcall(require, 'no.such')))
require 'game.loop'";

    // The per-frame part, in a second script that main requires; C# hands in PlayerCar and sprites.
    const string Loop = @"
frames = 0
function Update()
    frames = frames + 1
    local player = NPCCarManager.Instance.PlayerCar
    if player and not started then
        started = true
        print('sprites', sprites.Name, sprites:GetSprite('coin') == sprites.Sprites[2], sprites:GetSprite('none'))
        player:CreateFXs(function()
            local nos = SkillNOS(player)
            nos:StartWork()
            nos:StopWork()
            print('fxs', player.GUID, nos.IsPlaying, nos.CDDuration, frames)
        end)
        player:CreateFXs(42)
    end
    if player then player:OnObjectUpdate() end
end";

    [Fact]
    public void MainLuaDrivesTheBoundCarsManagerSkillAndSpriteList()
    {
        World.New();
        World.Manifest();
        // The bundle path is the lowercased DataName the player car uses below, Car/Player/Car_A.
        World.Bundle("car/player/car_a", "asset Car_A GameObject", ". 0,0,0 BoxCollider{size=2,1.5,4.4}", "Body 0,0.5,0 MeshRenderer MeshFilter",
            "Wheel 0,0,0 MeshRenderer", "D_Wheel_FL -0.8,0.35,1.4", "D_Wheel_FR 0.8,0.35,1.4", "D_Wheel_RL -0.8,0.35,-1.3", "D_Wheel_RR 0.8,0.35,-1.3",
            "D_Light_FL -0.6,0.6,2.1", "D_Light_FR 0.6,0.6,2.1", "D_Light_RL -0.6,0.6,-2.3", "D_Light_RR 0.6,0.6,-2.3",
            "D_Front 0,0.5,2.2", "D_Rear 0,0.5,-2.4", "D_Tail_Gas_01 0,0.3,-2.4");
        World.Bundle("car/anim/car_animctrller", "asset Car_AnimCtrller RuntimeAnimatorController");
        foreach (string fx in new[] { "FX_SpeedupSmall", "FX_Speed_Color", "FX_VentNOS" })
            World.Bundle("effect/" + fx.ToLower(), "asset " + fx + " GameObject", ". 0,0,0 ParticleSystem");
        foreach (string sfx in new[] { "EngineL3", "Turbo_Start", "Turbo_Lasting" })
            World.Bundle("sound/" + sfx.ToLower(), "asset " + sfx + " AudioClip");
        // loop.lua goes under script/game so that require 'game.loop' finds it.
        Directory.CreateDirectory(World.DataDir + "script/game");
        File.WriteAllText(World.DataDir + "script/main.lua", Main);
        File.WriteAllText(World.DataDir + "script/game/loop.lua", Loop);
        LuaScript script = new LuaScript();
        World.StartApp(script);

        // Waits up to 30 frames for main's last print; SpawnDistance prints as a float, PoolCars
        // as an integer.
        Assert.True(Engine.RunUntil(() => World.Logs.Contains("npc\t120.0\t10"), 30));
        int mainFrame = Time.frameCount;
        Assert.Contains("car\tlua-car\ttrue", World.Logs);
        Assert.Contains("missing\tfalse", World.Logs);
        Assert.Equal(120f, NPCCarManager.Instance.SpawnDistance);

        GameCar player = null, car = null;
        // The callback copies car, which is assigned only after the constructor returns, so player
        // stays null until creation completes on a later frame.
        car = new GameCar("Player", new GameCarSetting { DataName = "Car/Player/Car_A" }, GameCar.ControllerType.User, false, null,
            Vector3.zero, Vector3.forward, ar => player = car);
        Assert.True(Engine.RunUntil(() => player != null, 60));
        SpriteList sprites = new GameObject("Hud").AddComponent<SpriteList>();
        sprites.Name = "hud";
        sprites.Sprites = new List<Sprite> { new Sprite { name = "nos" }, new Sprite { name = "coin" } };
        // pushValue puts the component on the Lua stack, and SetGlobal pops it into the global
        // sprites.
        SLua.LuaObject.pushValue(script.LuaState.Handle, sprites);
        script.LuaState.SetGlobal("sprites");
        NPCCarManager.Instance.PlayerCar = player;

        // The wrong argument fails that frame's Update; later frames still tick the car until its
        // effects are in and the Lua callback runs.
        Assert.True(Engine.RunUntil(() => World.Logs.Exists(l => l.StartsWith("fxs\tPlayer\tfalse\t3.0")), 60));
        Assert.Contains("sprites\thud\ttrue\tnil", World.Logs);
        // Argument 1 of player:CreateFXs is the car itself, so 42 is argument 2; started is
        // already true, so the failing call is not repeated.
        Assert.Contains("Error: game.loop:15: argument 2: function expected, got number", World.Logs);
        script.LuaState.GetGlobal("frames");
        // Update adds to frames before it can fail, so every frame from mainFrame to now, both
        // ends and the failing one included, is counted.
        Assert.Equal(Time.frameCount - mainFrame + 1, script.LuaState.ToInteger(-1));
        // Clears the static singleton so the next test gets a new NPCCarManager.
        typeof(NPCCarManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
