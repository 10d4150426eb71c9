using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    static void Key(KeyCode key, int frames)
    {
        Input.PressKey(key);
        World.Frames(1);
        Input.ReleaseKey(key);
        World.Frames(frames);
    }

    [Fact]
    public void ThePlayerDrivesAlongTheRacewayChangesLaneOnKeysAndFiresNOS()
    {
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        GameCar ai = RaceFixture.Car(GameCar.ControllerType.AI3, 3, -20, false, 150);
        player.CurNOS.FillNOSTime = 1;
        World.Frames(30);

        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Assert.InRange(player.Info.Status.Mileage, 20, 60);
        Assert.Equal(Vector3.zero, player.CarObj.CarRootObj.position);
        float speed = player.Info.Status.Speed;
        Assert.InRange(speed, 80, 120);
        Assert.Equal(1f + (speed - 100) / 40, player.GCAudio._engineSource.pitch, 3);

        Key(KeyCode.D, 1);
        Assert.Equal("CarChangeLaneState", player.StateMgr.CurStateId);
        World.Frames(20);
        Assert.Equal(2, player.Info.Status.LaneIndex);
        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Key(KeyCode.A, 20);
        Assert.Equal(1, player.Info.Status.LaneIndex);

        Key(KeyCode.W, 1);
        Assert.True(player.CurNOS.IsPlaying);
        Assert.True(player.GCAudio._turboLasting.isPlaying);
        Assert.Equal(1, ai.Info.Status.LaneIndex);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void TrafficFillsItsPoolsSpawnsBothWaysAndRecyclesCarsThatFallBehind()
    {
        RaceFixture.Track();
        NPCCarManager npcs = NPCCarManager.Instance;
        npcs.PoolCars = 6;
        npcs.NpcAIPercentage = 0;
        npcs.PoolExtCars = 0;
        npcs.NpcExtPercentages.AddRange(new[] { 0.5f, 0.5f });
        npcs.NpcDoublePercentage = 0;
        npcs.NpcExtProb = 0;
        npcs.SpawnSetting.OneWay = false;
        List<string> none = new List<string>(), names = new List<string> { "Car_B" };
        bool ready = false;
        npcs.Init(RaceFixture.Setting(null, "NpcCar"), names, names, none, none, none, () => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 300));
        Assert.Equal(6, npcs.NpcRoot.childCount);

        RuleManager.Instance.Init();
        GameCar player = RaceFixture.Player(2, 20, 50);
        npcs.Start();
        World.Frames(3);
        List<GameCar> ahead = Started(player);
        List<GameCar> reverse = ahead.FindAll(c => c.Info.Status.Reverse);
        Assert.Equal(new float[] { 100, 150 }, ahead.FindAll(c => !c.Info.Status.Reverse).ConvertAll(c => (float)System.Math.Round(player.RequestDistance(c) / 10) * 10));
        Assert.All(ahead, c => Assert.Equal(c.Info.Status.Reverse, c.Info.Status.LaneIndex < 2));
        Assert.Equal(new float[] { 100, 200 }, reverse.ConvertAll(c => (float)System.Math.Round(player.RequestDistance(c) / 10) * 10));

        GameCar first = reverse[0];
        npcs.Pause();
        Assert.True(Engine.RunUntil(() => player.RequestDistance(first) < -npcs.DestroyDistance - 5, 300));
        Assert.True(first.IsStart);
        npcs.Continue();
        World.Frames(3);
        Assert.False(first.IsStart);
        Assert.True(first.CarObj.CarRootObj.position.x > 10000);

        GameCar over = Started(player).Find(c => !c.Info.Status.Reverse);
        npcs.OnCarOver(over);
        Assert.False(over.IsStart);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    static List<GameCar> Started(GameCar player)
    {
        List<GameCar> cars = GameCarManager.Instance.GetCarList().ConvertAll(GameCarManager.Instance.GetCar).FindAll(c => c.IsStart && c != player);
        cars.Sort((a, b) => player.RequestDistance(a).CompareTo(player.RequestDistance(b)));
        return cars;
    }
}
