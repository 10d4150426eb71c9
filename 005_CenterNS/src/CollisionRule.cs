/*
 * Resolves a single collision between two GameCar instances, then keeps the outcome alive until a
 * punishment timer runs out. The constructor runs CollisionAdjudge at once. It picks an outcome
 * from the cars' controller types, invincibility, Reverse flags, lane-change state and lane
 * offsets, and either overturns cars directly or passes the pair to DealWithLateral (side hit),
 * DealWithPileup (rear-end) or DealwithCrash (head-on). Those helpers write speed limits, punish
 * times, lives, handling overrides, animations, sounds and hit callbacks on both cars. They also
 * fill _punishTime and the saved handling values held by this object. Update must be called every
 * frame afterwards: it counts _punishTime down, restores the saved handling additions and removes
 * the rule from RuleManager under ThisCar's GUID.
 */
using UnityEngine;

public class CollisionRule
{
    /// <summary>
    /// The two cars in the collision. The helpers may receive them in either order, so "this" and
    /// "other" do not fix which car is treated as the hitter or the active car.
    /// </summary>
    public GameCar ThisCar = null;
    public GameCar OtherCar = null;
    /// <summary>
    /// Public flag that CollisionAdjudge sets true on every run. Update re-runs the adjudication
    /// only while it is false, so after the constructor's call a re-run happens only if outside
    /// code clears the flag.
    /// </summary>
    public bool Adjudged = false;
    /// <summary>
    /// Seconds left before Update restores handling and removes the rule, reduced by
    /// Time.deltaTime. Only DealWithLateral's non-NOS path and parts of DealWithPileup set it. Any
    /// outcome that leaves it at 0 ends the rule on the first Update.
    /// </summary>
    float _punishTime = 0;
    /// <summary>
    /// Set when an overturn outcome has already removed the rule from RuleManager inside
    /// CollisionAdjudge. From then on Update only restores handling and repeats the removal.
    /// </summary>
    bool _over = false;
    /// <summary>
    /// Multiplier on the other car's speed when an overturned car's limit is set. At 1, a car
    /// overturned by a car doing 25 is limited to 25, or to -25 when their Reverse flags differ.
    /// </summary>
    float _overCarSpeedRadio = 1;
    float _hitedToChangeLaneHandling = 0.5f;//换道减速后的操控值

    /// <summary>
    /// Handling additions saved just before a bounce overrides them, one slot per car. A value of
    /// -1 means nothing was saved, and Update writes back only values other than -1.
    /// </summary>
    float _thisCarLastHandlingAddtion = -1;
    float _otherCarLastHandlingAddtion = -1;

    /// <summary>
    /// Set by DealWithLateral when either car has NOS playing. While it is true, CollisionAdjudge
    /// leaves both cars' combos untouched.
    /// </summary>
    bool IsPassive = false;

    /// <summary>
    /// Clears both cars' OverTakeMemory and adjudges immediately, so the outcome is applied in the
    /// frame the rule is created, before any Update runs.
    /// </summary>
    public CollisionRule(GameCar thisCar, GameCar otherCar)
    {
        ThisCar = thisCar;
        OtherCar = otherCar;
        Adjudged = false;
        _punishTime = 0;
        _over = false;
        ThisCar.StateMgr.OverTakeMemory.Clear();
        OtherCar.StateMgr.OverTakeMemory.Clear();
        CollisionAdjudge();
    }


    /// <summary>
    /// Per-frame driver. After adjudication it waits out _punishTime. Once the timer is at or below
    /// zero, it restores any saved handling additions, removes the rule under ThisCar.GUID and sets
    /// _over. Each later call repeats the restore and the removal.
    /// </summary>
    public void Update()
    {
        if (_over == false)
        {
            if (Adjudged == false)
            {
                // A re-adjudication clears overtake memory first, just as the constructor does,
                // before deciding a fresh outcome.
                ThisCar.StateMgr.OverTakeMemory.Clear();
                OtherCar.StateMgr.OverTakeMemory.Clear();
                CollisionAdjudge();
            }
            else
            {
                // Example: with _punishTime 0.5 and frames of 0.02 s, about 25 calls pass before
                // the restore. A timer that starts at 0 goes straight to the restore branch.
                if (_punishTime > 0)
                    _punishTime -= Time.deltaTime;
                else
                {
                    // This undoes the HandlingAddtion override written by the bounce paths, using
                    // the value captured just before that override was applied.
                    if(_thisCarLastHandlingAddtion != -1)
                    {
                        ThisCar.Info.Status.AttrBuff.HandlingAddtion = _thisCarLastHandlingAddtion;
                    }
                    if (_otherCarLastHandlingAddtion != -1)
                    {
                        OtherCar.Info.Status.AttrBuff.HandlingAddtion = _otherCarLastHandlingAddtion;
                    }
                    RuleManager.Instance.Remove(ThisCar.GUID);
                    _over = true;
                }
            }
        }
        else
        {
            // Reached when an overturn outcome set _over inside CollisionAdjudge, or on any call
            // after the timed branch above has finished.
            if (_thisCarLastHandlingAddtion != -1)
            {
                ThisCar.Info.Status.AttrBuff.HandlingAddtion = _thisCarLastHandlingAddtion;
            }
            if (_otherCarLastHandlingAddtion != -1)
            {
                OtherCar.Info.Status.AttrBuff.HandlingAddtion = _otherCarLastHandlingAddtion;
            }
            RuleManager.Instance.Remove(ThisCar.GUID);
        }
    }


    /// <summary>
    /// Picks exactly one outcome by testing the branches in order, so earlier tests win. First, a
    /// car already overturning aborts everything. Next come invincible or AI3 contacts, then
    /// overturns of reversed cars below User, then the lane-change cases, and finally a plain
    /// rear-end or head-on chosen by whether the Reverse flags match. Combos are reset afterwards.
    /// </summary>
    void CollisionAdjudge()
    {
        IsPassive = false;
        // Adjudged is set before any branch, the early return included, so Update does not
        // re-adjudge this pair on its own.
        Adjudged = true;


        // If either car is already in CarOverRollState, the collision is ignored. The combo reset
        // at the end is skipped too, and _punishTime stays 0, so the first Update ends the rule.
        if (ThisCar.StateMgr.CurStateId == "CarOverRollState" || OtherCar.StateMgr.CurStateId == "CarOverRollState")
            return;

        // Controller types are compared by order: anything below User counts as a car that
        // can be overturned, and anything at or above it is a player-side car. An invincible or
        // AI3 ThisCar overturns such a car instead of taking a normal collision.
        if (OtherCar.CurCtrllerType < GameCar.ControllerType.User && (ThisCar.Info.Status.AttrBuff.Invincible || ThisCar.CurCtrllerType == GameCar.ControllerType.AI3))
        {
            //硬直车装备翻滚技能免疫碰撞过该翻滚
            OtherCar.StateMgr.RollUp = true;
            // The overturned car is limited to ThisCar's speed times _overCarSpeedRadio for
            // CurLimitTime 1. The sign flips when the Reverse flags differ, so ThisCar at 30 with
            // the opposite Reverse gives -30.
            OtherCar.Info.Status.CurLimitSpeed = ThisCar.Info.Status.Speed * _overCarSpeedRadio;
            OtherCar.Info.Status.CurLimitTime = 1;
            if (OtherCar.Info.Status.Reverse != ThisCar.Info.Status.Reverse)
                OtherCar.Info.Status.CurLimitSpeed *= -1;
            OtherCar.StateMgr.ChangeState("CarOverRollState");

            // Each car's callback reports the other car with HitCarPart.MAX. The NOS variant is
            // used while that car's NOS is playing.
            if (ThisCar.StateMgr.NosHitOtherHander != null)
            {
                if (ThisCar.CurNOS != null && ThisCar.CurNOS.IsPlaying)
                    ThisCar.StateMgr.NosHitOtherHander(OtherCar, GameCar.HitCarPart.MAX);
                else
                    ThisCar.StateMgr.HitOtherCarHander(OtherCar, GameCar.HitCarPart.MAX);
            }
            if (OtherCar.StateMgr.NosHitOtherHander != null)
            {
                if (OtherCar.CurNOS != null && OtherCar.CurNOS.IsPlaying)
                    OtherCar.StateMgr.NosHitOtherHander(ThisCar, GameCar.HitCarPart.MAX);
                else
                    OtherCar.StateMgr.HitOtherCarHander(ThisCar, GameCar.HitCarPart.MAX);
            }

            // An overturn ends the rule at once. It is removed here, and _over makes every later
            // Update only restore handling and remove again.
            RuleManager.Instance.Remove(ThisCar.GUID);
            _over = true;
            
        }
        else if (OtherCar.CurCtrllerType >= GameCar.ControllerType.User && (ThisCar.Info.Status.AttrBuff.Invincible || ThisCar.CurCtrllerType == GameCar.ControllerType.AI3))
        {
            // An invincible or AI3 ThisCar against a car at or above User becomes a rear-end.
            // DealWithPileup picks the hitter from the cars' distance, not from which one is
            // invincible. OtherCar additionally plays its left-dip animation.
            DealWithPileup(ThisCar, OtherCar);

            OtherCar.Animator.DipLeftPlayer();
        }
        else if (ThisCar.CurCtrllerType < GameCar.ControllerType.User && OtherCar.Info.Status.AttrBuff.Invincible)
        {
            // Mirror of the first branch with the roles swapped. Only OtherCar's invincibility is
            // tested here; an AI3 controller does not trigger it.
            ThisCar.StateMgr.RollUp = true;
            ThisCar.Info.Status.CurLimitSpeed = OtherCar.Info.Status.Speed * _overCarSpeedRadio;
            ThisCar.Info.Status.CurLimitTime = 1;
            if (ThisCar.Info.Status.Reverse != OtherCar.Info.Status.Reverse)
                ThisCar.Info.Status.CurLimitSpeed *= -1;
            ThisCar.StateMgr.ChangeState("CarOverRollState");

            if (ThisCar.StateMgr.NosHitOtherHander != null)
            {
                if (ThisCar.CurNOS != null && ThisCar.CurNOS.IsPlaying)
                    ThisCar.StateMgr.NosHitOtherHander(OtherCar, GameCar.HitCarPart.MAX);
                else
                    ThisCar.StateMgr.HitOtherCarHander(OtherCar, GameCar.HitCarPart.MAX);
            }
            if (OtherCar.StateMgr.NosHitOtherHander != null)
            {
                if (OtherCar.CurNOS != null && OtherCar.CurNOS.IsPlaying)
                    OtherCar.StateMgr.NosHitOtherHander(ThisCar, GameCar.HitCarPart.MAX);
                else
                    OtherCar.StateMgr.HitOtherCarHander(ThisCar, GameCar.HitCarPart.MAX);
            }
            RuleManager.Instance.Remove(ThisCar.GUID);
            _over = true;
        }
        else if (ThisCar.CurCtrllerType < GameCar.ControllerType.User &&
                OtherCar.CurCtrllerType < GameCar.ControllerType.User && (ThisCar.Info.Status.Reverse || OtherCar.Info.Status.Reverse))
        {//判定翻滚

            // Both cars are below User and at least one is reversed, so both overturn: ThisCar
            // rolls front and OtherCar rolls back. Each is limited to the other's speed times
            // _overCarSpeedRadio. Example: ThisCar at 20 with Reverse false and OtherCar at 15
            // with Reverse true end up limited to -15 and -20.
            ThisCar.StateMgr.RollFront = true;
            ThisCar.Info.Status.CurLimitSpeed = OtherCar.Info.Status.Speed * _overCarSpeedRadio;
            ThisCar.Info.Status.CurLimitTime = 1;
            if (ThisCar.Info.Status.Reverse != OtherCar.Info.Status.Reverse)
                ThisCar.Info.Status.CurLimitSpeed *= -1;
            ThisCar.StateMgr.ChangeState("CarOverRollState");
            //被撞车滚动
            RuleManager.Instance.Remove(ThisCar.GUID);
            _over = true;
            OtherCar.StateMgr.RollBack = true;
            OtherCar.Info.Status.CurLimitSpeed = ThisCar.Info.Status.Speed * _overCarSpeedRadio;
            OtherCar.Info.Status.CurLimitTime = 1;
            if (OtherCar.Info.Status.Reverse != ThisCar.Info.Status.Reverse)
                OtherCar.Info.Status.CurLimitSpeed *= -1;
            OtherCar.StateMgr.ChangeState("CarOverRollState");


            if (ThisCar.StateMgr.NosHitOtherHander != null)
            {
                if (ThisCar.CurNOS != null && ThisCar.CurNOS.IsPlaying)
                    ThisCar.StateMgr.NosHitOtherHander(OtherCar, GameCar.HitCarPart.MAX);
                else
                    ThisCar.StateMgr.HitOtherCarHander(OtherCar, GameCar.HitCarPart.MAX);
            }
            if (OtherCar.StateMgr.NosHitOtherHander != null)
            {
                if (OtherCar.CurNOS != null && OtherCar.CurNOS.IsPlaying)
                    OtherCar.StateMgr.NosHitOtherHander(ThisCar, GameCar.HitCarPart.MAX);
                else
                    OtherCar.StateMgr.HitOtherCarHander(ThisCar, GameCar.HitCarPart.MAX);

            }
            RuleManager.Instance.Remove(ThisCar.GUID);
            _over = true;
        }
        //换道
        else if (ThisCar.StateMgr.CurStateId == "CarChangeLaneState" && OtherCar.StateMgr.CurStateId == "CarChangeLaneState")
        {//两车都在换道
            // Both cars are changing lanes. A side hit applies when they are swapping lanes, that
            // is, each one's last lane is the other's current lane, or when they already share a
            // lane. In any other combination no helper runs and only the combo reset below
            // applies.
            if (ThisCar.StateMgr.LastLaneIndex == OtherCar.Info.Status.LaneIndex && OtherCar.StateMgr.LastLaneIndex == ThisCar.Info.Status.LaneIndex)
            {//两车换道且碰在一起
                DealWithLateral(ThisCar, OtherCar);
            }
            else if (ThisCar.Info.Status.LaneIndex == OtherCar.Info.Status.LaneIndex)
            {//两车换道且碰在一起
                DealWithLateral(ThisCar, OtherCar);
            }
        }
        else if (ThisCar.StateMgr.CurStateId == "CarChangeLaneState")
        {//单车换道
            // A car already bouncing back has IsPassivity set by the bounce paths in this class.
            // It is not bounced again; the contact is handled as a rear-end instead.
            if (ThisCar.IsPassivity)
            {
                DealWithPileup(ThisCar, OtherCar);
            }
            else if (OtherCar.StateMgr.CurStateId == "CarChangeLaneState" && ThisCar.Info.Status.LaneIndex == OtherCar.Info.Status.LaneIndex)
            {
                if (ThisCar.StateMgr.LastLaneIndex == OtherCar.StateMgr.LastLaneIndex)
                    DealWithPileup(ThisCar, OtherCar);
                else
                    DealWithLateral(ThisCar, OtherCar);
            }
            else if (ThisCar.StateMgr.LastLaneIndex == OtherCar.Info.Status.LaneIndex)
            {//"ThisCar.Info.Status.LaneIndex == OtherCar.Info.Status.LaneIndex 的时候由于控制车辆侧滑的速度差，ThisCar的速度可能发生变化
                // ThisCar is leaving the lane OtherCar occupies, so the contact runs along the
                // lane. Opposite Reverse flags make it head-on, and matching flags make it a
                // rear-end.
                if (ThisCar.Info.Status.Reverse != OtherCar.Info.Status.Reverse)
                    DealwithCrash(ThisCar, OtherCar);
                else
                    DealWithPileup(ThisCar, OtherCar);
            }
            else
            {//判断是否没侧滑到terrin上

                // Otherwise the outcome depends on ThisCar's offset from its lane index. Below 0.2
                // or above 0.7 counts as lane-aligned; anything in between is a side hit. Example:
                // HorizontalPosition 2.5 with LaneIndex 2 is 0.5, a side hit, while 2.1 gives 0.1
                // and a head-on.
                if (ThisCar.Info.Status.Reverse != OtherCar.Info.Status.Reverse)
                {
                    if (Mathf.Abs(ThisCar.Info.Status.HorizontalPosition - ThisCar.Info.Status.LaneIndex) < 0.2f ||
                        Mathf.Abs(ThisCar.Info.Status.HorizontalPosition - ThisCar.Info.Status.LaneIndex) > 0.7f)
                        DealwithCrash(ThisCar, OtherCar);
                    else
                    {
                        DealWithLateral(ThisCar, OtherCar);
                    }
                }
                else
                {
                    // Same offset test as above, but a lane-aligned contact becomes a rear-end
                    // because both Reverse flags match.
                    if (Mathf.Abs(ThisCar.Info.Status.HorizontalPosition - ThisCar.Info.Status.LaneIndex) < 0.2f ||
                        Mathf.Abs(ThisCar.Info.Status.HorizontalPosition - ThisCar.Info.Status.LaneIndex) > 0.7f)
                        DealWithPileup(ThisCar, OtherCar);
                    else
                    {
                        DealWithLateral(ThisCar, OtherCar);
                    }
                }
            }

        }
        else if (OtherCar.StateMgr.CurStateId == "CarChangeLaneState")
        {//单车换道
            // Mirror of the ThisCar case with OtherCar as the lane-changing car. Where argument
            // order matters, OtherCar is passed first so the helpers treat it as the active car.
            if (OtherCar.IsPassivity)
            {
                DealWithPileup(ThisCar, OtherCar);
            }
            else if (ThisCar.StateMgr.CurStateId == "CarChangeLaneState" && ThisCar.Info.Status.LaneIndex == OtherCar.Info.Status.LaneIndex)
            {
                if (ThisCar.StateMgr.LastLaneIndex == OtherCar.StateMgr.LastLaneIndex)
                    DealWithPileup(OtherCar, ThisCar);
                else
                    DealWithLateral(OtherCar, ThisCar);
            }
            else if (OtherCar.StateMgr.LastLaneIndex == ThisCar.Info.Status.LaneIndex)
            {//"ThisCar.Info.Status.LaneIndex == OtherCar.Info.Status.LaneIndex 的时候由于控制车辆侧滑的速度差，OtherCar的速度可能发生变化
                if (OtherCar.Info.Status.Reverse != ThisCar.Info.Status.Reverse)
                    DealwithCrash(OtherCar, ThisCar);
                else
                    DealWithPileup(OtherCar, ThisCar);
            }
            else
            {//判断是否没侧滑到terrin上
                if (OtherCar.Info.Status.Reverse != ThisCar.Info.Status.Reverse)
                {
                    if (Mathf.Abs(OtherCar.Info.Status.HorizontalPosition - OtherCar.Info.Status.LaneIndex) < 0.2f ||
                        Mathf.Abs(OtherCar.Info.Status.HorizontalPosition - OtherCar.Info.Status.LaneIndex) > 0.7f)
                        DealwithCrash(OtherCar, ThisCar);
                    else
                    {
                        DealWithLateral(OtherCar, ThisCar);
                    }
                }
                else
                {
                    if (Mathf.Abs(OtherCar.Info.Status.HorizontalPosition - OtherCar.Info.Status.LaneIndex) < 0.2f ||
                        Mathf.Abs(OtherCar.Info.Status.HorizontalPosition - OtherCar.Info.Status.LaneIndex) > 0.7f)
                        DealWithPileup(OtherCar, ThisCar);
                    else
                    {
                        DealWithLateral(OtherCar, ThisCar);
                    }
                }

            }
        }
        //普通碰撞


        else
        {
            // Neither car is changing lanes. Matching Reverse flags make a rear-end, and different
            // flags a head-on.
            if (ThisCar.Info.Status.Reverse == OtherCar.Info.Status.Reverse)
            {
                DealWithPileup(ThisCar, OtherCar);
            }
            else
            {
                DealwithCrash(ThisCar, OtherCar);
            }

        }

        //碰撞结算，角色碰到车辆或者主角碰到角色都算是有人受伤，连击断掉
        if (ThisCar.Info.Status.AttrBuff.Invincible == false && !IsPassive)
        {
            // Runs after every branch except the early return, overturns included, unless NOS made
            // the hit passive. Invincibility shields only that car's own combo; the other car's
            // combo is still reset.
            ThisCar.Info.Status.CurCombo = 0;
            ThisCar.Info.Status.CurComboCDTime = 0;//重新计算
            ThisCar.EventListener.OnComboChanged(0, 0);
        }
        if(OtherCar.Info.Status.AttrBuff.Invincible == false && !IsPassive)
        {
            OtherCar.Info.Status.CurCombo = 0;
            OtherCar.Info.Status.CurComboCDTime = 0;//重新计算
            OtherCar.EventListener.OnComboChanged(0, 0);
        }
    }


    /// <summary>
    /// Side hit between a lane-changing car and another car. When only one car holds a NOS object,
    /// it becomes the active car. The hit parts sent to callbacks come from the cars' lane-change
    /// directions. With NOS playing, the passive car overturns sideways. Without NOS, the active
    /// car is sent back toward its last lane with lower speed, overridden handling and a life lost.
    /// The passive car gets the same bounce if it was changing lanes into the active car.
    /// </summary>
    void DealWithLateral(GameCar activeCar, GameCar passiveCar)
    {
        string logs = "侧撞：";

        // The swap happens only when passiveCar has a CurNOS and activeCar has none. Whether that
        // NOS is playing is not checked, so a car holding an idle NOS still becomes active.
        if (passiveCar.CurNOS != null && activeCar.CurNOS == null)
        {
            GameCar tempCar = activeCar;
            activeCar = passiveCar;
            passiveCar = tempCar;
        }

        // NOS playing on either car marks the hit as passive, which CollisionAdjudge reads to keep
        // both combos.
        if (passiveCar.CurNOS != null && passiveCar.CurNOS.IsPlaying == true)
            IsPassive = true;
        if (activeCar.CurNOS != null && activeCar.CurNOS.IsPlaying == true)
            IsPassive = true;
        //record for nos 
        GameCar.HitCarPart part1 = GameCar.HitCarPart.Front;
        // part1 goes to the active car's callback and part2 to the passive car's. Both stay Front
        // when neither car has a lane-change direction.
        GameCar.HitCarPart part2 = GameCar.HitCarPart.Front;

        if (activeCar.StateMgr.Direction != 0 || passiveCar.StateMgr.Direction != 0)
        {
            // Both cars move the same way: the car with the greater or equal HorizontalPosition is
            // hit on its Right and the other on its Left.
            if ((activeCar.StateMgr.Direction == -1 && passiveCar.StateMgr.Direction == -1) ||
                            (activeCar.StateMgr.Direction == 1 && passiveCar.StateMgr.Direction == 1))
            {//换道方向一致，位置比较
                if (activeCar.Info.Status.HorizontalPosition >= passiveCar.Info.Status.HorizontalPosition)
                {
                    part1 = GameCar.HitCarPart.Right;
                    part2 = GameCar.HitCarPart.Left;
                }
                else
                {
                    part1 = GameCar.HitCarPart.Left;
                    part2 = GameCar.HitCarPart.Right;
                }
            }
            else if (activeCar.StateMgr.Direction == -1)
            {
                // Otherwise the active car's direction decides first, and the passive car's is
                // used only when the active car has none. Direction -1 puts the hit on that car's
                // Left and 1 on its Right, with the other car getting the opposite side.
                part1 = GameCar.HitCarPart.Left;
                part2 = GameCar.HitCarPart.Right;
            }
            else if (activeCar.StateMgr.Direction == 1)
            {
                part1 = GameCar.HitCarPart.Right;
                part2 = GameCar.HitCarPart.Left;
            }
            else if (passiveCar.StateMgr.Direction == -1)
            {
                part1 = GameCar.HitCarPart.Right;
                part2 = GameCar.HitCarPart.Left;
            }
            else if (passiveCar.StateMgr.Direction == 1)
            {
                part1 = GameCar.HitCarPart.Left;
                part2 = GameCar.HitCarPart.Right;
            }
        }
        else
        {
            Debug.LogWarning("[DealWithLateral] activeCar和passiveCar都不在变道状态");
        }

        //主动车激流中，被撞车翻车
        if (activeCar.CurNOS != null && activeCar.CurNOS.IsPlaying && passiveCar.CurCtrllerType < GameCar.ControllerType.MAX)
        {
            // When the active car's last lane equals its current lane, neither free-roll flag is
            // set before the overturn state starts.
            if (activeCar.StateMgr.LastLaneIndex > activeCar.Info.Status.LaneIndex)//活动车辆左转
            {
                passiveCar.StateMgr.RollFreedomLeft = true;
            }
            else if (activeCar.StateMgr.LastLaneIndex < activeCar.Info.Status.LaneIndex)//活动车辆右转
            {
                passiveCar.StateMgr.RollFreedomRight = true;
            }
            // The passive car is limited to the active car's speed times _overCarSpeedRadio for
            // CurLimitTime 1, negated when the Reverse flags differ.
            passiveCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed * _overCarSpeedRadio;
            passiveCar.Info.Status.CurLimitTime = 1;
            if (passiveCar.Info.Status.Reverse != activeCar.Info.Status.Reverse)
                passiveCar.Info.Status.CurLimitSpeed *= -1;
            passiveCar.StateMgr.ChangeState("CarOverRollState");

            //碰撞成功音效
            activeCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitSide, true);

            // Both cars play the active car's HitSide sound.
            passiveCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitSide, true);

            // This NOS path sets no _punishTime and saves no handling, so the next Update ends the
            // rule straight away.
            activeCar.CStatus.CrashCars++;
            //碰撞成功回调
            if (activeCar.StateMgr.NosHitOtherHander != null)
                activeCar.StateMgr.NosHitOtherHander(passiveCar, part1);

            if (passiveCar.StateMgr.NosHitOtherHander != null)
                passiveCar.StateMgr.NosHitOtherHander(activeCar, part2);

            // Hitting an NPC4 car on NOS also spawns the active car's coin-star effect from the
            // pool, attaches it at Dp_Front with zero local offset and rotation, and counts a
            // pickup.
            if (passiveCar.CurCtrllerType == GameCar.ControllerType.NPC4)
            {
                //碰撞到对面车辆播动画，
                GameObject star = PoolManager.GetObjectFromPool("Effect/"+activeCar.Info.Setting.FX.CoinStar);
                // If the pool returns nothing, the effect is skipped, but the pickup is still
                // counted and the coin callback still fires.
                if (star)
                {
                    star.transform.parent = activeCar.CarObj.Dp_Front;
                    star.transform.localPosition = Vector3.zero;
                    star.transform.localRotation = Quaternion.identity;
                    FxObj fxStar = star.GetComponent<FxObj>();
                    fxStar.Play();
                }

                activeCar.CStatus.Pickups++;

                if (activeCar.StateMgr.PickUpCoinHander != null)
                    activeCar.StateMgr.PickUpCoinHander();
            }



        }
        else
        {//主动车辆没有激流


            // Direction points back toward the last lane. A car that came from lane 1 into lane 2
            // gets -1, and the log line below names the target as 2 + (-1) = 1.
            activeCar.StateMgr.Direction = activeCar.StateMgr.LastLaneIndex < activeCar.Info.Status.LaneIndex ? -1 : 1;
            activeCar.StateMgr.CurChangeLaneStatus.Continuous = false;
            //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅
            if (activeCar.GUID == ThisCar.GUID)
                _thisCarLastHandlingAddtion = activeCar.Info.Status.AttrBuff.HandlingAddtion;
            else if (activeCar.GUID == OtherCar.GUID)
                _otherCarLastHandlingAddtion = activeCar.Info.Status.AttrBuff.HandlingAddtion;
            // Only cars below User get the override, though the original value is saved for any
            // type. The addition makes Setting.Attr.Handling plus HandlingAddtion equal
            // _hitedToChangeLaneHandling, so Handling 2 gives 0.5 - 2 = -1.5.
            if (activeCar.CurCtrllerType < GameCar.ControllerType.User)
                activeCar.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - activeCar.Info.Setting.Attr.Handling;
            // IsPassivity is set before the car enters CarChangeLaneState. CollisionAdjudge reads
            // it, so any further contact during this bounce becomes a rear-end rather than another
            // side hit.
            activeCar.IsPassivity = true;
            activeCar.StateMgr.ChangeState("CarChangeLaneState");
            logs += StringUtil.Format("{0} from {1} goback to Lane {2}\n", activeCar.GUID, activeCar.Info.Status.LaneIndex, activeCar.Info.Status.LaneIndex + activeCar.StateMgr.Direction);

            //播放倾斜动画
            if (activeCar.StateMgr.Direction == -1)
            {
                activeCar.Animator.DipLeftPlayer();
            }
            else if (activeCar.StateMgr.Direction == 1)
            {
                activeCar.Animator.DipRightPlayer();
            }

            // When the passive car bounces as well, its slow-down and punish durations come from
            // its own Handling value instead of the active car's.
            if (passiveCar.StateMgr.CurStateId == "CarChangeLaneState" &&
                ((passiveCar.StateMgr.LastLaneIndex == activeCar.Info.Status.LaneIndex
                && activeCar.StateMgr.LastLaneIndex == passiveCar.Info.Status.LaneIndex)
                || passiveCar.Info.Status.LaneIndex == activeCar.Info.Status.LaneIndex))
            {//passiveCar两车处于区域判定，或者轨道位置一致


                passiveCar.StateMgr.Direction = passiveCar.StateMgr.LastLaneIndex < passiveCar.Info.Status.LaneIndex ? -1 : 1;
                passiveCar.StateMgr.CurChangeLaneStatus.Continuous = false;
                //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅            
                if (passiveCar.GUID == ThisCar.GUID)
                    _thisCarLastHandlingAddtion = passiveCar.Info.Status.AttrBuff.HandlingAddtion;
                else if (passiveCar.GUID == OtherCar.GUID)
                    _otherCarLastHandlingAddtion = passiveCar.Info.Status.AttrBuff.HandlingAddtion;
                if (passiveCar.CurCtrllerType < GameCar.ControllerType.User)
                    passiveCar.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - passiveCar.Info.Setting.Attr.Handling;
                passiveCar.IsPassivity = true;
                passiveCar.StateMgr.ChangeState("CarChangeLaneState");
                logs += StringUtil.Format("{0} from {1} goback to Lane {2}\n", passiveCar.GUID, passiveCar.Info.Status.LaneIndex, passiveCar.Info.Status.LaneIndex + passiveCar.StateMgr.Direction);
                //播放倾斜动画
                if (passiveCar.StateMgr.Direction == -1)
                {
                    passiveCar.Animator.DipLeftPlayer();
                }
                else if (passiveCar.StateMgr.Direction == 1)
                {
                    passiveCar.Animator.DipRightPlayer();
                }

                // Speed is cut by RuleManager's LateralSpeedRadio. Both CurLimitTime and
                // PunishTime take the passive car's Handling value, so Handling 1.5 gives a
                // duration of 1.5 for each.
                passiveCar.Info.Status.CurLimitSpeed = passiveCar.Info.Status.Speed * RuleManager.Instance.LateralSpeedRadio;
                passiveCar.Info.Status.CurLimitTime = passiveCar.Info.Setting.Attr.Handling;//碰撞中速度置0
                passiveCar.StateMgr.PunishTime = passiveCar.Info.Setting.Attr.Handling;
                passiveCar.CStatus.Life -= 1;
            }
            else
            {
                // A passive car that is not bouncing is only slowed, for the active car's Handling
                // duration, and it still loses a life.
                passiveCar.Info.Status.CurLimitSpeed = passiveCar.Info.Status.Speed * RuleManager.Instance.LateralSpeedRadio;
                passiveCar.Info.Status.CurLimitTime = activeCar.Info.Setting.Attr.Handling;//碰撞中速度置0
                passiveCar.StateMgr.PunishTime = activeCar.Info.Setting.Attr.Handling;
                passiveCar.CStatus.Life -= 1;
            }


            // On this path the active car is always slowed and loses a life. Its Handling value
            // also becomes the rule's _punishTime, so the saved handling additions come back after
            // that many seconds.
            activeCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed * RuleManager.Instance.LateralSpeedRadio;
            activeCar.Info.Status.CurLimitTime = activeCar.Info.Setting.Attr.Handling;//碰撞中速度置0
            activeCar.StateMgr.PunishTime = activeCar.Info.Setting.Attr.Handling;
            activeCar.CStatus.Life -= 1;
            _punishTime = activeCar.Info.Setting.Attr.Handling;

            //碰撞成功音效
            activeCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitSide, true);

            passiveCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitSide, true);

            // CrashCars is counted for the active car only. Both callbacks use HitOtherCarHander
            // with the parts chosen above.
            activeCar.CStatus.CrashCars++;
            //碰撞成功回调
            if (activeCar.StateMgr.HitOtherCarHander != null)
                activeCar.StateMgr.HitOtherCarHander(passiveCar, part1);

            if (passiveCar.StateMgr.HitOtherCarHander != null)
                passiveCar.StateMgr.HitOtherCarHander(activeCar, part2);
        }
    }


    /// <summary>
    /// Rear-end between two cars given in either order. The sign of car1.RequestDistance(car2.GUID)
    /// picks the hitter: positive makes car1 the hitter, negative makes car2 the hitter, and zero
    /// does nothing. The hitter is slowed by RearEndSpeedRadio, loses a life and dips. A hit car
    /// that is not the player is pushed faster and forced into a lane change. NOS decides which
    /// callback is used.
    /// </summary>
    void DealWithPileup(GameCar car1, GameCar car2)
    {
        if (car1 == null || car2 == null)
            return;

        string logs = "追尾：";

        GameCar hitTarget = null;
        GameCar hittedTarget = null;
        float dis = car1.RequestDistance(car2.GUID);
        if (dis > 0)
        {
            hitTarget = car1;
            hittedTarget = car2;
        }
        else if (dis < 0)
        {
            hitTarget = car2;
            hittedTarget = car1;
        }
        // Returning here, on a null car or a zero distance, applies nothing and leaves _punishTime
        // at 0, so the first Update ends the rule.
        if (hitTarget == null || hittedTarget == null)
            return;


        // A hit car whose controller type is exactly User gets no outcome from this method at all,
        // not even sounds or callbacks.
        if (hittedTarget.CurCtrllerType == GameCar.ControllerType.User)
        {
        }
        else
        {

            // The NOS and non-NOS branches below differ mainly in which callback fires and in the
            // punish values written afterwards.
            if (hitTarget.CurNOS != null && hitTarget.CurNOS.IsPlaying)
            {
                // Rear-ending a car other than the player's: the hitter is slowed, and a hit car
                // below User is kicked to 1.2 times the hitter's speed and forced to change
                // lanes.
                if (hittedTarget.GUID != GameCarManager.PlayerCarGUID)
                {
                    // spd holds the hitter's speed from before its own limit is set, so the push
                    // given to the hit car below uses the pre-collision value.
                    float spd = hitTarget.Info.Status.Speed;
                    hitTarget.Info.Status.SpeedBeforeLimit = 0;
                    // The hitter's SpeedBeforeLimit is zeroed, while the hit car keeps its current
                    // speed in SpeedBeforeLimit further down.
                    hitTarget.Info.Status.CurLimitSpeed = hitTarget.Info.Status.Speed * RuleManager.Instance.RearEndSpeedRadio;
                    hitTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                    hitTarget.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
                    _punishTime = RuleManager.Instance.PunishDuration;
                    hitTarget.CStatus.Life -= 1;
                    if (hitTarget != null)
                        hitTarget.Animator.DipCrash();
                    logs += StringUtil.Format("{0} hit to limitSpeed {1}\n", hitTarget.GUID, hitTarget.Info.Status.CurLimitSpeed);
                    if (hittedTarget.CurCtrllerType < GameCar.ControllerType.User)
                    {
                        hittedTarget.Info.Status.SpeedBeforeLimit = hittedTarget.Info.Status.Speed;
                        // The hit car is limited to 1.2 times the hitter's speed, so a hitter at
                        // 30 pushes it to 36.
                        hittedTarget.Info.Status.CurLimitSpeed = spd * 1.2f;
                        hittedTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                        hittedTarget.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
                        hittedTarget.GetCurController()._isHitMe = true;
                        // At LaneIndex 0 the direction is forced to 1, and at LaneIndex 3 to -1.
                        // Any other lane picks -1 or 1 at random, because Random.Range(0, 2)
                        // returns 0 or 1.
                        if (hittedTarget.Info.Status.LaneIndex != 0 && hittedTarget.Info.Status.LaneIndex != 3)
                        {
                            hittedTarget.StateMgr.Direction = Random.Range(0, 2) == 0 ? -1 : 1;
                            if (hittedTarget.StateMgr.Direction == -1)
                                hittedTarget.Animator.DipLeftPlayer();
                            else
                                hittedTarget.Animator.DipRightPlayer();
                        }
                        else
                        {
                            hittedTarget.StateMgr.Direction = hittedTarget.Info.Status.LaneIndex == 0 ? 1 : -1;

                            if (hittedTarget.StateMgr.Direction == -1)
                                hittedTarget.Animator.DipLeftPlayer();
                            else
                                hittedTarget.Animator.DipRightPlayer();
                        }
                        hittedTarget.StateMgr.CurChangeLaneStatus.Continuous = false;
                    }
                    //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅
                    if (hittedTarget.GUID == ThisCar.GUID)
                        _thisCarLastHandlingAddtion = hittedTarget.Info.Status.AttrBuff.HandlingAddtion;
                    else if (hittedTarget.GUID == OtherCar.GUID)
                        _otherCarLastHandlingAddtion = hittedTarget.Info.Status.AttrBuff.HandlingAddtion;


                    // The handling value is saved for any hit car that gets here, but the override
                    // applies only below User. IsPassivity and the lane change apply whatever the
                    // controller type.
                    if (hittedTarget.CurCtrllerType < GameCar.ControllerType.User)
                        hittedTarget.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - hittedTarget.Info.Setting.Attr.Handling;
                    hittedTarget.IsPassivity = true;
                    hittedTarget.StateMgr.ChangeState("CarChangeLaneState");
                    //播放倾斜动画
                    if (hittedTarget.StateMgr.Direction == -1)
                    {
                        hittedTarget.Animator.DipLeftPlayer();
                    }
                    else if (hittedTarget.StateMgr.Direction == 1)
                    {
                        hittedTarget.Animator.DipRightPlayer();
                    }

                    logs += StringUtil.Format("{0} hited to limitSpeed {1} AND  hitted from {2} to Lane {3}\n", hittedTarget.GUID, hittedTarget.Info.Status.CurLimitSpeed, hittedTarget.Info.Status.LaneIndex, hittedTarget.Info.Status.LaneIndex + hittedTarget.StateMgr.Direction);

                    // The hitter is bounced back as well when it is changing lanes out of the same
                    // lane the hit car came from. It gets the same saved value and handling
                    // override.
                    if (hitTarget.StateMgr.CurStateId == "CarChangeLaneState" && hitTarget.StateMgr.LastLaneIndex == hittedTarget.StateMgr.LastLaneIndex)
                    {

                        hitTarget.StateMgr.Direction = hitTarget.StateMgr.LastLaneIndex < hitTarget.Info.Status.LaneIndex ? -1 : 1;
                        hitTarget.StateMgr.CurChangeLaneStatus.Continuous = false;
                        //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅
                        if (hitTarget.GUID == ThisCar.GUID)
                            _thisCarLastHandlingAddtion = hitTarget.Info.Status.AttrBuff.HandlingAddtion;
                        else if (hitTarget.GUID == OtherCar.GUID)
                            _otherCarLastHandlingAddtion = hitTarget.Info.Status.AttrBuff.HandlingAddtion;
                        if (hitTarget.CurCtrllerType < GameCar.ControllerType.User)
                            hitTarget.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - hitTarget.Info.Setting.Attr.Handling;
                        hitTarget.IsPassivity = true;
                        hitTarget.StateMgr.ChangeState("CarChangeLaneState");
                    }
                }
                else
                {
                    // NOS hitter against the player: only the hitter is punished. It is limited to
                    // the player's speed times RearEndSpeedRadio, so a player at 25 and a ratio of
                    // 0.8 limit the hitter to 20. No _punishTime is set, so the next Update ends
                    // the rule.
                    hitTarget.Info.Status.SpeedBeforeLimit = 0;
                    hitTarget.Info.Status.CurLimitSpeed = hittedTarget.Info.Status.Speed * RuleManager.Instance.RearEndSpeedRadio;
                    hitTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                    hitTarget.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
                    hitTarget.CStatus.Life -= 1;
                    if (hitTarget != null)
                        hitTarget.Animator.DipCrash();
                    logs += StringUtil.Format("{0} hit Player to limitSpeed {1}\n", hitTarget.GUID, hitTarget.Info.Status.CurLimitSpeed);
                }
                //追尾音效
                hitTarget.AudioMgr.PlayAudio(hitTarget.Info.Setting.SFX.HitFront, true);

                // The hit car plays the hitter's HitRear sound, not one from its own settings.
                hittedTarget.AudioMgr.PlayAudio(hitTarget.Info.Setting.SFX.HitRear, true);

                //碰撞成功回调
                if (hitTarget.StateMgr.NosHitOtherHander != null)
                    hitTarget.StateMgr.NosHitOtherHander(hittedTarget, GameCar.HitCarPart.Front);

                if (hittedTarget.StateMgr.NosHitOtherHander != null)
                    hittedTarget.StateMgr.NosHitOtherHander(hitTarget, GameCar.HitCarPart.Rear);
            }
            else
            {
                // Without NOS the same split applies: a non-player hit car is pushed into a lane
                // change, while hitting the player only slows the hitter.
                if (hittedTarget.GUID != GameCarManager.PlayerCarGUID)
                {
                    float spd = hitTarget.Info.Status.Speed;
                    hitTarget.Info.Status.SpeedBeforeLimit = 0;
                    hitTarget.Info.Status.CurLimitSpeed = spd * RuleManager.Instance.RearEndSpeedRadio;
                    hitTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                    hitTarget.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
                    hitTarget.CStatus.Life -= 1;
                    if (hitTarget != null)
                        hitTarget.Animator.DipCrash();

                    // Unlike the NOS path, the hit car's PunishTime is not set inside this block;
                    // it is assigned after the branch.
                    if (hittedTarget.CurCtrllerType < GameCar.ControllerType.User)
                    {
                        hittedTarget.Info.Status.SpeedBeforeLimit = hittedTarget.Info.Status.Speed;
                        hittedTarget.Info.Status.CurLimitSpeed = spd * 1.2f;
                        hittedTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                        hittedTarget.GetCurController()._isHitMe = true;
                         
                        logs += StringUtil.Format("{0} hited to limitSpeed {1}\n", hittedTarget.GUID, hittedTarget.Info.Status.CurLimitSpeed);
                        if (hittedTarget.Info.Status.LaneIndex != 0 && hittedTarget.Info.Status.LaneIndex != 3)
                        {
                            hittedTarget.StateMgr.Direction = Random.Range(0, 2) == 0 ? -1 : 1;
                            if (hittedTarget.StateMgr.Direction == -1)
                                hittedTarget.Animator.DipLeftPlayer();
                            else
                                hittedTarget.Animator.DipRightPlayer();
                        }
                        else
                        {
                            hittedTarget.StateMgr.Direction = hittedTarget.Info.Status.LaneIndex == 0 ? 1 : -1;

                            if (hittedTarget.StateMgr.Direction == -1)
                                hittedTarget.Animator.DipLeftPlayer();
                            else
                                hittedTarget.Animator.DipRightPlayer();
                        }
                        hittedTarget.StateMgr.CurChangeLaneStatus.Continuous = false;
                    }
                    //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅
                    if (hittedTarget.GUID == ThisCar.GUID)
                        _thisCarLastHandlingAddtion = hittedTarget.Info.Status.AttrBuff.HandlingAddtion;
                    else if (hittedTarget.GUID == OtherCar.GUID)
                        _otherCarLastHandlingAddtion = hittedTarget.Info.Status.AttrBuff.HandlingAddtion;
                    if (hittedTarget.CurCtrllerType < GameCar.ControllerType.User)
                        hittedTarget.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - hittedTarget.Info.Setting.Attr.Handling;
                    hittedTarget.IsPassivity = true;
                    hittedTarget.StateMgr.ChangeState("CarChangeLaneState");

                    if (hitTarget.StateMgr.CurStateId == "CarChangeLaneState" && hitTarget.StateMgr.LastLaneIndex == hittedTarget.StateMgr.LastLaneIndex)
                    {

                        hitTarget.StateMgr.Direction = hitTarget.StateMgr.LastLaneIndex < hitTarget.Info.Status.LaneIndex ? -1 : 1;
                        hitTarget.StateMgr.CurChangeLaneStatus.Continuous = false;

                        //handling 减免现在不涉及boss和player 所以不需要判断 角色类型 直接给增幅
                        if (hitTarget.GUID == ThisCar.GUID)
                            _thisCarLastHandlingAddtion = hitTarget.Info.Status.AttrBuff.HandlingAddtion;
                        else if (hitTarget.GUID == OtherCar.GUID)
                            _otherCarLastHandlingAddtion = hitTarget.Info.Status.AttrBuff.HandlingAddtion;
                        if (hitTarget.CurCtrllerType < GameCar.ControllerType.User)
                            hitTarget.Info.Status.AttrBuff.HandlingAddtion = _hitedToChangeLaneHandling - hitTarget.Info.Setting.Attr.Handling;
                        hitTarget.IsPassivity = true;
                        hitTarget.StateMgr.ChangeState("CarChangeLaneState");
                    }

                    logs += StringUtil.Format("{0} hited to limitSpeed {1}\n", hitTarget.GUID, hitTarget.Info.Status.CurLimitSpeed);
                }
                else
                {
                    hitTarget.Info.Status.SpeedBeforeLimit = 0;
                    hitTarget.Info.Status.CurLimitSpeed = hittedTarget.Info.Status.Speed * RuleManager.Instance.RearEndSpeedRadio;
                    hitTarget.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
                    hitTarget.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
                    hitTarget.CStatus.Life -= 1;
                    if (hitTarget != null)
                        hitTarget.Animator.DipCrash();
                    logs += StringUtil.Format("{0} hited to limitSpeed {1}\n", hitTarget.GUID, hitTarget.Info.Status.CurLimitSpeed);
                    hittedTarget.StateMgr.PunishTime = 0;
                }
                //追尾音效
                hitTarget.AudioMgr.PlayAudio(hitTarget.Info.Setting.SFX.HitFront, true);

                hittedTarget.AudioMgr.PlayAudio(hitTarget.Info.Setting.SFX.HitRear, true);

                // These three writes run for both non-NOS cases and override the earlier ones. The
                // rule waits PunishDuration, the hitter's PunishTime is replaced by its Handling
                // value, and the hit car gets 0 if it is the player or PunishDuration otherwise.
                _punishTime = RuleManager.Instance.PunishDuration;
                hitTarget.StateMgr.PunishTime = hitTarget.Info.Setting.Attr.Handling;
                hittedTarget.StateMgr.PunishTime = hittedTarget.GUID == GameCarManager.PlayerCarGUID ? 0 : RuleManager.Instance.PunishDuration;

                //碰撞成功回调
                if (hitTarget.StateMgr.HitOtherCarHander != null)
                    hitTarget.StateMgr.HitOtherCarHander(hittedTarget, GameCar.HitCarPart.Front);

                if (hittedTarget.StateMgr.HitOtherCarHander != null)
                    hittedTarget.StateMgr.HitOtherCarHander(hitTarget, GameCar.HitCarPart.Rear);
            }
        }
    }
    /// <summary>
    /// Head-on collision. A car below User overturns. Any other car is slowed by
    /// HeadOnSpeedRadio, loses a life, and fires its hit callback, using the NOS callback while NOS
    /// is playing.
    /// </summary>
    void DealwithCrash(GameCar activeCar, GameCar passiveCar)
    {//回弹

        string logs = "";

        // Each car is handled on its own: a car below User overturns forwards, and any other car
        // is slowed and dips. The only link between the two halves is that the passive overturn
        // reads the active car's speed. No _punishTime is set, so the rule ends on the first
        // Update.
        if (activeCar.CurCtrllerType < GameCar.ControllerType.User)
        {//下坡车辆
            activeCar.StateMgr.RollFront = true;
            activeCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed * RuleManager.Instance.HeadOnSpeedRadio;
            activeCar.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
            activeCar.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
            activeCar.CStatus.Life -= 1;
            // Every call from CollisionAdjudge passes cars with different Reverse flags, so this
            // negation applies there. Speed 20 with a HeadOnSpeedRadio of 0.5 gives -10.
            if (activeCar.Info.Status.Reverse != passiveCar.Info.Status.Reverse)
                activeCar.Info.Status.CurLimitSpeed *= -1;
            activeCar.StateMgr.ChangeState("CarOverRollState");
            logs += StringUtil.Format("{0} is Over\n", activeCar.GUID);
        }
        else
        {//判定硬直规则，有装备硬直技能不受硬直影响

            // A car at or above User keeps its state but is limited for PunishDuration, plays its
            // own HitFront sound and reports the hit with Front.
            activeCar.Info.Status.SpeedBeforeLimit = 0;
            activeCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed * RuleManager.Instance.HeadOnSpeedRadio;
            activeCar.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
            activeCar.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
            activeCar.CStatus.Life -= 1;
            if (activeCar != null)
                activeCar.Animator.DipBigCrash();
            activeCar.AudioMgr.PlayAudio(activeCar.Info.Setting.SFX.HitFront, true);

            if (activeCar.CurNOS != null && activeCar.CurNOS.IsPlaying)
            {
                if (activeCar.StateMgr.NosHitOtherHander != null)
                    activeCar.StateMgr.NosHitOtherHander(passiveCar, GameCar.HitCarPart.Front);
            }
            else
            {
                if (activeCar.StateMgr.HitOtherCarHander != null)
                    activeCar.StateMgr.HitOtherCarHander(passiveCar, GameCar.HitCarPart.Front);
            }

            logs += StringUtil.Format("{0} slow down {1}\n", activeCar.GUID, activeCar.Info.Status.CurLimitSpeed);
        }

        if (passiveCar.CurCtrllerType < GameCar.ControllerType.User)
        {//被撞的下坡车辆
            passiveCar.StateMgr.RollFront = true;
            // The passive overturn uses the active car's Speed with no ratio applied, for
            // CurLimitTime 1, negated when the Reverse flags differ.
            passiveCar.Info.Status.CurLimitSpeed = activeCar.Info.Status.Speed;
            passiveCar.Info.Status.CurLimitTime = 1;
            if (passiveCar.Info.Status.Reverse != activeCar.Info.Status.Reverse)
                passiveCar.Info.Status.CurLimitSpeed *= -1;
            passiveCar.StateMgr.ChangeState("CarOverRollState");
            logs += StringUtil.Format("{0} is Over\n", passiveCar.GUID);
        }
        else
        {//游戏中的车辆
            // Same slow-down as the active car's, using the passive car's own speed, sound and
            // callbacks.
            passiveCar.Info.Status.SpeedBeforeLimit = 0;
            passiveCar.Info.Status.CurLimitSpeed = passiveCar.Info.Status.Speed * RuleManager.Instance.HeadOnSpeedRadio;
            passiveCar.Info.Status.CurLimitTime = RuleManager.Instance.PunishDuration;
            passiveCar.StateMgr.PunishTime = RuleManager.Instance.PunishDuration;
            passiveCar.CStatus.Life -= 1;
            if (passiveCar != null)
                passiveCar.Animator.DipBigCrash();
            passiveCar.AudioMgr.PlayAudio(passiveCar.Info.Setting.SFX.HitFront, true);

            if (passiveCar.CurNOS != null && passiveCar.CurNOS.IsPlaying)
            {
                if (passiveCar.StateMgr.NosHitOtherHander != null)
                    passiveCar.StateMgr.NosHitOtherHander(activeCar, GameCar.HitCarPart.Front);
            }
            else
            {
                if (passiveCar.StateMgr.HitOtherCarHander != null)
                    passiveCar.StateMgr.HitOtherCarHander(activeCar, GameCar.HitCarPart.Front);
            }



            logs += StringUtil.Format("{0} slow down {1}\n", passiveCar.GUID, passiveCar.Info.Status.CurLimitSpeed);
        }
    }
}
