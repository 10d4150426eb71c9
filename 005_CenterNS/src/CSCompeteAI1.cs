/*
 * Runs a distance contest. Before start, the match car is held in limit mode at 1.6 times the
 * player's top speed and ignores collisions until the player measures it at least 3 away. Then the
 * add event fires, collisions return, and limit mode is switched off on the next frame. After
 * start, the match car's distance to the player is checked every fifth frame: at or above
 * SuccessCondition the player wins, and at or below minus FailCondition the player loses.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSCompeteAI1 : CSCompete
{
    public CSCompeteAI1(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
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

            var dist = PlayerCar.RequestDistance(MatchCar.GUID);
            // This is set again on every pre-start frame, so collisions stay off until the gap
            // opens.
            MatchCar.Info.Status.AttrBuff.IgnoreCol = true;
            if (dist >= 3f)
            {
                MatchCar.Info.Status.AttrBuff.IgnoreCol = false;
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

        if (!_start || _shutDown)
        {
            return;
        }

        // With SuccessCondition 40 and FailCondition 20, a distance of 41 wins, -20 loses and -19
        // keeps the contest going.
        if (Time.frameCount % 5 == 0)
        {
            var dist = MatchCar.RequestDistance(PlayerCar.GUID);
            if (dist >= SuccessCondition)
            {
                Debug.Log("CSCompete ID : " + ID + "\t Player Victory !");
                // Shut down is set before teardown so that no later frame or hook can report a
                // second result.
                _shutDown = true;
                Clearup();
                RemoveMatchCar();
                CSCompeteManager.Instance.Remove(ID);
                if (CSCompeteManager.Instance.CSCompeteResultHander != null)
                {
                    CSCompeteManager.Instance.CSCompeteResultHander(ID, true);
                }
            }
            else if (dist <= FailCondition * -1)
            {
                Debug.Log("CSCompete ID : " + ID + "\t Player Failed !");
                _shutDown = true;
                Clearup();
                RemoveMatchCar();
                CSCompeteManager.Instance.Remove(ID);
                if (CSCompeteManager.Instance.CSCompeteResultHander != null)
                {
                    CSCompeteManager.Instance.CSCompeteResultHander(ID, false);
                }
            }
        }
    }
}
