/*
 * Applies a car's track rules from its raycast events: roadblock hits, hits on other cars, and
 * named marker colliders that switch invincibility, load scene settings, steer drift phases and
 * collect coins. The constructor subscribes two handlers to the car's EventListener. Roadblock and
 * marker handling stay off until CheckIfCanStart finds the car on its lane's sample point.
 * Car-to-car hits are not resolved here; each distinct car hit is passed to RuleManager together
 * with this car. Drift markers set drive state, IsReadyForPerfect and motor and brake input,
 * entering CarDriftState and returning to CarRunState.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarRule
{
    /// <summary>
    /// 撞车惩罚时间
    /// </summary>
    public float PlayerCrashLimitDuration = 0.1f;
    /// <summary>
    /// 追尾时速度矫正
    /// </summary>
    public float RearEndSpeedRadio = 0.6f;
    /// <summary>
    /// 撞头矫正
    /// </summary>
    public float HeadOnSpeedRadio = 0.3f;//对撞情况

    /// <summary>
    /// 是否已经开始（进入地板路径）
    /// </summary>
    public bool Start = false;


    GameCar _car = null;

	public CarRule (GameCar car)
    {
        // Every rule below reads and writes this car's Info.Status, StateMgr and RigInput.
        _car = car;

        _car.EventListener.RaycastHitHander += OnRaycastHit;
        _car.EventListener.RaycastHitCarHander += OnRaycastHitCar;

        // While this is false, OnRaycastHit returns at once, so roadblocks and markers hit before
        // the car reaches its lane have no effect; car-to-car hits are not gated by it.
        Start = false;

        // The pool is made only when a coin star effect is configured; the coin branch of
        // OnArriveMarkPoint takes its effect from this same "Effect/" path.
        if (!string.IsNullOrEmpty(_car.Info.Setting.FX.CoinStar))
        {
            PoolManager.CreatePool("Effect/" + _car.Info.Setting.FX.CoinStar, 5, () => { });
        }
	}

    float lastCheckPointMileage = 0;//上一个碰撞检查点的里程
    /// <summary>
    /// Sets Start once the car root is within the square root of 2 (about 1.41 units) of the sample
    /// point at its lane and mileage, compared as squared distance; nothing here sets it back to
    /// false, and with no current raceway it does nothing.
    /// </summary>
    public void CheckIfCanStart()
    {
        if (_car.Info.Status.CurRacewayObj == null) return;
        SamplePoint point = _car.Info.Status.CurRacewayObj.GetPoint(_car.Info.Status.LaneIndex, _car.Info.Status.CurRacewayMileage);
        if (point != null && (_car.CarObj.CarRootObj.position - point.Position).sqrMagnitude < 2)
            Start = true;
    }


    #region 回调
    /// <summary>
    /// 响应区域挡路板
    /// </summary>
    private void OnRaycastHit(RaycastHit hit)
    {
        if (!Start) return;

        Collider col = hit.collider;
        // Names starting with "Roadbock" mark breakable blocks; the hit box collider is disabled
        // first so later rays no longer report this block.
        if (col.name.StartsWith("Roadbock"))
        {
            (hit.transform.gameObject.GetComponent<BoxCollider>() as Collider).enabled = false;

            RacewayObject rwo;
            float mil;
            // The raceway and mileage 10 units ahead give the road direction: lane 1's rotation
            // there turns Vector3.forward into the forward push on each piece.
            _car.RequestRaceway(10f, out rwo, out mil);

            // Each child box collider becomes a loose piece of mass 0.5 with an upward, a random
            // diagonal and a forward push plus a spin; integer Random.Range excludes its maximum,
            // so the upward force is 60 to 89.
            foreach (BoxCollider bCol in hit.transform.GetComponentsInChildren<BoxCollider>())
            {
                bCol.gameObject.AddComponent<Rigidbody>();
                bCol.GetComponent<Rigidbody>().mass = 0.5f;
                bCol.GetComponent<Rigidbody>().AddForce(Vector3.up * Random.Range(60, 90));
                bCol.GetComponent<Rigidbody>().AddForce(new Vector3(1, 0, 1) * Random.Range(-200, 200));
                bCol.GetComponent<Rigidbody>().AddForce(rwo.GetPoint(1, mil).Rotation * Vector3.forward * Random.Range(300, 500));
                bCol.GetComponent<Rigidbody>().AddTorque(Vector3.one * Random.Range(150, 300));
            }

            // The pieces go with the block after 10 seconds.
            GameObject.Destroy(hit.transform.gameObject, 10f);
            // Hitting a block resets the combo and its cooldown and reports zero, unless the
            // invincible buff is on.
            if (!_car.Info.Status.AttrBuff.Invincible)
            {
                _car.Info.Status.CurCombo = 0;
                _car.Info.Status.CurComboCDTime = 0;
                _car.EventListener.OnComboChanged(0, 0);
            }
        }
        else if (_car.CurCtrllerType >= GameCar.ControllerType.User)
        {
            // Only controller types at or above User reach the marker checks, and OnArriveMarkPoint
            // then acts only for the player car.
            OnArriveMarkPoint(_car.GUID, hit);
        }
    }

    private void OnRaycastHitCar(List<RaycastHit> hits)
    {
        if (_car.Info.Status.AttrBuff.IgnoreCol) return;
        List<string> guids = new List<string>();

        // Walking backwards lets RemoveAt drop entries without skipping the next one; the caller's
        // list is edited in place and keeps only hits on the Car and NpcCar layers.
        for (int i = hits.Count - 1; i >= 0; i--)
        {
            if (hits[i].transform.gameObject.layer == LayerMask.NameToLayer("Car")
                || hits[i].transform.gameObject.layer == LayerMask.NameToLayer("NpcCar"))
            {
                // Cars are identified by transform name, so several rays striking one car yield a
                // single entry.
                string guid = hits[i].transform.name;
                if (!guids.Contains(guid))
                    guids.Add(guid);
            }
            else
            {
                hits.RemoveAt(i);
            }
        }

        for (int i = 0; i < guids.Count; i++)
        {
            GameCar hittedCar = GameCarManager.Instance.GetCar(guids[i]);
            RuleManager.Instance.Add(_car, hittedCar);
        }
    }

    /// <summary>
    /// 碰撞响应
    /// </summary>
    private void OnArriveMarkPoint(string guid, RaycastHit hit)
    {
        string markName = hit.collider.name;

        // Only the player car reacts to markers, so the same check inside the drift branch always
        // passes.
        if (_car.GUID != GameCarManager.PlayerCarGUID) return;

        UnityEngine.Transform markTf = hit.transform;

        //无敌标记
        if (markName.Contains("InvincibleBegin"))
        {
            // The begin marker matches anywhere in the name, the end marker only as a suffix.
            _car.ToggleBuffInvincible(true);
        }
        else if (markName.EndsWith("InvincibleEnd"))
        {
            _car.ToggleBuffInvincible(false);
        }
        else if (markName == "ChangeSceneSetting")
        {
            // On the first raceway there is no previous block, and only the next one's setting is
            // loaded.
            if (_car.Info.Status.CurRacewayObj != null && _car.Info.Status.CurRacewayObj.NextRacewayObject != null)
                AreaManager.Instance.UpdateSceneSetting(_car.Info.Status.CurRacewayObj.LastRacewayObject != null ? _car.Info.Status.CurRacewayObj.LastRacewayObject.ParentBlock : null, _car.Info.Status.CurRacewayObj.NextRacewayObject.ParentBlock);
        }
        else if (markName.EndsWith("_DriftBegin"))
        {
            //标记的后缀是漂移开始标记
            if (_car.GUID == GameCarManager.PlayerCarGUID)
            {
                //标记名亦以左右开头，则设置漂移方向
                if (markName.StartsWith("L_")) _car.StateMgr.Direction = -1;
                else if (markName.StartsWith("R_")) _car.StateMgr.Direction = 1;
                //设置玩家速度 为排队中
                _car.StateMgr.CurDriveState = CarStateManager.DriveState.DriftReady;
                // Motor and brake both at zero let the car coast into the drift.
                _car.Info.RigInput.Motor = 0;
                _car.Info.RigInput.Brake = 0;
                // The first two characters, "L_" or "R_", pick the matching sibling, so
                // "L_DriftBegin" looks for "L_DriftPrefectBegin" under the same parent.
                string tfname=markName.Substring(0,2)+ "DriftPrefectBegin";
                UnityEngine.Transform tf = hit.transform.parent.Find(tfname);
                // The ready distance is the gap between this marker and its perfect-begin sibling;
                // if the sibling is missing the previous value stays.
                if (tf!= null)  _car.StateMgr.DriftReadyDist = (markTf.position - tf.position).magnitude;
                // The state change and enter handler run only when not already drifting, so a
                // repeated begin marker just updates direction, drive state and distance.
                if (_car.StateMgr.CurStateId != "CarDriftState")
                {
                    _car.StateMgr.ChangeState("CarDriftState");
                    if (_car.StateMgr.DriftEnterHander != null)
                        _car.StateMgr.DriftEnterHander(_car.StateMgr.Direction);
                }
            }
        }
        else if (markName.EndsWith("_DriftPrefectBegin"))
        {
            //玩家进入开始区域，设置玩家速度 为完美漂移中
            _car.StateMgr.CurDriveState = CarStateManager.DriveState.DriftPrefect;
            _car.Info.RigInput.Motor = 0;
            _car.Info.RigInput.Brake = 0;
            // Opens the window in which a drift counts as perfect; the prefect-end marker closes
            // it and applies full brake.
            _car.StateMgr.IsReadyForPerfect = true;
        }
        else if (markName.EndsWith("_DriftPrefectEnd"))
        {
            //玩家退出开始区域，设置玩家速度 为缓慢
            _car.StateMgr.CurDriveState = CarStateManager.DriveState.DriftSlow;
            _car.Info.RigInput.Motor = 0;
            _car.Info.RigInput.Brake = 1;
            _car.StateMgr.IsReadyForPerfect = false;
        }
        else if (markName.EndsWith("_DriftEnd"))
        {
            //玩家退出漂移结束区域，设置玩家速度 为默认
            _car.Info.Status.InfiniteLimit = false;
            _car.StateMgr.CurDriveState = CarStateManager.DriveState.Normal;
            // Full motor is restored, and the exit handler gets the direction before the state
            // returns to CarRunState.
            _car.Info.RigInput.Motor = 1;
            _car.Info.RigInput.Brake = 0;
            if (_car.StateMgr.DriftExitHander != null)
                _car.StateMgr.DriftExitHander(_car.StateMgr.Direction);
            _car.StateMgr.ChangeState("CarRunState");
            
        }
        else if (markName == "TriggerHide" && _car.Info.Status.CurRacewayObj != null && _car.Info.Status.CurRacewayObj.NextRacewayObject != null)
        {
            //提前加载魔法方块
            _car.Info.Status.CurRacewayObj.NextRacewayObject.ParentBlock.ToggleSceneHide(true);
        }
        //金币
        else if (hit.collider.transform.childCount > 0 && hit.collider.transform.GetChild(0).name == "Coin")
        {
            // The coin is removed by its transform name; the star effect is attached to the car's
            // front point with zero local offset and rotation, then played.
            PickUpManager.Instance.DestoryCoin(hit.transform.name);
            GameObject _starFx = PoolManager.GetObjectFromPool("Effect/" + _car.Info.Setting.FX.CoinStar);
            _starFx.transform.parent = _car.CarObj.Dp_Front;
            _starFx.transform.localPosition = Vector3.zero;
            _starFx.transform.localRotation = Quaternion.identity;
            FxObj fxObj = _starFx.GetComponent<FxObj>();
            fxObj.Play();
            _car.CStatus.Pickups += 1;

            if (_car.StateMgr.PickUpCoinHander != null)
                _car.StateMgr.PickUpCoinHander();
        }
    }
    #endregion

    /// <summary>
    /// 被追尾惩罚
    /// </summary>
    /// <param name="activeCar"></param>
    private void Crash(GameCar activeCar)
    {
        //沉没效果
        activeCar.Info.Status.SpeedBeforeLimit = 0;
        // The limit is a fraction of current speed: if RuleManager's ratio were 0.6, a speed of 50
        // would be capped at 30 for PunishDuration.
        activeCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed * RuleManager.Instance.RearEndSpeedRadio;
        activeCar.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
        if (activeCar.Animator != null)
        {
            activeCar.Animator.DipCrash();
        }
        activeCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitRear, true);
    }
}
