/*
 * Skill03 gives the car and its seated characters one replacement material for a run and sets the
 * car's IgnoreCol flag, then restores the original materials and clears the flag when the run
 * ends. The replacement comes from a child of the loaded effect. Once it is found,
 * OnChangeBodyCompleted caches each renderer's original material array and a same-length array
 * filled with the replacement. The car's body-change event reruns that caching, while StartPlay
 * and OnPlayEnd rebuild the wheel and seat caches when they are missing.
 */
using UnityEngine;

public class Skill03 : Skill {
    public const string ID = "Skill03";

    /// <summary>
    /// A single material copied into every slot of each replace array; it is null until the effect
    /// has loaded.
    /// </summary>
    private Material _replaceMat;

    private MeshRenderer _carBodyRenderer;
    private MatInfo _carBodyMatInfo;

    private MeshRenderer _carDoorRenderer;
    /// <summary>
    /// Door and steering keep separate original and replacement arrays; they stay null on a car
    /// without those parts, and the null checks in StartPlay and OnPlayEnd skip them.
    /// </summary>
    private Material[] _carDoorMats;
    private Material[] _carDoorReplaceMats;

    private MeshRenderer _carSteerRenderer;
    private Material[] _carSteerMats;
    private Material[] _carSteerReplaceMats;

    private MeshRenderer[] _carWheelRenderers;
    /// <summary>
    /// Read from the first wheel only and shared by all wheels.
    /// </summary>
    private Material[] _carWheelMats;
    private Material[] _carWheelReplaceMats;

    private SkinnedMeshRenderer[] _cha_Seat_FL_Renderers;
    /// <summary>
    /// One entry per skinned renderer of the front-left seated character, indexed like the renderer
    /// array.
    /// </summary>
    private MatInfo[] _cha_Seat_FL_MatInfos;

    private SkinnedMeshRenderer[] _cha_Seat_FR_Renderers;
    private MatInfo[] _cha_Seat_FR_MatInfos;

    private string _fxDataName = "Effect/FX_Skill03";
    private Effect _fxSkill = null;

    public Skill03(GameCar car) : base(car) {
        _car.EventListener.ChangeBodyCompletedHander += OnChangeBodyCompleted;

        var dummys = new System.Collections.Generic.List<Transform>();
        dummys.Add(_car.CarObj.Dp_OriginalPoint);

        // The load callback hands the skill back through ar.Param so it can pull the replacement
        // material from the spawned effect.
        _fxSkill = new Effect(_fxDataName, dummys, -1f, (ar) => {
            var skill = (Skill03)ar.Param;
            skill.OnCreateEffectCompleted();
        }, this);
    }

    public void OnCreateEffectCompleted() {
        // Unity's material getter gives an instance owned by this renderer; that instance is what
        // every replace array holds.
        MeshRenderer mr = _fxSkill.FxObjects[0].transform.Find("ReplaceMaterial").GetComponent<MeshRenderer>();
        if (mr != null)
            _replaceMat = mr.material;

        // Caching waits for the material, so the replace arrays are built with it rather than with
        // null.
        if (_replaceMat != null)
            OnChangeBodyCompleted();
        else
            Debug.LogWarning("Skill03 : not find replaceMat");
    }

    public override void StartPlay() {
        if (CDDeltaTime <= 0) {
            base.StartPlay();

            _fxSkill.Play();

            // The body renderer must already be cached by OnChangeBodyCompleted; this line fails
            // if the effect has not loaded yet. A car without a door or steering skips those.
            _carBodyRenderer.materials = _carBodyMatInfo.ReplaceMats;
            if (_carDoorRenderer != null)
                _carDoorRenderer.materials = _carDoorReplaceMats;
            if (_carSteerRenderer != null)
                _carSteerRenderer.materials = _carSteerReplaceMats;

            // The first wheel renderer is null when wheels were never cached or were destroyed and
            // replaced, and in either case the cache is rebuilt from the current wheels before the
            // swap.
            if (_carWheelRenderers == null || _carWheelRenderers[0] == null)
                InitWheelMatInfo();

            if (_carWheelRenderers != null && _carWheelRenderers[0] != null) {
                for (int i = 0; i < _carWheelRenderers.Length; i++)
                    _carWheelRenderers[i].materials = _carWheelReplaceMats;
            }

            // This runs before the swap, so materials read here are still the characters' own.
            if (_cha_Seat_FL_Renderers == null || _cha_Seat_FR_Renderers == null)
                InitChaMatInfo();

            if (_cha_Seat_FL_Renderers != null) {
                for (int i = 0; i < _cha_Seat_FL_Renderers.Length; i++)
                    _cha_Seat_FL_Renderers[i].materials = _cha_Seat_FL_MatInfos[i].ReplaceMats;
            }
            if (_cha_Seat_FR_Renderers != null) {
                for (int i = 0; i < _cha_Seat_FR_Renderers.Length; i++)
                    _cha_Seat_FR_Renderers[i].materials = _cha_Seat_FR_MatInfos[i].ReplaceMats;
            }

            _car.Info.Status.AttrBuff.IgnoreCol = true;
        }
    }

    protected override void OnPlayEnd() {
        base.OnPlayEnd();

        _fxSkill.Stop();

        _carBodyRenderer.materials = _carBodyMatInfo.OriginalMats;
        if (_carDoorRenderer != null)
            _carDoorRenderer.materials = _carDoorMats;
        if (_carSteerRenderer != null)
            _carSteerRenderer.materials = _carSteerMats;

        // Wheels replaced during the run are read again here, so their current materials become
        // the originals restored below.
        if (_carWheelRenderers == null || _carWheelRenderers[0] == null)
            InitWheelMatInfo();

        if (_carWheelRenderers != null && _carWheelRenderers[0] != null) {
            for (int i = 0; i < _carWheelRenderers.Length; i++)
                _carWheelRenderers[i].materials = _carWheelMats;
        }

        // Only when no seat was cached, so a ghosted seat's materials are not taken as originals.
        if (_cha_Seat_FL_Renderers == null && _cha_Seat_FR_Renderers == null)
            InitChaMatInfo();

        if (_cha_Seat_FL_Renderers != null) {
            for (int i = 0; i < _cha_Seat_FL_Renderers.Length; i++)
                _cha_Seat_FL_Renderers[i].materials = _cha_Seat_FL_MatInfos[i].OriginalMats;
        }
        if (_cha_Seat_FR_Renderers != null) {
            for (int i = 0; i < _cha_Seat_FR_Renderers.Length; i++)
                _cha_Seat_FR_Renderers[i].materials = _cha_Seat_FR_MatInfos[i].OriginalMats;
        }

        _car.Info.Status.AttrBuff.IgnoreCol = false;
    }

    private void OnChangeBodyCompleted() {
        // The body is read again on each call. If the body changes before the effect has loaded,
        // _replaceMat is null and the replace arrays hold nulls until OnCreateEffectCompleted runs
        // this again.
        _carBodyRenderer = _car.CarObj.BodyMeshRenderObj.GetComponent<MeshRenderer>();
        _carBodyMatInfo.OriginalMats = _carBodyRenderer.materials;
        // The array has the same length as the original one, so each material slot gets the
        // replacement; for example, a body with 3 materials gets 3 copies.
        _carBodyMatInfo.ReplaceMats = new Material[_carBodyMatInfo.OriginalMats.Length];
        for (int i = 0; i < _carBodyMatInfo.ReplaceMats.Length; i++)
            _carBodyMatInfo.ReplaceMats[i] = _replaceMat;

        // Find returns null on a car without a door, and the door fields then keep whatever they
        // held before.
        var go = _car.CarObj.DataObj.Find("Door");
        if (go != null) {
            _carDoorRenderer = go.GetComponent<MeshRenderer>();
            if (_carDoorRenderer != null) {
                _carDoorMats = _carDoorRenderer.materials;
                _carDoorReplaceMats = new Material[_carDoorMats.Length];
                for (int i = 0; i < _carDoorReplaceMats.Length; i++)
                    _carDoorReplaceMats[i] = _replaceMat;
            }
        }

        go = _car.CarObj.DataObj.Find("Steering");
        if (go != null) {
            _carSteerRenderer = _car.CarObj.DataObj.Find("Steering").GetComponent<MeshRenderer>();
            if (_carSteerRenderer != null) {
                _carSteerMats = _carSteerRenderer.materials;
                _carSteerReplaceMats = new Material[_carSteerMats.Length];
                for (int i = 0; i < _carSteerReplaceMats.Length; i++)
                    _carSteerReplaceMats[i] = _replaceMat;
            }
        }

        // Wheel and seat caches are rebuilt with every body change too.
        InitWheelMatInfo();
        InitChaMatInfo();
    }

    private void InitWheelMatInfo() {
        // Sized to the wheel list; each entry is the first MeshRenderer under that wheel object
        // and may be null.
        _carWheelRenderers = new MeshRenderer[_car.CarObj.WheelObjs.Count];
        for (int i = 0; i < _carWheelRenderers.Length; i++)
            _carWheelRenderers[i] = _car.CarObj.WheelObjs[i].GetComponentInChildren<MeshRenderer>();

        // Only the first wheel's materials are read; StartPlay and OnPlayEnd give every wheel
        // these arrays.
        if (_carWheelRenderers[0] != null) {
            _carWheelMats = _carWheelRenderers[0].materials;
            _carWheelReplaceMats = new Material[_carWheelMats.Length];
            for (int i = 0; i < _carWheelReplaceMats.Length; i++)
                _carWheelReplaceMats[i] = _replaceMat;
        }
    }

    private void InitChaMatInfo() {
        // Only the first child of each seat point is treated as the character; an empty or missing
        // seat leaves its cache as it was.
        if (_car.CarObj.Dp_Seat_FL != null && _car.CarObj.Dp_Seat_FL.childCount != 0) {
            // GetComponentsInChildren also searches the child itself, so a renderer on the
            // character root is included.
            _cha_Seat_FL_Renderers = _car.CarObj.Dp_Seat_FL.GetChild(0).GetComponentsInChildren<SkinnedMeshRenderer>();
            if (_cha_Seat_FL_Renderers != null) {
                _cha_Seat_FL_MatInfos = new MatInfo[_cha_Seat_FL_Renderers.Length];
                for (int i = 0; i < _cha_Seat_FL_MatInfos.Length; i++) {
                    _cha_Seat_FL_MatInfos[i].OriginalMats = _cha_Seat_FL_Renderers[i].materials;
                    // Each renderer gets its own replace array, sized to its own material count.
                    _cha_Seat_FL_MatInfos[i].ReplaceMats = new Material[_cha_Seat_FL_MatInfos[i].OriginalMats.Length];
                    for (int j = 0; j < _cha_Seat_FL_MatInfos[i].ReplaceMats.Length; j++)
                        _cha_Seat_FL_MatInfos[i].ReplaceMats[j] = _replaceMat;
                }
            }
        }

        if (_car.CarObj.Dp_Seat_FR != null && _car.CarObj.Dp_Seat_FR.childCount != 0) {
            // The front-right seat is cached the same way as the front-left.
            _cha_Seat_FR_Renderers = _car.CarObj.Dp_Seat_FR.GetChild(0).GetComponentsInChildren<SkinnedMeshRenderer>();
            if (_cha_Seat_FR_Renderers != null) {
                _cha_Seat_FR_MatInfos = new MatInfo[_cha_Seat_FR_Renderers.Length];
                for (int i = 0; i < _cha_Seat_FR_MatInfos.Length; i++) {
                    _cha_Seat_FR_MatInfos[i].OriginalMats = _cha_Seat_FR_Renderers[i].materials;
                    _cha_Seat_FR_MatInfos[i].ReplaceMats = new Material[_cha_Seat_FR_MatInfos[i].OriginalMats.Length];
                    for (int j = 0; j < _cha_Seat_FR_MatInfos[i].ReplaceMats.Length; j++)
                        _cha_Seat_FR_MatInfos[i].ReplaceMats[j] = _replaceMat;
                }
            }
        }
    }
}
