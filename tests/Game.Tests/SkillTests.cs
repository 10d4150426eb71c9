/*
 * Tests the car's NOS and its skills, and a reset that comes before loading finishes. Player
 * builds the track and, unless bare is set, adds door, steering-wheel and seat nodes to the car's
 * text asset. It also writes the effect bundles, where Skill03's holds a ReplaceMaterial node with
 * the Ghost material that the test expects on the Door while the skill runs. Trigger sets the
 * skill id and the TriggerSkill input, then runs one frame so the input is read. The tests then
 * step frames and check IsPlaying, cooldown and the AttrBuff values the skills add and remove.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SkillTests
{
    /// <summary>The player's car (unless bare, with a door, steering wheel and seats), and the skills' effects (Skill03's holds its ghost material).</summary>
    static GameCar Player(bool bare = false)
    {
        RaceFixture.Track();
        // The nodes are added to the car's asset file before the player is created from it; bare
        // leaves them out, so a skill must cope with a car that has none.
        if (!bare)
            File.AppendAllText(World.DataDir + "asset/car/car_a", "\nDoor 0,0.5,0 MeshRenderer{material=Door}\nSteering 0,0.5,0 MeshRenderer{material=Steer}\nD_Seat_FL -0.4,0.5,0\nD_Seat_FR 0.4,0.5,0");
        // Each effect bundle has a root and a Mesh child with a Buff material and a particle
        // system.
        foreach (string fx in new[] { "FX_CarBuff", "FX_Skill01_Left", "FX_Skill01_Right", "FX_Skill02" })
            World.Bundle("effect/" + fx.ToLower(), "asset " + fx + " GameObject", ". 0,0,0", "Mesh 0,0,0 MeshRenderer{material=Buff} ParticleSystem");
        World.Bundle("effect/fx_skill03", "asset FX_Skill03 GameObject", ". 0,0,0 ParticleSystem", "ReplaceMaterial 0,0,0 MeshRenderer{material=Ghost}");
        return RaceFixture.Player();
    }

    static void Trigger(GameCar car, string skillId)
    {
        car.Info.Setting.Attr.SkillID = skillId;
        car.Info.RigInput.TriggerSkill = true;
        // One frame per trigger, so triggering three skills in a row takes three frames.
        World.Frames(1);
    }

    [Fact]
    public void NOSChargesThenBoostsByComboLevelUntilItEnds()
    {
        GameCar player = Player();
        // A short charge time and a combo of 2; after 20 frames TriggerNOS must still not start
        // the boost.
        player.CurNOS.FillNOSTime = 1;
        player.Info.Status.CurCombo = 2;
        World.Frames(20);
        player.TriggerNOS();
        World.Frames(1);
        Assert.False(player.CurNOS.IsPlaying);

        World.Frames(30);
        // After 30 more frames the expected PlayDeltaTime is 3, and the boost now starts at level
        // 2 with the speed and acceleration buffs written as the products the test expects.
        Assert.Equal(3f, player.CurNOS.PlayDeltaTime);
        player.TriggerNOS();
        World.Frames(1);
        Assert.True(player.CurNOS.IsPlaying);
        Assert.Equal(2, player.CurrentNOSLevel);
        Assert.Equal(150 * 0.25f, player.Info.Status.AttrBuff.SpeedMaxAddtion);
        Assert.Equal(30 * 1.5f, player.Info.Status.AttrBuff.AccelerationAddtion);
        // After 95 frames the boost has ended, its speed buff is back to 0, and PlayDeltaTime is
        // small but above 0.
        World.Frames(95);
        Assert.False(player.CurNOS.IsPlaying);
        Assert.Equal(0f, player.Info.Status.AttrBuff.SpeedMaxAddtion);
        Assert.InRange(player.CurNOS.PlayDeltaTime, 0.01f, 0.5f);
    }

    [Fact]
    public void EachSkillStartsOnTheTriggerRunsItsTimeCoolsDownAndStartsAgain()
    {
        GameCar player = Player();
        // Each skill is registered under its ID and then switched on; the 5 frames let them start
        // before the first trigger.
        player.SkillMgr.AddSkill(Skill01.ID, new Skill01(player));
        player.SkillMgr.AddSkill(Skill02.ID, new Skill02(player));
        player.SkillMgr.AddSkill(Skill03.ID, new Skill03(player));
        foreach (string id in new[] { Skill01.ID, Skill02.ID, Skill03.ID })
            player.SkillMgr.ToggleSkill(id, true);
        World.Frames(5);
        Skill s1 = player.SkillMgr.GetSkill(Skill01.ID), s3 = player.SkillMgr.GetSkill(Skill03.ID);
        // A trigger 5 frames after switching on does not start Skill01; after 92 more frames the
        // same trigger does.
        Trigger(player, Skill01.ID);
        Assert.False(s1.IsPlaying);
        World.Frames(92);

        Trigger(player, Skill01.ID);
        Trigger(player, Skill02.ID);
        Trigger(player, Skill03.ID);
        Assert.True(s1.IsPlaying);
        Assert.True(player.SkillMgr.GetSkill(Skill02.ID).IsPlaying);
        // The handling buff while Skill01 and Skill02 both run, compared to 3 decimals.
        Assert.Equal(0.167f - 0.5f, player.Info.Status.AttrBuff.HandlingAddtion, 3);
        // Skill03 sets IgnoreCol and puts the Ghost material on the Door.
        Assert.True(player.Info.Status.AttrBuff.IgnoreCol);
        Assert.Equal("Ghost", player.CarObj.DataObj.Find("Door").GetComponent<MeshRenderer>().material.name);

        // After 152 frames the skills have ended and their buffs and the Door material are undone,
        // and Skill01 is cooling down.
        World.Frames(152);
        Assert.False(s1.IsPlaying);
        Assert.False(s3.IsPlaying);
        Assert.Equal(0f, player.Info.Status.AttrBuff.HandlingAddtion);
        Assert.False(player.Info.Status.AttrBuff.IgnoreCol);
        Assert.Equal("Door", player.CarObj.DataObj.Find("Door").GetComponent<MeshRenderer>().material.name);
        Assert.True(s1.IsCDing);

        // 92 frames of cooldown later, Skill01 and Skill03 start again.
        World.Frames(92);
        Trigger(player, Skill01.ID);
        Trigger(player, Skill03.ID);
        Assert.True(s1.IsPlaying);
        Assert.True(s3.IsPlaying);

        // Stopped early, a skill ends as its run does.
        player.SkillMgr.StopSkill(Skill01.ID);
        player.SkillMgr.StopSkill(Skill03.ID);
        // StopSkill switches the skill off as well as stopping it, and must undo the same buffs
        // and material as a natural end without logging an exception or a "not find" message.
        Assert.False(s1.IsOn || s3.IsOn);
        Assert.Equal(0f, player.Info.Status.AttrBuff.HandlingAddtion);
        Assert.False(player.Info.Status.AttrBuff.IgnoreCol);
        Assert.Equal("Door", player.CarObj.DataObj.Find("Door").GetComponent<MeshRenderer>().material.name);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception") || l.Contains("not find")));
    }

    [Fact]
    public void TheGhostSkillRunsOnACarWithNoDoorSteeringOrSeats()
    {
        // The bare car has no Door, steering wheel or seats, yet Skill03 must still set and clear
        // IgnoreCol without an exception.
        GameCar player = Player(true);
        player.SkillMgr.AddSkill(Skill03.ID, new Skill03(player));
        player.SkillMgr.ToggleSkill(Skill03.ID, true);
        World.Frames(97);
        Trigger(player, Skill03.ID);
        Assert.True(player.Info.Status.AttrBuff.IgnoreCol);
        player.SkillMgr.StopSkill(Skill03.ID);
        Assert.False(player.Info.Status.AttrBuff.IgnoreCol);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void AResetBeforeTheNOSEffectHasLoadedCompletes()
    {
        RaceFixture.Track();
        bool created = false;
        // The car is created directly through GameCarManager, and the callback sets created once
        // it is ready.
        GameCarManager.Instance.CreateCar(GameCarManager.PlayerCarGUID, RaceFixture.Setting("Car/Car_A", "Car"), GameCar.ControllerType.User, false,
            GameObject.Find("GameApp/DP_Area").transform, Vector3.zero, Vector3.forward, ar => created = true);
        Assert.True(Engine.RunUntil(() => created, 100));
        GameCar car = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        car.CStatus.Overtakes = 3;
        // Reset runs right after creation; Overtakes must still go from 3 back to 0.
        car.Reset();
        Assert.Equal(0, car.CStatus.Overtakes);
    }
}
