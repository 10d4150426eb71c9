using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Relay between a car's detection and motion code and whoever subscribes. Each On* method invokes
/// its delegate only when one is assigned, so raising an event with no subscriber is a no-op.
/// </summary>
public class CarEventListener
{
    /// <summary>
    /// 当车辆检测的射线检测到碰撞体时
    /// </summary>
    public System.Action<RaycastHit> RaycastHitHander;

    /// <summary>
    /// 当车辆检测的射线检测到其它车辆时
    /// </summary>
    public System.Action<List<RaycastHit>> RaycastHitCarHander;

    /// <summary>
    /// 当连击成功时
    /// </summary>
    public System.Action<int, int> ComboChangedHander;

    /// <summary>
    /// 连击CD变化
    /// </summary>
    public System.Action<int, float> ComboCDChangedHander;

    /// <summary>
    /// 当尾气触发并进入时
    /// </summary>
    public System.Action<int> NOSEnterHander;

    /// <summary>
    /// 当尾气触发并退出时
    /// </summary>
    public System.Action<int> NOSExitHander;

    /// <summary>
    /// 复活事件
    /// </summary>
    public System.Action ReSpawnHander;

    /// <summary>
    /// 变身完成时
    /// </summary>
    public System.Action ChangeBodyCompletedHander;

    /// <summary>
    /// 进入子弹时间模式
    /// </summary>
    public System.Action BulletTimeEnterHander;

    /// <summary>
    /// 角色死亡
    /// </summary>
    public System.Action GameOverHander;

    /// <summary>
    /// 当换道进入时
    /// </summary>
    public System.Action<bool> ChangeLaneEnterHander;

    /// <summary>
    /// 当换道退出时
    /// </summary>
    public System.Action<bool> ChangeLaneExitHander;

    /// <summary>
    /// 急加速事件
    /// </summary>
    public System.Action SuddenAccelerateHander;

    /// <summary>
    /// 急减速事件
    /// </summary>
    public System.Action SuddenDecelerateHander;

    /// <summary>
    /// 限速恢复
    /// </summary>
    public System.Action AfterLimitSpeedHander;

    /// <summary>
    /// 达到检查点
    /// </summary>
    public System.Action ArriveCheckPointHander;

    /// <summary>
    /// 触发方向盘射线检测
    /// </summary>
    public void OnRaycastHit(RaycastHit hit)
    {
        // Plain delegate fields: assigning with = replaces every earlier subscriber, while +=
        // chains them.
        if(RaycastHitHander != null)
            RaycastHitHander(hit);
    }

    /// <summary>
    /// 触发方向盘射线检测车辆
    /// </summary>
    public void OnRaycastHitCar(List<RaycastHit> hits)
    {
        // The list handed over is the sensor's reused buffer, so a handler must copy it if it
        // keeps it past the call.
        if (RaycastHitCarHander != null)
            RaycastHitCarHander(hits);
    }

    /// <summary>
    /// 触发连击
    /// </summary>
    public void OnComboChanged(int comboLevel, int combo)
    {
        // Arguments are passed through unchanged; no check is made here on the level or count.
        if (ComboChangedHander != null)
            ComboChangedHander(comboLevel, combo);
    }

    /// <summary>
    /// 触发连击CD
    /// </summary>
    public void OnComboCDChanged(int comboLevel, float cd)
    {
        if (ComboCDChangedHander != null)
            ComboCDChangedHander(comboLevel, cd);
    }

    /// <summary>
    /// 触发尾气进入
    /// </summary>
    public void OnNOSEnter(int level)
    {
        if (NOSEnterHander != null)
            NOSEnterHander(level);
    }

    /// <summary>
    /// 触发尾气退出
    /// </summary>
    public void OnNOSExit(int level)
    {
        if (NOSExitHander != null)
            NOSExitHander(level);
    }

    /// <summary>
    /// 触发复活
    /// </summary>
    public void OnReSpawn()
    {
        if (ReSpawnHander != null)
            ReSpawnHander();
    }

    /// <summary>
    /// 触发变身完成
    /// </summary>
    public void OnChangeBodyCompleted()
    {
        if (ChangeBodyCompletedHander != null)
            ChangeBodyCompletedHander();
    }

    /// <summary>
    /// 触发进入子弹时间
    /// </summary>
    public void OnBulletTimeEnter()
    {
        if (BulletTimeEnterHander != null)
            BulletTimeEnterHander();
    }

    /// <summary>
    /// 触发角色死亡
    /// </summary>
    public void OnGameOver()
    {
        if (GameOverHander != null)
            GameOverHander();
    }

    /// <summary>
    /// 触发换道进入
    /// </summary>
    public void OnChangeLaneEnter(bool bLeft)
    {
        if (ChangeLaneEnterHander != null)
            ChangeLaneEnterHander(bLeft);
    }

    /// <summary>
    /// 触发换道退出
    /// </summary>
    public void OnChangeLaneExit(bool bLeft)
    {
        if (ChangeLaneExitHander != null)
            ChangeLaneExitHander(bLeft);
    }
    /// <summary>
    /// 触发急加速
    /// </summary>
    public void OnSuddenAccelerate()
    {
        if (SuddenAccelerateHander != null)
            SuddenAccelerateHander();
    }

    /// <summary>
    /// 触发急减速
    /// </summary>
    public void OnSuddenDecelerate()
    {
        if (SuddenDecelerateHander != null)
            SuddenDecelerateHander();
    }

    /// <summary>
    /// 触发限速恢复
    /// </summary>
    public void OnAfterLimitSpeed()
    {
        // Raised once when a timed speed limit runs out, before the speed is restored.
        if (AfterLimitSpeedHander != null)
            AfterLimitSpeedHander();
    }

    /// <summary>
    /// 触发到达检查点
    /// </summary>
    public void OnArriveCheckPoint()
    {
        if (ArriveCheckPointHander != null)
            ArriveCheckPointHander();
    }
}
