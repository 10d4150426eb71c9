/*
 * Runs a chase in which the match car hunts the player. CaptureTime grows while the two cars are
 * within CaptureDist and shrinks otherwise. At FailCondition a ram begins in which the chaser's
 * top speed is lifted and its speed is set to 1.4 times the player's. Another 0.4 seconds later a
 * capture is counted, which lowers the chaser's later top speed by 10, and the timer restarts
 * without ending the contest. The player wins by hitting a checkpoint while CaptureTime is below
 * FailCondition.
 */
using System.Collections.Generic;

using UnityEngine;

public class CSCompeteAI3 : CSCompete
{
    public float CaptureDist = 10f;

    private float _CaptureSqrtDist = 0f;
    private float _AISpeedMax = 0;
    private int _CaptureIndex = 0;

    public CSCompeteAI3(int id, CSCompeteManager.CSCompeteType type, GameCar matchCar, int startPassPoint, int successCondition, int failCondition)
        : base(id, type, matchCar, startPassPoint, successCondition, failCondition)
    {
        // The distance is squared once so Update can compare it against sqrMagnitude without a
        // square root. With the default of 10 this gives 100, and later changes to CaptureDist
        // have no effect.
        _CaptureSqrtDist = CaptureDist * CaptureDist;
        var light = MatchCar.CarObj.DataObj.Find("D_Light_TOP/FX_AlarmLight");
        if (light != null)
        {
            light.gameObject.SetActive(true);
        }
    }

    public override void Update()
    {
        if (MatchCar == null || MatchCar.GetCurController() == null)
        {
            return;
        }

        // The chase starts on the first frame there is a controller, as in CSCompetePVP, and fires
        // the add event once.
        if (!_start)
        {
            if (CSCompeteManager.Instance.CSCompeteAddHander != null)
            {
                CSCompeteManager.Instance.CSCompeteAddHander(ID, CType);
            }
            _start = true;
        }

        if (_shutDown)
        {
            return;
        }

        var dist = (PlayerCar.CarObj.CarRootObj.position - MatchCar.CarObj.CarRootObj.position).sqrMagnitude;

        if (CaptureTime >= FailCondition)
        {
            // The original top speed is saved only on the first ram frame, before _isHitMe is set,
            // so 999 is never the value saved.
            if (!MatchCar.GetCurController()._isHitMe)
            {
                _AISpeedMax = MatchCar.Info.Setting.Attr.SpeedMax;
                MatchCar.Info.Setting.Attr.SpeedMax = 999;
            }

            MatchCar.Info.Status.Speed = PlayerCar.Info.Status.Speed * 1.4f;
            MatchCar.GetCurController()._isHitMe = true;
            CaptureTime += Time.deltaTime;
        }
        else if (dist <= _CaptureSqrtDist)
        {
            CaptureTime += Time.deltaTime;
        }
        else
        {
            CaptureTime -= Time.deltaTime;
        }

        // With FailCondition 3, the ram starts after 3 seconds near the player and the capture
        // lands at 3.4 seconds. The result handler is not called.
        if (CaptureTime - 0.4f >= FailCondition)
        {
            _CaptureIndex++;
            Debug.Log("CSCompete ID : " + ID + "\t Player Failed !");
            MatchCar.Info.Setting.Attr.SpeedMax = _AISpeedMax - 10;
            MatchCar.GetCurController()._isHitMe = false;
            CaptureTime = 0;
        }
        else if (CaptureTime <= 0)
        {
            // The clamp stops time spent far away from banking a negative value that would delay
            // the next ram.
            CaptureTime = 0;
        }

        // Outside the ram, the chaser's top speed tracks the player's plus 10 per checkpoint and
        // less 10 per capture, capped near 1.2 times the player's. With player 100 and 3
        // checkpoints, 130 becomes 119.
        if (!MatchCar.GetCurController()._isHitMe)
        {
            MatchCar.Info.Setting.Attr.SpeedMax = PlayerCar.Info.Setting.Attr.SpeedMax + PlayerCar.Info.Status.CheckPoint* 10 - _CaptureIndex * 10;
            if (MatchCar.Info.Setting.Attr.SpeedMax > PlayerCar.Info.Setting.Attr.SpeedMax * 1.2f)
            {
                MatchCar.Info.Setting.Attr.SpeedMax = PlayerCar.Info.Setting.Attr.SpeedMax*1.19f;
            }
        }
    }

    protected override void OnPlayerArriveCP()
    {
        if (!_start || _shutDown)
        {
            return;
        }

        // Hitting a checkpoint during a ram does not count as a win.
        if (_playerArriveCP && CaptureTime < FailCondition)
        {
            _shutDown = true;
            Debug.Log("CSCompete ID : " + ID + "\t Player Victory !");
            RemoveMatchCar();
            var light = MatchCar.CarObj.DataObj.Find("D_Light_TOP/FX_AlarmLight");
            if (light != null)
            {
                light.gameObject.SetActive(false);
            }
            CSCompeteManager.Instance.Remove(ID);
            if (CSCompeteManager.Instance.CSCompeteResultHander != null)
            {
                CSCompeteManager.Instance.CSCompeteResultHander(ID, true);
            }
        }
    }
}
