/*
 * Sets up one block from named children and switches the parts it found on or off. Init must run
 * first. It caches the transform, the parent's SceneSetting, the "Raceway" child's RacewayObject,
 * the "EndPoint" child, an optional "SceneHide" object and two optional camera children with
 * LookatTarget components. The toggle methods act only on what Init found.
 */
using UnityEngine;

using UnityStandardAssets.Cameras;

public class BlockObject : MonoBehaviour
{
    public bool IsInit = false;

    public Transform ThisTransform = null;
    public SceneSetting ParentSceneSetting = null;

    public RacewayObject RacewayObj = null;
    public Transform EndPoint = null;

    public GameObject SceneHideObj = null;

    private Transform _cctv1Obj = null;
    private LookatTarget _cctv1 = null;
    private Transform _cctv2Obj = null;
    private LookatTarget _cctv2 = null;

    public void Init()
    {
        ThisTransform = transform;
        ParentSceneSetting = ThisTransform.parent.GetComponent<SceneSetting>();
        // The "Raceway" child with a RacewayObject is required, while SceneHide and the cameras
        // may be absent.
        RacewayObj = ThisTransform.Find("Raceway").GetComponent<RacewayObject>();
        // ParentBlock is assigned before RacewayObj.Init is called, so that call already sees this
        // block.
        RacewayObj.ParentBlock = this;
        RacewayObj.Init();
        EndPoint = ThisTransform.Find("EndPoint");
        Transform sceneHideTran = ThisTransform.Find("SceneHide");
        if (sceneHideTran != null) SceneHideObj = sceneHideTran.gameObject;

        _cctv1Obj = ThisTransform.Find("Cameras/CctvCamera01");
        if (_cctv1Obj != null) _cctv1 = _cctv1Obj.GetComponent<LookatTarget>();
        _cctv2Obj = ThisTransform.Find("Cameras/CctvCamera02");
        if (_cctv2Obj != null) _cctv2 = _cctv2Obj.GetComponent<LookatTarget>();
        IsInit = true;
    }

    public void ToggleCCTVCamera(int laneIndex, bool on, Transform target)
    {
        if (on && target == null) Debug.LogWarning("ToggleCCTVCamera no target!");
        // Lanes 0 and 1 drive the first camera and lanes 2 and 3 the second; any other index
        // changes nothing. The target is set even when switching off, and a missing target only
        // logs a warning.
        switch (laneIndex)
        {
            case 0:
            case 1:
                if (_cctv1Obj != null && _cctv1 != null)
                {
                    _cctv1Obj.gameObject.SetActive(on);
                    _cctv1.SetTarget(target);
                }
                break;
            case 2:
            case 3:
                if (_cctv2Obj != null && _cctv2 != null)
                {
                    _cctv2Obj.gameObject.SetActive(on);
                    _cctv2.SetTarget(target);
                }
                break;
        }
    }

    public void ToggleSceneHide(bool on)
    {
        if (SceneHideObj != null)
        {
            // SetActive is called only when the state actually changes.
            if (on && !SceneHideObj.activeSelf)
            {
                SceneHideObj.SetActive(true);
            }
            else if (!on && SceneHideObj.activeSelf)
            {
                SceneHideObj.SetActive(false);
            }
        }
    }

    public void SetReflectTexture(Texture refTex)
    {
        Transform sceneTran = ThisTransform.Find("Scene/Static");
        if (sceneTran != null)
        {
            // Reading Renderer.materials gives per-renderer material copies, so refTex is set as
            // _ReflectionTex on those copies, only where the shader name contains that text.
            MeshRenderer[] mrs = sceneTran.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < mrs.Length; ++i)
            {
                for (int j = 0; j < mrs[i].materials.Length; ++j)
                {
                    if (mrs[i].materials[j].shader.name.Contains("RealtimeReflectionInWaterFlow"))
                        mrs[i].materials[j].SetTexture("_ReflectionTex", refTex);
                }
            }
        }
    }

    void Start()
    {

    }
}
