/*
 * Handles the player's own car. Each frame it shows the draft effect while a car ahead is within
 * the same gap CheckChangeLane uses. Outside a hit penalty, it then maps keyboard keys to car
 * triggers before the base Update. The constructor raises SpeedMin to the spawn setting's
 * NpcTrafficSpeedMax.
 */
using System;
using UnityEngine;

/// <summary>用户控制</summary>
public class CarUserController : CarController
{
    /// <summary>构造函数</summary>
    public CarUserController(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.User;

        _car.Info.Setting.Attr.SpeedMin = NPCCarManager.Instance.SpawnSetting.NpcTrafficSpeedMax;
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        // 跟车检测
        GameCar lookCar = _car.RequestFrontCar(_car.Info.Status.LaneIndex, 0);
        // The draft check comes before the PunishTime check, so it runs even during a hit penalty.
        // With no car ahead, the effect is switched off.
        if (lookCar != null) {
            // 速度差*反应时间 + 车身 除以3

            float carLen = Mathf.Max(lookCar.Info.Status.BodyLength + _car.Info.Status.BodyLength, 15f);
            // This uses the same formula as CheckChangeLane. For example, a 36 km/h gap with
            // Handling 0.5 and short bodies gives (5 + 15) * 0.6 = 12, and the effect shows at or
            // below 12 plus OverTakeDistMin.
            float min = (Mathf.Abs(_car.Info.Status.Speed - lookCar.Info.Status.Speed) / 3.6f * _car.Info.Setting.Attr.Handling + carLen) * 0.6f;
            float dist = _car.RequestDistance(lookCar.GUID);
            
            if (dist <= min + GameCarManager.OverTakeDistMin)   // 距离小于最小距离 
            {
                _car.ToggleFxDraft(true);
            }
            else {
                _car.ToggleFxDraft(false);
            }
        }
        else {
            _car.ToggleFxDraft(false);
        }

        // During a penalty the keyboard and base.Update are both skipped. Keys are read only in
        // the Windows editor and player and in the macOS editor. Left and right share one else-if
        // chain, so at most one of those four key events is handled per frame.
        if (_car.StateMgr.PunishTime > 0) return;                         // 被击中后的惩罚时间为0

        /********************************************************************/
        /*** 键盘
        /********************************************************************/ 
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor) {    // 电脑上的作用
            // 加速   w 或 ↑
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) { _car.TriggerNOS(); }

            // 向左变道    a 或 ←
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) { _car.TriggerLeft(true); }
            else if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow)) { _car.TriggerLeft(false); }

            // 向右变道    d 或 →
            else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) { _car.TriggerRight(true); }
            else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow)) { _car.TriggerRight(false); }
        }

        base.Update();
    }
}
