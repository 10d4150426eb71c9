/*
 * Runs a checkpoint race against a car that starts at once, with no gap or limit-mode phase. On
 * the first frame with a controller, it clears the infinite limit, fires the add event and sets
 * _start. The first car to set its checkpoint flag while the other car's flag is clear decides the
 * result. When the contest ends, the match car is not destroyed but handed back to NPC traffic.
 */
using System.Collections.Generic;

using UnityEngine;

public class CSCompetePVP : CSCompete
{
    public CSCompetePVP(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
        : base(id, type, matchCar, startPassPoint, successCondition, failCondition)
    {
    }

    public override void Update()
    {
        if (MatchCar == null || MatchCar.GetCurController() == null)
        {
            return;
        }
        if (!_start)
        {
            MatchCar.Info.Status.InfiniteLimit = false;
            MatchCar.Info.Status.InfiniteLimitSpeed = 0;

            if (CSCompeteManager.Instance.CSCompeteAddHander != null)
            {
                CSCompeteManager.Instance.CSCompeteAddHander(ID, CType);
            }
            _start = true;
        }

        if (_start && PlayerCar.IsStart && MatchCar.IsStart)
        {

        }
    }

    public override void RemoveMatchCar()
    {
        if (MatchCar == null)
        {
            return;
        }

        // The car is switched to the NPC1 controller, and its top speed, invincibility and
        // infinite limit are reset to traffic values before NPCCarManager takes it, so it drives
        // on as ordinary traffic.
        MatchCar.Enter(GameCar.ControllerType.NPC1);
        MatchCar.Info.Setting.Attr.SpeedMax = NPCCarManager.Instance.SpawnSetting.NpcTrafficSpeedMax;
        MatchCar.Info.Status.AttrBuff.Invincible = false;
        MatchCar.Info.Status.InfiniteLimit = false;
        NPCCarManager.Instance.AddNPC(MatchCar, true);
    }

    protected override void OnPlayerArriveCP()
    {
        if (!_start || _shutDown)
        {
            return;
        }

        if (_playerArriveCP && !_matchArriveCP)
        {
            _shutDown = true;
            Debug.Log("CSCompete ID : " + ID + "\t Player Victory !");
            RemoveMatchCar();
            CSCompeteManager.Instance.Remove(ID);
            if (CSCompeteManager.Instance.CSCompeteResultHander != null)
            {
                CSCompeteManager.Instance.CSCompeteResultHander(ID, true);
            }
        }
    }

    protected override void OnMatchArriveCP()
    {
        if (!_start || _shutDown)
        {
            return;
        }

        // Only the first arrival counts; once the player has arrived, this branch cannot fire.
        if (!_playerArriveCP && _matchArriveCP)
        {
            _shutDown = true;
            Debug.Log("CSCompete ID : " + ID + "\t Player Failed !");
            RemoveMatchCar();
            CSCompeteManager.Instance.Remove(ID);
            if (CSCompeteManager.Instance.CSCompeteResultHander != null)
            {
                CSCompeteManager.Instance.CSCompeteResultHander(ID, false);
            }

        }
    }
}
