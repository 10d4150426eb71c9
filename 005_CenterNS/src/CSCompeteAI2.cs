/*
 * Runs a checkpoint race. The start phase matches AI1: limit mode at 1.6 times the player's top
 * speed, with collisions off until the gap reaches 3. Update never ends the contest; the result
 * comes from the arrival hooks instead. The first car whose checkpoint flag is set while the other
 * car's flag is clear decides the winner, and either ending removes the match car, unregisters the
 * contest and reports the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSCompeteAI2 : CSCompete
{
    public CSCompeteAI2(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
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
                MatchCar.GetCurController().ToggleLimiteMode(true, PlayerCar.Info.Setting.Attr.SpeedMax * 1.6f);
            }

            MatchCar.Info.Status.AttrBuff.IgnoreCol = true;
            var dist = PlayerCar.RequestDistance(MatchCar.GUID);
            if (dist >= 3f)
            {
                MatchCar.Info.Status.InfiniteLimit = false;
                MatchCar.Info.Status.InfiniteLimitSpeed = 0;
                MatchCar.Info.Status.AttrBuff.IgnoreCol = false;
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

    protected override void OnPlayerArriveCP()
    {
        // The base handler has already set the flag even when this returns, and the flag stays set
        // afterwards.
        if (!_start || _shutDown)
        {
            return;
        }

        if (_playerArriveCP && !_matchArriveCP)
        {
            // This is set first so that a later match arrival in the same contest returns at the
            // guard.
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

        // This requires that the player has not already arrived, so only the first car to reach a
        // checkpoint decides the result.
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
