/*
 * Skill02 shows a car tint for a run and plays a boost effect whenever the car's NOS starts during
 * that run. The NOS events subscribed in the constructor route boost starts and stops here, and
 * the tint effect's load callback applies the colour.
 */
using UnityEngine;

public class Skill02 : Skill {
    public const string ID = "Skill02";

    private string _fxCarBuffDataName = "Effect/FX_CarBuff";
    private Color _fxCarBuffColor = new Color(255f / 255f, 140f / 255f, 0, 1);
    private Effect _fxCarBuff = null;

    private string _fxDataName = "Effect/FX_Skill02";
    private Effect _fxSkill = null;

    public Skill02(GameCar car) : base(car) {
        _car.EventListener.NOSEnterHander += OnNOSEnter;
        _car.EventListener.NOSExitHander += OnNOSExit;

        var dummys = new System.Collections.Generic.List<Transform>();
        dummys.Add(car.CarObj.Dp_OriginalPoint);
        _fxCarBuff = new Effect(_fxCarBuffDataName, dummys, -1f, (ar) => {
            var skill = (Skill02)ar.Param;
            skill.OnCreateEffectCompleted();
        }, this);
        _fxSkill = new Effect(_fxDataName, dummys, -1f, (ar) => { }, this);
    }

    public void OnCreateEffectCompleted() {
        // Colours the first child of the first spawned tint object, in the same way as Skill01 but
        // with this skill's own colour.
        MeshRenderer fxCarBuffmr = _fxCarBuff.FxObjects[0].transform.GetChild(0).GetComponent<MeshRenderer>();
        if (fxCarBuffmr != null)
            fxCarBuffmr.material.SetColor("_Color", _fxCarBuffColor);
    }

    public override void StartPlay() {
        if (CDDeltaTime <= 0) {
            base.StartPlay();

            _fxCarBuff.Play();
        }
    }

    protected override void OnPlayEnd() {
        base.OnPlayEnd();
        _fxCarBuff.Stop();
        _fxSkill.Stop();
    }

    private void OnNOSEnter(int level) {
        // A boost started outside a run shows no effect, even if a run begins before the boost
        // ends.
        if (PlayDeltaTime > 0) {
            _fxSkill.Play();
        }
    }

    /// <summary>
    /// If the run ends mid-boost, this stop is skipped because PlayDeltaTime is already zero;
    /// OnPlayEnd has stopped the effect then.
    /// </summary>
    private void OnNOSExit(int level) {
        if (PlayDeltaTime > 0) {
            _fxSkill.Stop();
        }
    }
}
