/*
 * Runs a checkpoint race like AI2 but with a lighter start. The match car is held in limit mode at
 * 1.3 times the player's top speed, with collisions left on, until the player measures it at least
 * 3 away. Then the infinite limit is cleared, the add event fires, and limit mode is switched off
 * on the next frame. The first car to set its checkpoint flag while the other car's flag is clear
 * decides the result, and the match car then rejoins NPC traffic as in CSCompetePVP.
 */
using System.Collections.Generic;

using UnityEngine;

public class CSCompetePVP2 : CSCompete
{
    public CSCompetePVP2(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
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
            if (!MatchCar.GetCurController().LimiteMode)
            {
                // This is applied only when the car is not already in limit mode, so it is set
                // once rather than on every waiting frame.
                MatchCar.GetCurController().ToggleLimiteMode(true, PlayerCar.Info.Setting.Attr.SpeedMax * 1.3f);
            }

            var dist = PlayerCar.RequestDistance(MatchCar.GUID);
            if (dist >= 3f)
            {
                MatchCar.Info.Status.InfiniteLimit = false;
                MatchCar.Info.Status.InfiniteLimitSpeed = 0;
                if (CSCompeteManager.Instance.CSCompeteAddHander != null)
                {
                    CSCompeteManager.Instance.CSCompeteAddHander(ID, CType);
                }

                _start = true;
            }
        }
        else
        {
            if (MatchCar.GetCurController().LimiteMode)
            {
                MatchCar.GetCurController().ToggleLimiteMode(false, 0);
            }
        }
    }

    public override void RemoveMatchCar()
    {
        if (MatchCar == null)
        {
            return;
        }

        // The car is kept and retuned for traffic rather than destroyed as the base class does.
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
            // This is set before teardown so that the match hook returns at its guard if it fires
            // afterwards.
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
