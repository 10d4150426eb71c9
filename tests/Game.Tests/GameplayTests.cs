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
}
