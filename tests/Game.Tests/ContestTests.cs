/*
 * Tests for races and chases run by CSCompeteManager, driven frame by frame on a fixture track.
 * Start builds the track and player, then clears the static _results and _added records. It then
 * calls Init on the manager, points the manager's add and result handlers at those records, and
 * adds a per-frame tick that calls the manager's Update. Each test adds contests, runs frames with
 * Engine.RunUntil until enough results have come in, then checks who won and what was removed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ContestTests
{
    /// <summary>
    /// Contest id to win flag, written by the result handler. It is static and so shared across
    /// tests, and a repeated id overwrites its earlier entry.
    /// </summary>
    static Dictionary<int, bool> _results = new Dictionary<int, bool>();
    /// <summary>
    /// Contest ids in the order the add handler reported them; the first test checks that this
    /// order is 1, 2.
    /// </summary>
    static List<int> _added = new List<int>();

    /// <summary>
    /// Every test calls this first. The handlers are assigned after Init, and the records are
    /// cleared before any contest can report into them.
    /// </summary>
    static GameCar Start()
    {
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        _results.Clear(); _added.Clear();
        CSCompeteManager.Instance.Init();
        CSCompeteManager.Instance.CSCompeteAddHander = (id, type) => _added.Add(id);
        CSCompeteManager.Instance.CSCompeteResultHander = (id, win) => _results[id] = win;
        // In these tests, this tick is the only caller of the manager's Update, so without it no
        // contest would ever progress or report a result.
        GameApp.Instance.gameObject.AddComponent<ScriptCalls>().Tick = () => CSCompeteManager.Instance.Update();
        return player;
    }

    /// <summary>
    /// Makes a fixture car with the given controller, lane, distance and speed, then sets
    /// IsControlled on it before it is handed to a contest.
    /// </summary>
    static GameCar Match(GameCar.ControllerType type, int lane, float distance, float speed)
    {
        GameCar car = RaceFixture.Car(type, lane, distance, false, speed);
        car.IsControlled = true;
        return car;
    }

    [Fact]
    public void ADistanceContestIsWonByPullingAheadAndLostByFallingBehind()
    {
        Start();
        // Contest 1 gets a car at speed 40 and contest 2 gets one at 150. The asserts expect
        // contest 1 to report a win and contest 2 a loss.
        CSCompeteManager.Instance.Add(new CSCompeteAI1(1, CSCompeteManager.CSCompeteType.AI1, Match(GameCar.ControllerType.AI1, 0, 5, 40), 0, 10, 30));
        GameCar fast = Match(GameCar.ControllerType.AI1, 3, 5, 150);
        CSCompeteManager.Instance.Add(new CSCompeteAI1(2, CSCompeteManager.CSCompeteType.AI1, fast, 0, 10, 5));

        // RunUntil gives up after 600 steps, and the test then fails with the message.
        Assert.True(Engine.RunUntil(() => _results.Count == 2, 600), "a distance contest never ended");
        Assert.Equal(new[] { 1, 2 }, _added.ToArray());
        Assert.True(_results[1]);
        Assert.False(_results[2]);
        Assert.Null(CSCompeteManager.Instance.Get(1));
        Assert.Null(CSCompeteManager.Instance.Get(2));
        // Ending the lost contest also takes its car out of GameCarManager, not just the contest
        // out of the manager.
        Assert.Null(GameCarManager.Instance.GetCar(fast.GUID));

        // A later contest may take an id used before.
        CSCompeteManager.Instance.Add(new CSCompeteAI1(1, CSCompeteManager.CSCompeteType.AI1, Match(GameCar.ControllerType.AI1, 0, 5, 40), 0, 10, 30));
        // One frame after the Add, contest id 1 resolves again, so an ended contest's id can be
        // reused.
        World.Frames(1);
        Assert.NotNull(CSCompeteManager.Instance.Get(1));
    }

    [Fact]
    public void CheckpointContestsGoToWhoeverReachesTheCheckpointFirstAndTheChaseIsWonThere()
    {
        GameCar player = Start();
        RacewayObject raceway;
        float mileage;
        // Looks up the raceway and the mileage 70 ahead of the player, where the gate goes.
        player.RequestRaceway(70, out raceway, out mileage);
        GameObject gate = Utility.Instance.CreateGameObject(raceway.transform, "Gate_checkpoint");
        gate.transform.position = raceway.GetPoint(1, mileage).Position;
        // The box is 9 wide and sits on lane 1's point, which per the comment above reaches lanes
        // 0 to 2 but not lane 3.
        gate.AddComponent<BoxCollider>().size = new Vector3(9, 3, 1);
        gate.layer = LayerMask.NameToLayer("MarkPoint");

        // Lanes 0 to 2 pass the gate; the slow rival in lane 3 never does. Time stands still while the cars load.
        List<GameCar> cars = new List<GameCar>();
        Time.timeScale = 0;
        // Each array holds the PVP2 lane, the distance, the speed and the PVP lane. The first set
        // places the slow cars at 5 or 15 with speed 40, and the second places the fast cars at 30
        // or 40 with speed 150.
        foreach (float[] car in new[] { new float[] { 3, 5, 40, 2 }, new float[] { 2, 30, 150, 0 } })
        {
            cars.Add(Match(GameCar.ControllerType.AI2, 0, car[1], car[2]));
            cars.Add(Match(GameCar.ControllerType.PVP, (int)car[3], car[1] + 10, car[2]));
            cars.Add(Match(GameCar.ControllerType.PVP2, (int)car[0], car[1], car[2]));
        }
        cars.Add(Match(GameCar.ControllerType.AI3, 2, -12, 150));
        Time.timeScale = 1;
        // Runs twice, with i = 0 and i = 3, so ids 1 to 3 bind the slow cars and ids 4 to 6 bind
        // the fast ones, in the order AI2, PVP, PVP2.
        for (int i = 0; i < 6; i += 3)
        {
            CSCompeteManager.Instance.Add(new CSCompeteAI2(i + 1, CSCompeteManager.CSCompeteType.AI2, cars[i], 0, 0, 0));
            CSCompeteManager.Instance.Add(new CSCompetePVP(i + 2, CSCompeteManager.CSCompeteType.PVP, cars[i + 1], 0, 0, 0));
            CSCompeteManager.Instance.Add(new CSCompetePVP2(i + 3, CSCompeteManager.CSCompeteType.PVP2, cars[i + 2], 0, 0, 0));
        }
        // The chaser behind the player, at -12 with speed 150, is given the last argument 1.
        CSCompeteManager.Instance.Add(new CSCompeteAI3(7, CSCompeteManager.CSCompeteType.AI3, cars[6], 0, 0, 1));

        Assert.True(Engine.RunUntil(() => _results.Count == 7, 600), "a checkpoint contest never ended");
        // Every slow-car contest (ids 1 to 3) is expected to win, every fast-car contest (4 to 6)
        // to lose, and the chase (7) to win.
        Assert.Equal(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 4, false }, { 5, false }, { 6, false }, { 7, true } }, _results);
        Assert.Null(CSCompeteManager.Instance.Get(1));
        // cars[5] is the fast PVP2 car of contest 6. After its contest ends, its controller has
        // switched to NPC1.
        Assert.Equal(GameCar.ControllerType.NPC1, cars[5].CurCtrllerType);
        Assert.Null(CSCompeteManager.Instance.Get(7));
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void AChaserThatCapturesThePlayerFallsBack()
    {
        Start();
        GameCar chaser = Match(GameCar.ControllerType.AI3, 1, -6, 150);
        CSCompeteManager.Instance.Add(new CSCompeteAI3(1, CSCompeteManager.CSCompeteType.AI3, chaser, 0, 0, 1));
        World.Frames(1);
        // After one frame, the chaser still has its starting top speed of 150.
        Assert.Equal(150f, chaser.Info.Setting.Attr.SpeedMax);

        Assert.True(Engine.RunUntil(() => World.Logs.Exists(l => l.Contains("Player Failed")), 300), "the chaser never captured the player");
        World.Frames(5);
        // Five frames after the "Player Failed" log, the chaser's top speed has dropped by 10, to
        // 140.
        Assert.Equal(140f, chaser.Info.Setting.Attr.SpeedMax);
    }
}
