/*
 * Drives a car's nitrous boost. While idle, Update refills PlayDeltaTime toward the car's
 * NOSDuration. StartPlay spends that time by adding acceleration and top-speed buffs and by
 * setting the vent effect colours, materials, light, audio and animator state for the current NOS
 * level. While boosting, Update counts PlayDeltaTime down and ends the boost through OnPlayEnd,
 * which calls StopPlay to clear the buffs and effects. Nothing runs until StartWork, and StopWork
 * ends any boost first. OnCreateFXCompleted must have found its material lists before StartPlay
 * swaps materials, and OnfxVentNOSCreateCompleted supplies the light.
 */
using UnityEngine;

public class SkillNOS : Skill {
    private Animator _nosAnim;

    /// <summary>
    /// Fractions of the base SpeedMax added while boosting at levels 1 to 4; for example, SpeedMax
    /// 200 at level 2 gives an addition of 50. Level 5 has no speed case, so it keeps the 0 set
    /// earlier.
    /// </summary>
    public float NOSAddition_Level1 = 0.2f;
    public float NOSAddition_Level2 = 0.25f;
    public float NOSAddition_Level3 = 0.3f;
    public float NOSAddition_Level4 = 0.35f;

    private GameObject _nosLightGb = null;

    /// <summary>
    /// Effect tint for NOS levels 1 to 5; StartPlay uses white for any level outside that range.
    /// </summary>
    private Color _comboLevel1FxClr = new Color(0f, 81f / 255f, 1f * 200f / 255f);
    private Color _comboLevel2FxClr = new Color(19f / 255f, 111f / 255f, 120f / 255f);
    private Color _comboLevel3FxClr = new Color(130f / 255f, 80f / 255f, 0f);
    private Color _comboLevel4FxClr = new Color(180f / 255f, 30f / 255f, 0f);
    private Color _comboLevel5FxClr = new Color(160f / 255f, 0f, 1f * 255f / 255f);

    public bool IsPlaying = false;

    public float NOSDurationMin = 0.5f;
    public float NOSCD = 2.5f;

    public bool CanExitNOS = true;
    public bool CanEnterNOS = true;

    /// <summary>
    /// Idle refill adds deltaTime * 3.3 / FillNOSTime each frame. With the default of 10 that is
    /// 0.33 per second, so a NOSDuration of 3.3 fills in 10 seconds.
    /// </summary>
    public float FillNOSTime = 10;

    private float _nosDurationMin = 0f;
    private float _nosCD = 0f;
    private bool _startWork = false;

    /// <summary>
    /// skill name
    /// Do Not change this name, this is a critical stem
    /// </summary>
    public static string ID = "SkillNOS";

    /// <summary>
    /// Nos skill manager
    /// </summary>
    /// <param name="car">the car this skill beyond to</param>
    public SkillNOS(GameCar car) : base(car) {
        if (car.GUID == GameCarManager.PlayerCarGUID) {
        }
        // The gauge starts empty and begins filling only after StartWork.
        PlayDeltaTime = 0f;

        _startWork = false;

        // The Animator may be missing; both uses of the "Spring" flag check it for null.
        _nosAnim = _car.CarObj.DataObj.GetComponent<Animator>();
    }

    /// <summary>
    /// Scans the MaterialList components on the first vent effect object and keeps the two lists
    /// matched by name. StartPlay indexes their Materials by level minus one, so each list needs an
    /// entry for every NOS level reached.
    /// </summary>
    public void OnCreateFXCompleted(string dataName, Effect fx) {
        var materialLists = _car._fxVentNOS.FxObjects[0].GetComponents<MaterialList>();
        for (int i = 0; i < materialLists.Length; i++) {
            var materialList = materialLists[i];
            if (materialList.Name == "qian_nei")
                _fxVentNOSMatList1 = materialList;
            else if (materialList.Name == "fire")
                _fxVentNOSMatList2 = materialList;
        }
    }


    public MaterialList _fxVentNOSMatList1 = null;
    public MaterialList _fxVentNOSMatList2 = null;

    /// <summary>
    /// start work
    /// </summary>
    public void StartWork() {
        _startWork = true;
    }

    /// <summary>
    /// stop work
    /// </summary>
    public void StopWork() {
        StopPlay();
        _startWork = false;
    }

    /// <summary>
    /// call this method when user triger NOS
    /// </summary>
    public override void StartPlay() {
        IsPlaying = true;

        _nosDurationMin = NOSDurationMin;
        _nosCD = NOSCD;


        // The level comes from the current combo, capped at the car's NOSLevel setting and raised
        // to at least 1. For example, combo 7 with NOSLevel 4 gives 4, and combo 0 gives 1.
        _car.CurrentNOSLevel = _car.Info.Status.CurCombo;//combo max
        if (_car.CurrentNOSLevel > _car.GCSetting.NOSLevel) _car.CurrentNOSLevel = _car.GCSetting.NOSLevel;//level max
        else if (_car.CurrentNOSLevel < 1) _car.CurrentNOSLevel = 1;

        // The acceleration buff is always 1.5 times the base acceleration, whatever the level.
        _car.Info.Status.AttrBuff.AccelerationAddtion = _car.Info.Setting.Attr.Acceleration * 1.5f;

        // Reset first, so a level without a speed case ends up with no speed bonus instead of a
        // leftover one.
        _car.Info.Status.AttrBuff.SpeedMaxAddtion = 0f;

        Color fxClr = Color.white;


        switch (_car.CurrentNOSLevel) {
            case 1:
                fxClr = _comboLevel1FxClr;
                break;
            case 2:
                fxClr = _comboLevel2FxClr;
                break;
            case 3:
                fxClr = _comboLevel3FxClr;
                break;
            case 4:
                fxClr = _comboLevel4FxClr;
                break;
            case 5:
                fxClr = _comboLevel5FxClr;
                break;
        }

        if ((_car._fxVentNOS != null) && (_car._fxVentNOS.FxObjects != null)) {
            for (int i = 0; i < _car._fxVentNOS.FxObjects.Length; i++) {
                GameObject obj = _car._fxVentNOS.FxObjects[i];
                for (int j = 0; j < obj.transform.childCount; j++) {
                    Transform child = obj.transform.GetChild(j);
                    ParticleSystemRenderer ps = child.GetComponent<ParticleSystemRenderer>();
                    if (ps != null) {
                        // Renderer.materials returns the renderer's own material instances, so
                        // tinting them leaves the shared assets unchanged.
                        Material[] test = ps.materials;
                        for (int k = 0; k < test.Length; k++) {
                            if (test[k].name.Contains("FX_VentNOSFlare"))
                                test[k].SetColor("_TintColor", fxClr);
                            if (test[k].name.Contains("FX_VentNOSB"))
                                test[k].SetColor("_Color", fxClr);
                        }
                        // Burst and fire materials are swapped for the level's entry in the lists
                        // found by OnCreateFXCompleted; level 3 uses Materials[2].
                        if (ps.material.name.StartsWith("FX Comic Burst"))
                            ps.material = _fxVentNOSMatList1.Materials[_car.CurrentNOSLevel - 1];
                        else if (ps.material.name.StartsWith("FX_VentNOS_Fire"))
                            ps.material = _fxVentNOSMatList2.Materials[_car.CurrentNOSLevel - 1];

                    }
                    TrailRenderer tr = child.GetComponent<TrailRenderer>();
                    if (tr != null) {
                        Material[] test = tr.materials;
                        for (int k = 0; k < test.Length; k++) {
                            if (test[k].name.Contains("FX_VentNOS"))
                                test[k].SetColor("_Color", fxClr);
                        }
                    }
                }
            }
            _car._fxVentNOS.Play();
        }
        if (_nosLightGb != null) {
            _nosLightGb.GetComponent<Light>().color = fxClr;
            _nosLightGb.SetActive(true);
        }

        // The brake-light trail effect is looked up under an "Effect/" prefix; it is played here
        // and stopped in StopPlay.
        if (_car.Effects.ContainsKey("Effect/" + _car.Info.Setting.FX.BrakeLightTrialDataName))
            _car.Effects["Effect/" + _car.Info.Setting.FX.BrakeLightTrialDataName].Play();
        switch (_car.CurrentNOSLevel) {
            case 1: _car.Info.Status.AttrBuff.SpeedMaxAddtion = _car.Info.Setting.Attr.SpeedMax * NOSAddition_Level1; break;
            case 2: _car.Info.Status.AttrBuff.SpeedMaxAddtion = _car.Info.Setting.Attr.SpeedMax * NOSAddition_Level2; break;
            case 3: _car.Info.Status.AttrBuff.SpeedMaxAddtion = _car.Info.Setting.Attr.SpeedMax * NOSAddition_Level3; break;
            case 4: _car.Info.Status.AttrBuff.SpeedMaxAddtion = _car.Info.Setting.Attr.SpeedMax * NOSAddition_Level4; break;
        }
        _car.GCAudio.StartNOS(_car.CurrentNOSLevel);

        _car.EventListener.OnNOSEnter(_car.CurrentNOSLevel);//event listener


        if (_nosAnim != null)
            _nosAnim.SetBool("Spring", true);
    }

    /// <summary>
    /// call this method when user stoped NOS
    /// </summary>
    public override void StopPlay() {
        // Stopping clears both buffs to 0 and resets PlayDeltaTime to 0. Ending early therefore
        // discards any remaining boost, and the gauge refills from empty.
        if (_car.Effects.ContainsKey("Effect/" + _car.Info.Setting.FX.VentFireDataName))
            _car.Effects["Effect/" + _car.Info.Setting.FX.VentFireDataName].Stop();

        if (_car.Effects.ContainsKey("Effect/" + _car.Info.Setting.FX.BrakeLightTrialDataName))
            _car.Effects["Effect/" + _car.Info.Setting.FX.BrakeLightTrialDataName].Stop();

        _car.Info.Status.AttrBuff.AccelerationAddtion = 0f;
        _car.Info.Status.AttrBuff.SpeedMaxAddtion = 0f;

        if (_car._fxVentNOS != null)
            _car._fxVentNOS.Stop();
        if (_nosLightGb != null)
            _nosLightGb.SetActive(false);

        _car.GCAudio.StopNOS();

        _car.EventListener.OnNOSExit(_car.CurrentNOSLevel);//event listener

        IsPlaying = false;
        PlayDeltaTime = 0f;
        _nosCD = NOSCD;


        if (_nosAnim != null)
            _nosAnim.SetBool("Spring", false);
    }

    /// <summary>
    /// on part skill play ended
    /// </summary>
    override protected void OnPlayEnd() {
        // Runs when the counted-down time is used up; the StopPlay call afterwards removes the
        // buffs and fires OnNOSExit.
        IsPlaying = false;
        base.OnPlayEnd();

        StopPlay();
    }

    /// <summary>
    /// update, call this method contiuously 
    /// </summary>
    override public void Update() {
        if (!_startWork)
            return;

        // The cooldown counts down by frame time and is clamped at 0. The handler fires only when
        // the value actually changes, which skips frames with a deltaTime of 0.
        if (CDDeltaTime > 0) {
            float cdbef = CDDeltaTime;
            float cdnew = CDDeltaTime - Time.deltaTime;
            if (cdbef != cdnew) {
                CDDeltaTime = cdnew;
                if (CDDeltaTime <= 0) CDDeltaTime = 0f;
                if (CDTimeChangedHander != null)
                    CDTimeChangedHander(CDDeltaTime);
            }
        }

        if (IsPlaying) {
            // PlayDeltaTime may dip below zero for one frame; the next frame sets it to 0 and ends
            // the boost.
            if (PlayDeltaTime > 0) {
                PlayDeltaTime -= Time.deltaTime;
                if (PlayTimeChangedHander != null)
                    PlayTimeChangedHander(PlayDeltaTime);
            } else {
                PlayDeltaTime = 0;
                _nosCD = NOSCD;
                OnPlayEnd();
            }
        } else {
            // Refill, as worked through at FillNOSTime, clamped to the car's NOSDuration.
            PlayDeltaTime += Time.deltaTime * 3.3f / FillNOSTime;
            if (PlayDeltaTime > _car.GCSetting.NOSDuration)
                PlayDeltaTime = _car.GCSetting.NOSDuration;
        }
    }

    /// <summary>
    /// Moves the vent effect's "Point light" child under the car's gas-light mount with an identity
    /// local transform. It is kept so StartPlay can tint and show it and StopPlay can hide it.
    /// </summary>
    public void OnfxVentNOSCreateCompleted() {
        if (_car._fxVentNOS != null && _car._fxVentNOS.FxObjects.Length > 0 && _car._fxVentNOS.FxObjects[0] != null) {
            var lightGo = _car._fxVentNOS.FxObjects[0].transform.Find("Point light");
            if (lightGo != null) {
                lightGo.parent = _car.CarObj.Dp_GasLight_01;
                lightGo.transform.localPosition = Vector3.zero;
                lightGo.transform.localEulerAngles = Vector3.zero;
                lightGo.transform.localScale = Vector3.one;
                _nosLightGb = lightGo.gameObject;
            }

        }
    }
}
