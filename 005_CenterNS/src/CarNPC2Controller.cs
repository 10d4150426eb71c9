/*
 * Drives a traffic car that turns on a signal and then changes lane once, as the player comes
 * within a distance derived from the two cars' top speeds. Each frame it forces full throttle,
 * clears any speed cap and drops a positive SpeedMin to 0. On two-way roads only cars in lanes 2
 * and 3 act. The turn light is chosen once at 1.5 times the trigger distance, and the lane change
 * is entered once at the trigger distance itself.
 */
using System;
using UnityEngine;
 
/// <summary>交通车</summary>
public class CarNPC2Controller : CarController
{
    /// <summary>
    /// This is set once the turn light has been chosen, so Direction and the light are picked only
    /// once.
    /// </summary>
    public bool _isopenLight = false;

    /// <summary>构造函数</summary>
    public CarNPC2Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.NPC3;

        CanEnterReverseLane = false;    // 禁止换道逆行
        ChangeLaneCD = 2;   // 换道CD = 2s

        NpcAIChangeLaneTime = NPCCarManager.Instance.SpawnSetting.NpcAIChangeLaneTime;
    }

    public override void Update()
    {
        if (_playerCar == null || _car.StateMgr.PunishTime > 0) return;         // 被击中后的惩罚时间为0（NPC还没创建）

        if (NPCCarManager.Instance.SpawnSetting.OneWay == false)
        {
            // On two-way roads, lanes 0 and 1 skip the whole update, including base.Update.
            if (_car.Info.Status.LaneIndex < 2) return;
        }  

            // On the first acting frame _isHitMe latches true and _isopenLight is cleared. Later
            // frames skip this step.
            if (!_isHitMe)
            {
                _isHitMe = true;
                _isopenLight = false;
            }

            if (_car.Info.Setting.Attr.SpeedMin > 0) _car.Info.Setting.Attr.SpeedMin = 0;

            _car.Info.RigInput.Motor = 1.0f;
            _car.Info.RigInput.Brake = 0;
            _car.Info.Status.InfiniteLimit = false;

            // 玩家进入换道距离的1.5倍就打开换道灯
            float dist = _car.RequestDistance(GameCarManager.PlayerCarGUID);
            // The trigger distance is the top-speed gap in m/s times NpcAIChangeLaneTime. Example:
            // 300 vs 120 km/h gives 50 m/s, and with 2 s that is 100. The light comes on once dist
            // exceeds -150, and the change starts once it exceeds -100.
            float playerMinSpeed = (_playerCar.Info.Setting.Attr.SpeedMax - _car.Info.Setting.Attr.SpeedMax) / 3.6f * NpcAIChangeLaneTime;

            // When the trigger distance is positive, this wider threshold is crossed first, so
            // Direction is already set when the lane change below begins.
            if (dist > -(playerMinSpeed * 1.5f) && _isopenLight == false)
            {
                if (_car.Info.Status.LaneIndex == 0)
                {
                    _car.StateMgr.Direction = 1;
                    _car.ToggleRightTurnLight(true);
                    _car.ToggleLeftTurnLight(false);
                }
                else if (_car.Info.Status.LaneIndex == 3)
                {
                    _car.StateMgr.Direction = -1;
                    _car.ToggleRightTurnLight(false);
                    _car.ToggleLeftTurnLight(true);
                }
                else if(NPCCarManager.Instance.SpawnSetting.OneWay == false)
                {
                    // On a two-way road only lane 2 reaches this branch, and it turns right.
                    _car.StateMgr.Direction = 1;
                    _car.ToggleRightTurnLight(true);
                    _car.ToggleLeftTurnLight(false);
                }
                else
                {
                    // The integer Random.Range(-1, 1) returns -1 or 0, so left and right are
                    // equally likely.
                    if (UnityEngine.Random.Range(-1, 1) < 0)
                    {
                        _car.StateMgr.Direction = -1;
                        _car.ToggleLeftTurnLight(true);
                        _car.ToggleRightTurnLight(false);
                    }
                    else
                    {
                        _car.StateMgr.Direction = 1;
                        _car.ToggleLeftTurnLight(false);
                        _car.ToggleRightTurnLight(true);
                    }
                }

                _isopenLight = true;
            }

            // 玩家进入这个距离，NPC开始换道
            if (dist > -playerMinSpeed && _isChangeLine == false)
            {
                _car.StateMgr.CurChangeLaneStatus.Continuous = false;
                _car.StateMgr.CurChangeLaneStatus.Passivity = false;
                _car.StateMgr.ChangeState("CarChangeLaneState");
                _isChangeLine = true;
            }

        base.Update();
    }
}
