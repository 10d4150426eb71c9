/*
 * Skill01 gives a timed handling buff with a car tint, and during a run it plays a left or right
 * effect on each lane change. The constructor subscribes to the car's lane-change events and
 * creates three effects at Dp_OriginalPoint, and the tint effect's load callback calls
 * OnCreateEffectCompleted.
 */
using UnityEngine;

public class Skill01 : Skill {
    public const string ID = "Skill01";

    private string _fxCarBuffDataName = "Effect/FX_CarBuff";
    private Color _fxCarBuffColor = new Color(0, 200f / 255f, 196f / 255f, 1);
    private Effect _fxCarBuff = null;

    private string _fxLeftDataName = "Effect/FX_Skill01_Left";
    private Effect _fxLeftSkill = null;

    private string _fxRightDataName = "Effect/FX_Skill01_Right";
    private Effect _fxRightSkill = null;

    public Skill01(GameCar car) : base(car) {
        _car.EventListener.ChangeLaneEnterHander += OnChangeLaneEnter;
        _car.EventListener.ChangeLaneExitHander += OnChangeLaneExit;

        var dummys = new System.Collections.Generic.List<Transform>();
        dummys.Add(_car.CarObj.Dp_OriginalPoint);
        // The callback casts ar.Param back to Skill01, matching the this passed as the last
        // argument.
        _fxCarBuff = new Effect(_fxCarBuffDataName, dummys, -1f, (ar) => {
            var skill = (Skill01)ar.Param;
            skill.OnCreateEffectCompleted();
        }, this);

        _fxLeftSkill = new Effect(_fxLeftDataName, dummys, -1f, (ar) => { }, this);
        _fxRightSkill = new Effect(_fxRightDataName, dummys, -1f, (ar) => { }, this);
    }

    public void OnCreateEffectCompleted() {
        // Tints the renderer on the first child of the first spawned tint object; material gives
        // that renderer its own instance, so other users of the asset keep their colour.
        MeshRenderer fxCarBuffmr = _fxCarBuff.FxObjects[0].transform.GetChild(0).GetComponent<MeshRenderer>();
        if (fxCarBuffmr != null)
            fxCarBuffmr.material.SetColor("_Color", _fxCarBuffColor);
    }

    public override void StartPlay() {
        if (CDDeltaTime <= 0) {
            base.StartPlay();

            PlayDuration = 10;
            // The handling addition set next makes base Handling plus addition equal 0.167; for
            // Handling 0.5 it is 0.167 - 0.5 = -0.333.
            _fxCarBuff.Play();

            // 由最难操作变为最简单 [主要是为了方便玩家操作,但是辅助功能导致整个游戏的难度进一步的降低]
            _car.Info.Status.AttrBuff.HandlingAddtion = 0.167f * 4 / 4f - _car.Info.Setting.Attr.Handling;
        }
    }

    /// <summary>
    /// Undoes the handling buff and stops the tint and lane-change effects once the run ends.
    /// </summary>
    protected override void OnPlayEnd() {
        base.OnPlayEnd();

        _fxCarBuff.Stop();
        _fxLeftSkill.Stop();
        _fxRightSkill.Stop();
        _car.Info.Status.AttrBuff.HandlingAddtion = 0;
    }

    private void OnChangeLaneEnter(bool bLeft) {
        // Lane-change effects only start during a run; a lane change that begins while cooling
        // down shows nothing.
        if (PlayDeltaTime > 0) {
            if (bLeft)
                _fxLeftSkill.Play();
            else
                _fxRightSkill.Play();
        }
    }

    private void OnChangeLaneExit(bool bLeft) {
        if (PlayDeltaTime > 0) {
            if (bLeft)
                _fxLeftSkill.Stop();
            else
                _fxRightSkill.Stop();
        }
    }
}
