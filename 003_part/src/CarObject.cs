/*
 * Assembles a car under a given root object and keeps it up to date: it builds a BodyMesh holder
 * with WheelMeshs and ChassisMesh beneath it, each with an EffectRoot. It parents a loaded data
 * model onto the chassis, clones the model's wheel meshes onto holders placed at its wheel
 * markers, and mirrors the model's named D_* markers as attachment points under the effect roots.
 * Init stores the car, callback and root, hides the root and runs Assemble. Assemble reuses a
 * model already under the chassis or attaches the one passed in, and InitBody then wires meshes,
 * paint, wheels and points, records lengths, sets IsCreated and calls the completion callback
 * once. ChangeBody loads a replacement model asynchronously, and OnBodyCreate swaps it in and
 * refreshes the points through UpdateBody. Paint, reflection and decal methods write into each
 * renderer's own materials, and Update, OnGUI and OnAnimatorMove forward to optional delegates.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every marker, mesh and holder is looked up with Transform.Find by exact name. A name with no
/// slash matches only a direct child, so the D_* markers and the Body, Door, Steering, Top, Wheel
/// and Wheel1 meshes must sit directly under DataObj.
/// </summary>
public class CarObject : MonoBehaviour
{
    /// <summary>
    /// Called from Update each frame when set; null means the frame does nothing here.
    /// </summary>
    public System.Action UpdateEventHander = null;
    /// <summary>
    /// Called from OnGUI, which Unity may run several times per frame; null means nothing runs.
    /// </summary>
    public System.Action OnGUIEventHander = null;
    /// <summary>
    /// Called from OnAnimatorMove when set; with no handler assigned, this component does nothing
    /// in that callback.
    /// </summary>
    public System.Action AnimatorMoveEventHander = null;

    /// <summary>
    /// Assigned by Init. Assemble finds or builds "BodyMesh" under it, and both decal methods
    /// search "BodyMesh" under it again by name.
    /// </summary>
    [Tooltip("车辆根节点(GUID命名)")] public Transform CarRootObj;
    /// <summary>
    /// The model instance parented under the chassis mesh, where markers and mesh parts are found.
    /// It is assigned in Assemble or OnAssembleCreate, and OnBodyCreate replaces it.
    /// </summary>
    public Transform DataObj = null;

    // MayaData
    // Lod01_Body/[D_BodyPaint_R/PaintArea]
    // D_Door_FR/[D_DoorPaint_R/PaintArea]
    // Lod01_Top/[D_Windshield_R/Windshield]
    public bool ShowInfo = false;
    /// <summary>
    /// Direct child "Body" of DataObj. It is null when the model has none, and the paint and
    /// reflection methods then skip it.
    /// </summary>
    [Tooltip("车身网格节点")] public Transform BodyMeshRenderObj = null;
    [Tooltip("车门网格节点")] public Transform DoorMeshRenderObj = null;
    public Transform SteerMeshRenderObj = null;
    /// <summary>
    /// Rebuilt as a new list on every CreateWheels call. It holds, in FL, FR, RL, RR, RL1, RR1
    /// order, one holder for each wheel marker found. For the front wheels that holder is the
    /// FrontLeft or FrontRight child of the steer holder; for the rear wheels it is the rear holder
    /// itself.
    /// </summary>
    public List<Transform> WheelObjs = null;

    /// <summary>
    /// Attachment points are empty objects under the chassis or wheel effect root that copy the
    /// world position and facing of the same-named marker in DataObj. CreateDummyPoint creates or
    /// removes them, and UpdateEffectDummyPoints places them.
    /// </summary>
    public Transform Dp_Name = null;
    /// <summary>
    /// Lives under the wheel effect root and is placed at the Body child's pose. Dp_Name takes its
    /// x coordinate from it.
    /// </summary>
    public Transform Dp_OriginalPoint = null;
    public Transform Dp_Seat_FL = null;
    public Transform Dp_Seat_FR = null;
    public Transform Dp_Light_FL = null;
    public Transform Dp_Light_FR = null;
    public Transform Dp_Light_RL = null;
    public Transform Dp_Light_RR = null;
    public Transform Dp_Wheel_FL = null;
    public Transform Dp_Wheel_FR = null;
    public Transform Dp_Wheel_RL = null;
    public Transform Dp_Wheel_RR = null;
    public Transform Dp_Wheel_RL1 = null;
    public Transform Dp_Wheel_RR1 = null;
    public Transform Dp_Tail_Gas_01 = null;
    public Transform Dp_Tail_Gas_02 = null;
    public Transform Dp_Tail_Gas_03 = null;
    public Transform Dp_Tail_Gas_04 = null;
    public Transform Dp_GasLight_01 = null;
    /// <summary>
    /// UpdateBody reads the world z of the front and rear points to compute the body lengths after
    /// a body swap.
    /// </summary>
    public Transform Dp_Front = null;
    public Transform Dp_Rear = null;
    public Transform Dp_Left = null;
    public Transform Dp_Right = null;
    /// <summary>
    /// Each brow point gets a Root/Pivot child pair, and the model's Brow_L or Brow_R mesh is
    /// reparented onto that Pivot.
    /// </summary>
    public Transform Dp_Brow_L = null;
    public Transform Dp_Brow_R = null;

    /// <summary>
    /// Set by Init. Assemble reads its Info.Setting, and the other methods use it to write
    /// Info.Status lengths and IsCreated.
    /// </summary>
    private Car _car = null;
    /// <summary>
    /// When true, OnAssembleCreate leaves the model at the chassis origin and skips InitBody, so no
    /// wheels or points are built.
    /// </summary>
    private bool _dataAsCarRootObj = false;
    /// <summary>
    /// Direct child "Top" of DataObj. Only its materials named with "_top" are painted or given the
    /// reflection texture.
    /// </summary>
    private Transform _topMeshRenderObj = null;
    /// <summary>
    /// Completion callback from Init. InitBody or either assembly shortcut invokes it and then
    /// clears it, so it runs at most once.
    /// </summary>
    private System.Action _onCompleted = null;
    // ------------------ 组装 ------------------ 
    private Transform _bodyMesh = null;         // 整个车
    /// <summary>
    /// Holder for the steer and rear wheel holders; its EffectRoot carries the wheel attachment
    /// points.
    /// </summary>
    private Transform _wheelMeshs = null;       // 车轮
    private Transform _wheelEffectRoot = null;  // 车轮特效挂点
    /// <summary>
    /// Holder that DataObj is parented to; its EffectRoot carries most attachment points.
    /// </summary>
    private Transform _chassisMesh = null;      // 底盘
    private Transform _chassisEffectRoot = null;// 底盘特效挂点

    /// <summary>
    /// Fields are stored before Assemble because Assemble reads _car.Info.Setting and may call
    /// _onCompleted before Init returns. The carRootObj argument must not be null.
    /// </summary>
    public void Init(Car car, bool dataAsCarRootObj, Transform carRootObj, GameObject dataObj, System.Action onCompleted)
    {
        _car = car;
        _dataAsCarRootObj = dataAsCarRootObj;
        CarRootObj = carRootObj;
        CarRootObj.gameObject.SetActive(false); // 加载完了再激活
        _onCompleted = onCompleted;
        Assemble(dataObj);
    }

    // 改变车身模型
    public void ChangeBody(string dataName)
    {
        // Loads the named asset asynchronously. This component is passed as the state object and
        // cast back in the callback. If either the state or the loaded object is null,
        // OnBodyCreate is not called and the current body stays.
        Root.Instance.AssetMgr.LoadBundleAsync(dataName, (lor) =>
        {
            CarObject o = (CarObject)lor.AsyncState;

            if (o != null && lor.Obj != null)
                o.OnBodyCreate(lor.Obj);
        }, this);
    }
    /// <summary>
    /// Handles a loaded replacement model. The old DataObj is destroyed with Destroy, which waits
    /// until the end of the frame, while the wheel clones are removed at once. The new model is
    /// cloned, parented and offset like the first one, its mesh parts are looked up again, and
    /// UpdateBody reuses the existing points.
    /// </summary>
    public void OnBodyCreate(UnityEngine.Object obj)
    {
        GameObject.Destroy(DataObj.gameObject);

        // Removes the first child of each wheel holder, which is the cloned wheel mesh, at once:
        // CreateWheels only clones a new wheel when the holder has no "Wheel" child, so this
        // clears the way for the new body's wheels. It assumes each holder has at least one child.
        for (int j = 0; j < WheelObjs.Count; j++)
            GameObject.DestroyImmediate(WheelObjs[j].GetChild(0).gameObject);
        // The brows that InitBody moved from the old body onto the brow pivots go with it too.
        if (Dp_Brow_L != null && Dp_Brow_L.Find("Root/Pivot/Brow_L") != null)
            GameObject.Destroy(Dp_Brow_L.Find("Root/Pivot/Brow_L").gameObject);
        if (Dp_Brow_R != null && Dp_Brow_R.Find("Root/Pivot/Brow_R") != null)
            GameObject.Destroy(Dp_Brow_R.Find("Root/Pivot/Brow_R").gameObject);

        // The loaded asset is cloned; the clone, not the asset, becomes DataObj. The cast assumes
        // the asset is a GameObject.
        GameObject body = GameObject.Instantiate(obj) as GameObject;
        body.SetActive(true);
        // Unity adds "(Clone)" to instantiated names. Stripping it lets Assemble find this model
        // under the chassis by its data name later.
        body.name = body.name.Replace("(Clone)", "");

        DataObj = body.transform;
        DataObj.parent = _chassisMesh;
        // Shifts the model back along the chassis's local z by the front-left wheel marker's z, so
        // that marker lines up with the chassis origin. For example, a marker at local z 1.4 puts
        // DataObj at local z -1.4. The new model must contain D_Wheel_FL.
        DataObj.localPosition = Vector3.forward * -1 * body.transform.Find("D_Wheel_FL").localPosition.z;
        DataObj.localEulerAngles = Vector3.zero;
        
        // The old references point into the model being destroyed, so they are looked up again on
        // the new model before UpdateBody repaints it.
        BodyMeshRenderObj = DataObj.Find("Body");
        DoorMeshRenderObj = DataObj.Find("Door");
        SteerMeshRenderObj = DataObj.Find("Steering");
        _topMeshRenderObj = DataObj.Find("Top");
        // Car.FxChangeCarUpdate hid the chassis and the wheels before the swap; the new body is in.
        _chassisMesh.gameObject.SetActive(true);
        _wheelMeshs.gameObject.SetActive(true);
        UpdateBody();
    }
    
    // 更换喷漆颜色
    public void ChangePaintColor(Color PaintColor)
    {
        // Body
        if (BodyMeshRenderObj != null)
        {
            // Renderer.materials hands back this renderer's own material instances, so the colour
            // change affects only this car. Names are matched by substring: "_out" sets the
            // _PaintColor property and "_Body_D" sets _Color, and a material whose name holds both
            // gets both.
            MeshRenderer meshRenderer = BodyMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_out"))
                    materials[i].SetColor("_PaintColor", PaintColor);
                if (materials[i].name.Contains("_Body_D"))
                    materials[i].SetColor("_Color", PaintColor);
            }
        }
        // Door
        if (DoorMeshRenderObj != null)
        {
            // The door is painted with the same name rules as the body.
            MeshRenderer meshRenderer = DoorMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_out"))
                    materials[i].SetColor("_PaintColor", PaintColor);
                if (materials[i].name.Contains("_Body_D"))
                    materials[i].SetColor("_Color", PaintColor);
            }
        }
        // Top
        if (_topMeshRenderObj != null)
        {
            // On the top mesh only "_top" materials are painted, and only through _PaintColor.
            MeshRenderer meshRenderer = _topMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_top"))
                    materials[i].SetColor("_PaintColor", PaintColor);
            }
        }

        // Lod01_Body
        Transform lodBodyObj = DataObj.Find("Lod01_Body");
        if (lodBodyObj != null)
        {
            MeshRenderer meshRenderer = lodBodyObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_out"))
                    materials[i].SetColor("_PaintColor", PaintColor);
                if (materials[i].name.Contains("_Body_D"))
                    materials[i].SetColor("_Color", PaintColor);
            }
        }
        // Lod01_Top
        Transform lodTopObj = DataObj.Find("Lod01_Top");
        if (lodTopObj != null)
        {
            MeshRenderer meshRenderer = lodTopObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_top"))
                    materials[i].SetColor("_PaintColor", PaintColor);
            }
        }
    }

    // 设置反射贴图
    public void SetReflectionTexture(Texture tex)
    {
        // Every material on Body and Door gets the texture, but on Top only "_top" materials do.
        // The Lod01 parts are not touched.
        if (BodyMeshRenderObj != null)
        {
            MeshRenderer meshRenderer = BodyMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].SetTexture("_ReflectionTex", tex);
            }
        }
        if (DoorMeshRenderObj != null)
        {
            MeshRenderer meshRenderer = DoorMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].SetTexture("_ReflectionTex", tex);
            }
        }
        if (_topMeshRenderObj != null)
        {
            MeshRenderer meshRenderer = _topMeshRenderObj.GetComponent<MeshRenderer>();
            Material[] materials = meshRenderer.materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_top"))
                    materials[i].SetTexture("_ReflectionTex", tex);
            }
        }
    }

    // 喷漆效果
    public void CreatePaintDecal(string dataName)
    {
        // A null or empty name clears _Decal on every "_out" material of every MeshRenderer under
        // BodyMesh. That covers the wheels and the chassis model as well, because all of them sit
        // under BodyMesh.
        if (string.IsNullOrEmpty(dataName))
        {
            // GetComponentsInChildren without the includeInactive flag only returns renderers on
            // active objects.
            MeshRenderer[] meshRenderers = CarRootObj.Find("BodyMesh").gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int k = 0; k < meshRenderers.Length; k++)
            {
                Material[] materials = meshRenderers[k].materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i].name.Contains("_out"))
                        materials[i].SetTexture("_Decal", null);
                }
            }
        }
        else
        {
            // Any other name is loaded asynchronously with this component as the state object.
            // InitPaintDecal returns without change when the loaded object is null.
            Root.Instance.AssetMgr.LoadBundleAsync(dataName, (lor) =>
            {
                CarObject o = (CarObject)lor.AsyncState;
                o.InitPaintDecal(lor.Obj);
            }, this);
        }
    }

    // 装配
    void Assemble(GameObject dataObj)
    {
        /*                  车辆根节点 CarRootObj
         *                      |
         *                      |--------------------BodyMesh(车身)
         *                      |                         |--------WheelMeshs(车轮)
         *                      |                         |              |---------EffectRoot(车轮特效挂点)
         *                      |                         |--------ChassisMesh(底盘)
         *                      |                                       |---------EffectRoot(车轮特效挂点)
         *                      |--------------DataObj                    
         *                                                              
         *                      ps: 目前还没打算用到LOD，所以网格和DataObj分开搭  
         */

        _bodyMesh = CarRootObj.Find("BodyMesh");
        if (_bodyMesh == null)
        {
            _bodyMesh = new GameObject("BodyMesh").transform;
            _bodyMesh.parent = CarRootObj;
            _bodyMesh.localPosition = Vector3.zero;
            _bodyMesh.localEulerAngles = Vector3.zero;
        }
        _wheelMeshs = _bodyMesh.Find("WheelMeshs");
        if(_wheelMeshs == null)
        {
            _wheelMeshs = new GameObject("WheelMeshs").transform;
            _wheelMeshs.parent = _bodyMesh;
            _wheelMeshs.localPosition = Vector3.zero;
            _wheelMeshs.localEulerAngles = Vector3.zero;
        }
        _wheelEffectRoot = _wheelMeshs.Find("EffectRoot");
        if(_wheelEffectRoot == null)
        {
            _wheelEffectRoot = new GameObject("EffectRoot").transform;
            _wheelEffectRoot.parent = _wheelMeshs;
            _wheelEffectRoot.localPosition = Vector3.zero;
            _wheelEffectRoot.localEulerAngles = Vector3.zero;
        }
        _chassisMesh = _bodyMesh.Find("ChassisMesh");
        if(_chassisMesh == null)
        {
            _chassisMesh = new GameObject("ChassisMesh").transform;
            _chassisMesh.parent = _bodyMesh;
            _chassisMesh.localPosition = Vector3.zero;
            _chassisMesh.localEulerAngles = Vector3.zero;

        }
        _chassisEffectRoot = _chassisMesh.Find("EffectRoot");
        if(_chassisEffectRoot == null)
        {
            _chassisEffectRoot = new GameObject("EffectRoot").transform;
            _chassisEffectRoot.parent = _chassisMesh;
            _chassisEffectRoot.localPosition = Vector3.zero;
            _chassisEffectRoot.localEulerAngles = Vector3.zero;
        }
        // Keeps the part after the last '/'. For example, "A/B/Car_X" gives "Car_X". With no '/',
        // LastIndexOf returns -1 and the whole string is kept.
        string carDataName = _car.Info.Setting.CarDataName.Substring(_car.Info.Setting.CarDataName.LastIndexOf('/') + 1);
        // An existing child under the chassis with this name is taken as the model, so a prebuilt
        // root skips attaching the object passed to Init.
        DataObj = _chassisMesh.Find(carDataName);
        if(DataObj != null)
        {
            // The test uses the full setting string, not the trimmed name. A reused model whose
            // setting does not start with "Car" is marked created without any wheels, points or
            // paint.
            if(_car.Info.Setting.CarDataName.StartsWith("Car"))
                InitBody();
            else
            {
                _car.IsCreated = true;
                if (_onCompleted != null)
                    _onCompleted();
                _onCompleted = null;
            }
        }
        else
        {
            // No model was found under the chassis, so the object passed to Init is attached
            // instead.
            OnAssembleCreate(dataObj);
        }
    }
    /// <summary>
    /// Parents a model onto the chassis and finishes assembly. It returns without doing anything,
    /// and without calling the callback, if Assemble has not set up the chassis holder yet.
    /// </summary>
    public void OnAssembleCreate(GameObject bodyObj)
    {
        if (_chassisMesh == null)
            return;

        // 把数据挂到底盘上
        bodyObj.SetActive(true);
        bodyObj.name = bodyObj.name.Replace("(Clone)", "");
        DataObj = bodyObj.transform;
        DataObj.parent = _chassisMesh;
        DataObj.localPosition = Vector3.zero;
        // The model is first reset to the chassis origin. When _dataAsCarRootObj is true it stays
        // there and assembly ends without InitBody.
        DataObj.localEulerAngles = Vector3.zero;
        if (!_dataAsCarRootObj)
        {
            // Same front-left wheel offset as in OnBodyCreate; the model must contain D_Wheel_FL
            // here.
            DataObj.localPosition = Vector3.forward * -1 * bodyObj.transform.Find("D_Wheel_FL").localPosition.z;
            InitBody();
        }
        else
        {
            _car.IsCreated = true;
            if (_onCompleted != null)
                _onCompleted();
            _onCompleted = null;
        }
    }
    // 创建所有挂点[包括车轮]
    void InitBody()
    {
        BodyMeshRenderObj = DataObj.Find("Body");
        DoorMeshRenderObj = DataObj.Find("Door");
        SteerMeshRenderObj = DataObj.Find("Steering");
        _topMeshRenderObj = DataObj.Find("Top");

        Transform dp_seat_fl = DataObj.Find("D_Seat_FL");
        if (dp_seat_fl != null)
        {
            // A seat point is reused by name under the chassis effect root, or created if missing.
            // No seat point is made when the model lacks the marker.
            Dp_Seat_FL = _chassisEffectRoot.Find("D_Seat_FL");
            if (Dp_Seat_FL == null)
                Dp_Seat_FL = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Seat_FL").transform;
            Dp_Seat_FL.position = dp_seat_fl.position;
            // LookRotation keeps only the marker's forward direction, with world up as up, so any
            // roll of the marker is not copied. Every point placement in this class works the same
            // way.
            Dp_Seat_FL.rotation = Quaternion.LookRotation(dp_seat_fl.forward);
        }

        Transform dp_seat_fr = DataObj.Find("D_Seat_FR");
        if (dp_seat_fr != null)
        {
            Dp_Seat_FR = _chassisEffectRoot.Find("D_Seat_FR");
            if (Dp_Seat_FR == null)
                Dp_Seat_FR = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Seat_FR").transform;
            Dp_Seat_FR.position = dp_seat_fr.position;
            Dp_Seat_FR.rotation = Quaternion.LookRotation(dp_seat_fr.forward);            
        }

        ChangePaintColor(_car.Info.Setting.PaintColor);

        CreateWheels();
        CreateDummyPoint();

        // This is a world z difference, not a distance. For example, front-left light at z 2.1 and
        // rear-left light at z -2.3 gives 4.4. It needs both light markers and a Body child in the
        // model.
        _car.Info.Status.BodyLength = Dp_Light_FL.position.z - Dp_Light_RL.position.z;
        // Body's parent is DataObj, so this measures from the front-left light to the front-left
        // wheel marker. For example, 2.1 minus 1.4 gives 0.7.
        _car.Info.Status.FrontLength = Dp_Light_FL.position.z - BodyMeshRenderObj.transform.parent.Find("D_Wheel_FL").position.z;

        _car.IsCreated = true;

        // 皮影车灯特效[挂在车门上]
        Transform leftDoor = DataObj.Find("Brow_L");
        if (leftDoor != null)   leftDoor.parent = Dp_Brow_L.Find("Root/Pivot");
        Transform rightDoor = DataObj.Find("Brow_R");
        if (rightDoor != null)  rightDoor.parent = Dp_Brow_R.Find("Root/Pivot");

        // The callback is cleared after it runs, so a second InitBody call does not run it again.
        if (_onCompleted != null)
            _onCompleted();
        _onCompleted = null;
    }
    // 更新包裹体
    void UpdateBody()
    {
        // Unlike InitBody, this creates no attachment points: existing ones move to the new body's
        // markers, and one whose marker the new body lacks stays where it is.
        Transform dp_seat_fl = DataObj.Find("D_Seat_FL");
        if (Dp_Seat_FL != null && dp_seat_fl != null)
        {
            Dp_Seat_FL.position = dp_seat_fl.position;
            Dp_Seat_FL.rotation = Quaternion.LookRotation(dp_seat_fl.forward);
        }
        Transform dp_seat_fr = DataObj.Find("D_Seat_FR");
        if (Dp_Seat_FR != null && dp_seat_fr != null)
        {
            Dp_Seat_FR.position = dp_seat_fr.position;
            Dp_Seat_FR.rotation = Quaternion.LookRotation(dp_seat_fr.forward);
        }

        // The paint colour from the car's settings is applied again to the new body's materials.
        ChangePaintColor(_car.Info.Setting.PaintColor);

        // The new model's wheel templates are cloned here, because OnBodyCreate removed the old
        // clones. CreateDummyPoint then adds or removes points to match the new markers.
        CreateWheels();
        CreateDummyPoint();
        // This runs the placement pass once more after CreateDummyPoint's own pass.
        UpdateEffectDummyPoints();

        // After a swap, the lengths come from the front and rear points instead of the lights.
        // With the model offset so the front-left wheel marker sits at the chassis's local z
        // origin, FrontLength runs from that wheel line to the front point. For example, front at
        // 12.3 with the chassis at 10 gives 2.3.
        _car.Info.Status.BodyLength = Dp_Front.position.z - Dp_Rear.position.z;
        _car.Info.Status.FrontLength = Dp_Front.position.z - _chassisMesh.position.z;

        // The new body's brows go onto the brow pivots, as in InitBody.
        Transform leftDoor = DataObj.Find("Brow_L");
        if (leftDoor != null)   leftDoor.parent = Dp_Brow_L.Find("Root/Pivot");
        Transform rightDoor = DataObj.Find("Brow_R");
        if (rightDoor != null)  rightDoor.parent = Dp_Brow_R.Find("Root/Pivot");

        // A body change reports through the car's event listener, not through the Init callback,
        // which has already been cleared.
        _car.EventListener.OnChangeBodyCompleted();
    }
    // 更新特效挂点 - 这种是根据wheel偏心的车辆 需要换算特效挂点
    void UpdateEffectDummyPoints()
    {
        // The shared mesh is read, as reading MeshFilter.mesh would make a per-object copy. The
        // bounds are in the mesh's local space.
        Bounds bounds = BodyMeshRenderObj.GetComponent<MeshFilter>().sharedMesh.bounds;
        // The front-left wheel marker's distance along local z from DataObj, read through Body's
        // parent. The model must contain both Body and D_Wheel_FL.
        float originalDis = Mathf.Abs(BodyMeshRenderObj.transform.parent.Find("D_Wheel_FL").localPosition.z);
        // The mesh-bounds centre is shifted back by that distance to match the model's offset on
        // the chassis. For example, a centre z of 0.2 with a marker at 1.4 gives -1.2.
        Vector3 center = bounds.center + Vector3.forward * -1 * originalDis;
        if (Dp_OriginalPoint != null)
        {
            Transform b1 = DataObj.Find("Body");
            if (b1 != null)
            {
                Dp_OriginalPoint.position = b1.position;
                Dp_OriginalPoint.rotation = Quaternion.LookRotation(b1.forward);
            }
            else
            {
                Destroy(Dp_OriginalPoint.gameObject);
                Dp_OriginalPoint = null;
            }
        }
        if (Dp_Name != null)
        {
            Transform b1 = DataObj.Find("Body");
            if (b1 != null)
            {
                // The name point takes x from the origin point, z from the shifted centre, and y
                // at 70% of the mesh height above the centre. For example, centre y 0.6 with
                // height 1.2 gives 0.6 + 0.84 = 1.44. The origin point is set just above under the
                // same Body check.
                Dp_Name.position = new Vector3(Dp_OriginalPoint.position.x, center.y + bounds.size.y * 0.7f, center.z);
                Dp_Name.rotation = Quaternion.LookRotation(b1.forward);
            }
            else
            {
                Destroy(Dp_Name.gameObject);
                Dp_Name = null;
            }
        }
        if (Dp_Light_FL != null)
        {
            Transform d_light_fl = DataObj.Find("D_Light_FL");
            if (d_light_fl != null)
            {
                Dp_Light_FL.position = d_light_fl.position;
                Dp_Light_FL.rotation = Quaternion.LookRotation(d_light_fl.forward);
            }
            else
            {
                Destroy(Dp_Light_FL.gameObject);
                Dp_Light_FL = null;
            }
        }
        if (Dp_Light_FR != null)
        {
            Transform d_light_fr = DataObj.Find("D_Light_FR");
            if (d_light_fr != null)
            {
                Dp_Light_FR.position = d_light_fr.position;
                Dp_Light_FR.rotation = Quaternion.LookRotation(d_light_fr.forward);
            }
            else
            {
                Destroy(Dp_Light_FR.gameObject);
                Dp_Light_FR = null;
            }
        }
        if (Dp_Light_RL != null)
        {
            Transform d_light_rl = DataObj.Find("D_Light_RL");
            if (d_light_rl != null)
            {
                Dp_Light_RL.position = d_light_rl.position;
                Dp_Light_RL.rotation = Quaternion.LookRotation(d_light_rl.forward);
            }
            else
            {
                Destroy(Dp_Light_RL.gameObject);
                Dp_Light_RL = null;
            }
        }
        if (Dp_Light_RR != null)
        {
            Transform d_light_rr = DataObj.Find("D_Light_RR");
            if (d_light_rr != null)
            {
                Dp_Light_RR.position = d_light_rr.position;
                Dp_Light_RR.rotation = Quaternion.LookRotation(d_light_rr.forward);
            }
            else
            {
                Destroy(Dp_Light_RR.gameObject);
                Dp_Light_RR = null;
            }
        }
        if (Dp_Wheel_FL != null)
        {
            Transform d_wheel_fl = DataObj.Find("D_Wheel_FL");
            if (d_wheel_fl != null)
            {
                Dp_Wheel_FL.position = d_wheel_fl.position;
                Dp_Wheel_FL.rotation = Quaternion.LookRotation(d_wheel_fl.forward);
            }
            else
            {
                Destroy(Dp_Wheel_FL.gameObject);
                Dp_Wheel_FL = null;
            }
        }
        if (Dp_Wheel_FR != null)
        {
            Transform d_wheel_fr = DataObj.Find("D_Wheel_FR");
            if (d_wheel_fr != null)
            {
                Dp_Wheel_FR.position = d_wheel_fr.position;
                Dp_Wheel_FR.rotation = Quaternion.LookRotation(d_wheel_fr.forward);
            }
            else
            {
                Destroy(Dp_Wheel_FR.gameObject);
                Dp_Wheel_FR = null;
            }
        }
        if (Dp_Wheel_RL != null)
        {
            Transform d_wheel_rl = DataObj.Find("D_Wheel_RL");
            if (d_wheel_rl != null)
            {
                Dp_Wheel_RL.position = d_wheel_rl.position;
                Dp_Wheel_RL.rotation = Quaternion.LookRotation(d_wheel_rl.forward);
            }
            else
            {
                Destroy(Dp_Wheel_RL.gameObject);
                Dp_Wheel_RL = null;
            }
        }
        // A Unity object used as a bool is false when it is null or already destroyed, so this
        // test works like the != null checks above.
        if (Dp_Wheel_RR)
        {
            Transform d_wheel_rr = DataObj.Find("D_Wheel_RR");
            if (d_wheel_rr != null)
            {
                Dp_Wheel_RR.position = d_wheel_rr.position;
                Dp_Wheel_RR.rotation = Quaternion.LookRotation(d_wheel_rr.forward);
            }
            else
            {
                Destroy(Dp_Wheel_RR.gameObject);
                Dp_Wheel_RR = null;
            }
        }
        if (Dp_Wheel_RL1)
        {
            Transform d_wheel_rl1 = DataObj.Find("D_Wheel_RL1");
            if (d_wheel_rl1 != null)
            {
                Dp_Wheel_RL1.position = d_wheel_rl1.position;
                Dp_Wheel_RL1.rotation = Quaternion.LookRotation(d_wheel_rl1.forward);
            }
            else
            {
                Destroy(Dp_Wheel_RL1.gameObject);
                Dp_Wheel_RL1 = null;
            }
        }
        if (Dp_Wheel_RR1)
        {
            Transform d_wheel_rr1 = DataObj.Find("D_Wheel_RR1");
            if (d_wheel_rr1 != null)
            {
                Dp_Wheel_RR1.position = d_wheel_rr1.position;
                Dp_Wheel_RR1.rotation = Quaternion.LookRotation(d_wheel_rr1.forward);
            }
            else
            {
                Destroy(Dp_Wheel_RR1.gameObject);
                Dp_Wheel_RR1 = null;
            }
        }
        if (Dp_Tail_Gas_01)
        {
            Transform d_tail_gas_01 = DataObj.Find("D_Tail_Gas_01");
            if (d_tail_gas_01 != null)
            {
                Dp_Tail_Gas_01.position = d_tail_gas_01.position;
                Dp_Tail_Gas_01.rotation = Quaternion.LookRotation(d_tail_gas_01.forward);
            }
            else
            {
                Destroy(Dp_Tail_Gas_01.gameObject);
                Dp_Tail_Gas_01 = null;
            }
        }
        if (Dp_Tail_Gas_02)
        {
            Transform d_tail_gas_02 = DataObj.Find("D_Tail_Gas_02");
            if (d_tail_gas_02 != null)
            {
                Dp_Tail_Gas_02.position = d_tail_gas_02.position;
                Dp_Tail_Gas_02.rotation = Quaternion.LookRotation(d_tail_gas_02.forward);
            }
            else
            {
                Destroy(Dp_Tail_Gas_02.gameObject);
                Dp_Tail_Gas_02 = null;
            }
        }
        if (Dp_Tail_Gas_03)
        {
            Transform d_tail_gas_03 = DataObj.Find("D_Tail_Gas_03");
            if (d_tail_gas_03 != null)
            {
                Dp_Tail_Gas_03.position = d_tail_gas_03.position;
                Dp_Tail_Gas_03.rotation = Quaternion.LookRotation(d_tail_gas_03.forward);
            }
            else
            {
                Destroy(Dp_Tail_Gas_03.gameObject);
                Dp_Tail_Gas_03 = null;
            }
        }
        if (Dp_Tail_Gas_04)
        {
            Transform d_tail_gas_04 = DataObj.Find("D_Tail_Gas_04");
            if (d_tail_gas_04 != null)
            {
                Dp_Tail_Gas_04.position = d_tail_gas_04.position;
                Dp_Tail_Gas_04.rotation = Quaternion.LookRotation(d_tail_gas_04.forward);
            }
            else
            {
                Destroy(Dp_Tail_Gas_04.gameObject);
                Dp_Tail_Gas_04 = null;
            }
        }
        if (Dp_GasLight_01)
        {
            Transform d_gaslight_01 = DataObj.Find("D_GasLight_01");
            if (d_gaslight_01 != null)
            {
                Dp_GasLight_01.position = d_gaslight_01.position;
                Dp_GasLight_01.rotation = Quaternion.LookRotation(d_gaslight_01.forward);
            }
            else
            {
                Destroy(Dp_GasLight_01.gameObject);
                Dp_GasLight_01 = null;
            }
        }
        if (Dp_Front)
        {
            Transform d_front = DataObj.Find("D_Front");
            if (d_front != null)
            {
                Dp_Front.position = d_front.position;
                Dp_Front.rotation = Quaternion.LookRotation(d_front.forward);
            }
            else
            {
                Destroy(Dp_Front.gameObject);
                Dp_Front = null;
            }
        }
        if (Dp_Rear)
        {
            Transform d_rear = DataObj.Find("D_Rear");
            if (d_rear != null)
            {
                Dp_Rear.position = d_rear.position;
                Dp_Rear.rotation = Quaternion.LookRotation(d_rear.forward);
            }
            else
            {
                Destroy(Dp_Rear.gameObject);
                Dp_Rear = null;
            }
        }
        if (Dp_Left)
        {
            Transform d_left = DataObj.Find("D_Left");
            if (d_left != null)
            {
                Dp_Left.position = d_left.position;
                Dp_Left.rotation = Quaternion.LookRotation(d_left.forward);
            }
            else
            {
                Destroy(Dp_Left.gameObject);
                Dp_Left = null;
            }
        }
        if (Dp_Right)
        {
            Transform d_right = DataObj.Find("D_Right");
            if (d_right != null)
            {
                Dp_Right.position = d_right.position;
                Dp_Right.rotation = Quaternion.LookRotation(d_right.forward);
            }
            else
            {
                Destroy(Dp_Right.gameObject);
                Dp_Right = null;
            }
        }
        // Moving a brow point also moves its Root/Pivot children and any brow mesh already
        // parented to that pivot.
        if (Dp_Brow_L)
        {
            Transform d_left = DataObj.Find("D_Brow_L");
            if (d_left != null)
            {
                Dp_Brow_L.position = d_left.position;
                Dp_Brow_L.rotation = Quaternion.LookRotation(d_left.forward);
            }
            else
            {
                Destroy(Dp_Brow_L.gameObject);
                Dp_Brow_L = null;
            }
        }
        if (Dp_Brow_R)
        {
            Transform d_right = DataObj.Find("D_Brow_R");
            if (d_right != null)
            {
                Dp_Brow_R.position = d_right.position;
                Dp_Brow_R.rotation = Quaternion.LookRotation(d_right.forward);
            }
            else
            {
                Destroy(Dp_Brow_R.gameObject);
                Dp_Brow_R = null;
            }
        }
    }
    // 生成挂点
    void CreateDummyPoint()
    {
        // The name and origin points depend on a Body child, not on a D_ marker.
        if (DataObj.Find("Body") != null)
        {
            Dp_Name = _chassisEffectRoot.Find("D_Name");
            if (Dp_Name == null)
                Dp_Name = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Name").transform;

            Dp_OriginalPoint = _wheelEffectRoot.Find("D_OriginalPoint");
            if (Dp_OriginalPoint == null)
                Dp_OriginalPoint = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_OriginalPoint").transform;
        }
        else
        {
            Transform t1 = _chassisEffectRoot.Find("D_Name");
            if (t1 != null)
                Destroy(t1.gameObject);
            Transform t2 = _chassisEffectRoot.Find("D_OriginalPoint");
            if (t2 != null)
                Destroy(t2.gameObject);
        }

        // Light, exhaust, front, rear, left, right and brow points hang under the chassis effect
        // root.
        if (DataObj.Find("D_Light_FL") != null)
        {
            Dp_Light_FL = _chassisEffectRoot.Find("D_Light_FL");
            if (Dp_Light_FL == null)
                Dp_Light_FL = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Light_FL").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Light_FL");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Light_FR") != null)
        {
            Dp_Light_FR = _chassisEffectRoot.Find("D_Light_FR");
            if (Dp_Light_FR == null)
                Dp_Light_FR = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Light_FR").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Light_FR");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Light_RL") != null)
        {
            Dp_Light_RL = _chassisEffectRoot.Find("D_Light_RL");
            if (Dp_Light_RL == null)
                Dp_Light_RL = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Light_RL").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Light_RL");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Light_RR") != null)
        {
            Dp_Light_RR = _chassisEffectRoot.Find("D_Light_RR");
            if (Dp_Light_RR == null)
                Dp_Light_RR = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Light_RR").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Light_RR");
            if (t != null)
                Destroy(t.gameObject);
        }
        
        // Wheel points hang under the wheel effect root, so they follow the WheelMeshs holder
        // rather than the chassis.
        if (DataObj.Find("D_Wheel_FL") != null)
        {
            Dp_Wheel_FL = _wheelEffectRoot.Find("D_Wheel_FL");
            if (Dp_Wheel_FL == null)
                Dp_Wheel_FL = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_FL").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_FL");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Wheel_FR") != null)
        {
            Dp_Wheel_FR = _wheelEffectRoot.Find("D_Wheel_FR");
            if (Dp_Wheel_FR == null)
                Dp_Wheel_FR = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_FR").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_FR");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Wheel_RL") != null)
        {
            Dp_Wheel_RL = _wheelEffectRoot.Find("D_Wheel_RL");
            if (Dp_Wheel_RL == null)
                Dp_Wheel_RL = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_RL").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_RL");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Wheel_RL1") != null)
        {
            Dp_Wheel_RL1 = _wheelEffectRoot.Find("D_Wheel_RL1");
            if (Dp_Wheel_RL1 == null)
                Dp_Wheel_RL1 = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_RL1").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_RL1");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Wheel_RR") != null)
        {
            Dp_Wheel_RR = _wheelEffectRoot.Find("D_Wheel_RR");
            if (Dp_Wheel_RR == null)
                Dp_Wheel_RR = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_RR").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_RR");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Wheel_RR1") != null)
        {
            Dp_Wheel_RR1 = _wheelEffectRoot.Find("D_Wheel_RR1");
            if (Dp_Wheel_RR1 == null)
                Dp_Wheel_RR1 = Utility.Instance.CreateGameObject(_wheelEffectRoot, "D_Wheel_RR1").transform;
        }
        else
        {
            Transform t = _wheelEffectRoot.Find("D_Wheel_RR1");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Tail_Gas_01") != null)
        {
            Dp_Tail_Gas_01 = _chassisEffectRoot.Find("D_Tail_Gas_01");
            if (Dp_Tail_Gas_01 == null)
                Dp_Tail_Gas_01 = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Tail_Gas_01").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Tail_Gas_01");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Tail_Gas_02") != null)
        {
            Dp_Tail_Gas_02 = _chassisEffectRoot.Find("D_Tail_Gas_02");
            if (Dp_Tail_Gas_02 == null)
                Dp_Tail_Gas_02 = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Tail_Gas_02").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Tail_Gas_02");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Tail_Gas_03") != null)
        {
            Dp_Tail_Gas_03 = _chassisEffectRoot.Find("D_Tail_Gas_03");
            if (Dp_Tail_Gas_03 == null)
                Dp_Tail_Gas_03 = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Tail_Gas_03").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Tail_Gas_03");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Tail_Gas_04") != null)
        {
            Dp_Tail_Gas_04 = _chassisEffectRoot.Find("D_Tail_Gas_04");
            if (Dp_Tail_Gas_04 == null)
                Dp_Tail_Gas_04 = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Tail_Gas_04").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Tail_Gas_04");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_GasLight_01") != null)
        {
            Dp_GasLight_01 = _chassisEffectRoot.Find("D_GasLight_01");
            if (Dp_GasLight_01 == null)
                Dp_GasLight_01 = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_GasLight_01").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_GasLight_01");
            if (t != null)
                Destroy(t.gameObject);
        }

        if (DataObj.Find("D_Front") != null)
        {
            Dp_Front = _chassisEffectRoot.Find("D_Front");
            if (Dp_Front == null)
                Dp_Front = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Front").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Front");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Rear") != null)
        {
            Dp_Rear = _chassisEffectRoot.Find("D_Rear");
            if (Dp_Rear == null)
                Dp_Rear = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Rear").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Rear");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Left") != null)
        {
            Dp_Left = _chassisEffectRoot.Find("D_Left");
            if (Dp_Left == null)
                Dp_Left = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Left").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Left");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Right") != null)
        {
            Dp_Right = _chassisEffectRoot.Find("D_Right");
            if (Dp_Right == null)
                Dp_Right = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Right").transform;
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Right");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Brow_L") != null)
        {
            Dp_Brow_L = _chassisEffectRoot.Find("D_Brow_L");
            if (Dp_Brow_L == null)
                Dp_Brow_L = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Brow_L").transform;

            // The Root/Pivot pair is added once; a later call keeps the one already there.
            if (Dp_Brow_L.Find("Root/Pivot") == null)
            {
                Transform t = Utility.Instance.CreateGameObject(Dp_Brow_L, "Root").transform;
                Utility.Instance.CreateGameObject(t, "Pivot");
            }
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Brow_L");
            if (t != null)
                Destroy(t.gameObject);
        }
        if (DataObj.Find("D_Brow_R") != null)
        {
            Dp_Brow_R = _chassisEffectRoot.Find("D_Brow_R");
            if (Dp_Brow_R == null)
                Dp_Brow_R = Utility.Instance.CreateGameObject(_chassisEffectRoot, "D_Brow_R").transform;

            if (Dp_Brow_R.Find("Root/Pivot") == null)
            {
                Transform t = Utility.Instance.CreateGameObject(Dp_Brow_R, "Root").transform;
                Utility.Instance.CreateGameObject(t, "Pivot");
            }
        }
        else
        {
            Transform t = _chassisEffectRoot.Find("D_Brow_R");
            if (t != null)
                Destroy(t.gameObject);
        }

        // 特效挂点设置
        UpdateEffectDummyPoints();
    }

    // 创建车轮
    void CreateWheels()
    {
        // "Wheel" is the template for the front wheels. "Wheel1" is used for the rear wheels when
        // present, and otherwise the front template is used for all.
        Transform wheelObj = DataObj.Find("Wheel");
        Transform wheelObj1 = DataObj.Find("Wheel1");
        if (wheelObj1 == null) wheelObj1 = wheelObj;

        // The list is replaced on every call, so it only holds holders for markers in the current
        // model.
        WheelObjs = new List<Transform>();
        if (wheelObj != null)
        {
            if (DataObj.Find("D_Wheel_FL") != null)
            {
                // The steer holder is reused by name, and on every call it is moved to the
                // marker's world position and facing. The wheel clone under it keeps zero local
                // offset.
                Transform steerLeft = _wheelMeshs.Find("SteerLeft");
                if (steerLeft == null)
                {
                    steerLeft = new GameObject("SteerLeft").transform;
                    steerLeft.parent = _wheelMeshs;
                }

                steerLeft.position = DataObj.Find("D_Wheel_FL").position;
                steerLeft.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_FL").forward);
                Transform wheel = steerLeft.Find("FrontLeft");
                if (wheel == null)
                    wheel = Utility.Instance.CreateGameObject(steerLeft, "FrontLeft").transform;
                // A clone is made only when the holder has no "Wheel" child. The clone's name has
                // "(Clone)" removed, so a clone of the "Wheel" template matches this check on the
                // next call.
                if (wheel.Find("Wheel") == null)
                {
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = wheel;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    wheelObj2.transform.localRotation = Quaternion.identity;
                }
                WheelObjs.Add(wheel);
            }
            if (DataObj.Find("D_Wheel_FR") != null)
            {
                Transform steerRight = _wheelMeshs.Find("SteerRight");
                if (steerRight == null)
                {
                    steerRight = new GameObject("SteerRight").transform;
                    steerRight.parent = _wheelMeshs;
                }

                steerRight.position = DataObj.Find("D_Wheel_FR").position;
                steerRight.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_FR").forward);
                Transform wheel = steerRight.Find("FrontRight");
                if (wheel == null)
                    wheel = Utility.Instance.CreateGameObject(steerRight, "FrontRight").transform;
                if (wheel.Find("Wheel") == null)
                {
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = wheel;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    // The right-side clone is turned 180° about its local Y relative to the
                    // left-side clone. The same applies to every right rear wheel below.
                    wheelObj2.transform.localEulerAngles = new Vector3(0, 180.0f, 0);
                }
                WheelObjs.Add(wheel);
            }
            if (DataObj.Find("D_Wheel_RL") != null)
            {
                Transform rearLeft = _wheelMeshs.Find("RearLeft");
                if (rearLeft == null)
                {
                    rearLeft = new GameObject("RearLeft").transform;
                    rearLeft.parent = _wheelMeshs;
                }

                rearLeft.position = DataObj.Find("D_Wheel_RL").position;
                rearLeft.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_RL").forward);
                // Rear holders hold the clone directly, with no inner child between them.
                if (rearLeft.Find("Wheel") == null)
                {
                    // Rear wheels are cloned from wheelObj1, which is "Wheel1" or, if the model
                    // has none, "Wheel".
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj1.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = rearLeft;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    wheelObj2.transform.localRotation = Quaternion.identity;
                }
                WheelObjs.Add(rearLeft);
            }
            if (DataObj.Find("D_Wheel_RR") != null)
            {
                Transform rearRight = _wheelMeshs.Find("RearRight");
                if (rearRight == null)
                {
                    rearRight = new GameObject("RearRight").transform;
                    rearRight.parent = _wheelMeshs;
                }

                rearRight.position = DataObj.Find("D_Wheel_RR").position;
                rearRight.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_RR").forward);
                if (rearRight.Find("Wheel") == null)
                {
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj1.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = rearRight;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    wheelObj2.transform.localEulerAngles = new Vector3(0, 180.0f, 0);
                }
                WheelObjs.Add(rearRight);
            }
            if (DataObj.Find("D_Wheel_RL1") != null)
            {
                Transform rearLeft = _wheelMeshs.Find("RearLeft1");
                if (rearLeft == null)
                {
                    rearLeft = new GameObject("RearLeft1").transform;
                    rearLeft.parent = _wheelMeshs;
                }

                rearLeft.position = DataObj.Find("D_Wheel_RL1").position;
                rearLeft.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_RL1").forward);
                if (rearLeft.Find("Wheel") == null)
                {
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj1.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = rearLeft;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    wheelObj2.transform.localRotation = Quaternion.identity;
                }
                WheelObjs.Add(rearLeft);
            }
            if (DataObj.Find("D_Wheel_RR1") != null)
            {
                Transform rearRight = _wheelMeshs.Find("RearRight1");
                if (rearRight == null)
                {
                    rearRight = new GameObject("RearRight1").transform;
                    rearRight.parent = _wheelMeshs;
                }

                rearRight.position = DataObj.Find("D_Wheel_RR1").position;
                rearRight.rotation = Quaternion.LookRotation(DataObj.Find("D_Wheel_RR1").forward);
                if (rearRight.Find("Wheel") == null)
                {
                    GameObject wheelObj2 = GameObject.Instantiate(wheelObj1.gameObject);
                    wheelObj2.name = wheelObj2.name.Replace("(Clone)", "");
                    wheelObj2.transform.parent = rearRight;
                    wheelObj2.transform.localPosition = Vector3.zero;
                    wheelObj2.transform.localEulerAngles = new Vector3(0, 180.0f, 0);
                }
                WheelObjs.Add(rearRight);
            }

            // The templates inside the model are hidden only after cloning. Instantiate copies the
            // active state, so hiding them first would give inactive clones.
            wheelObj.gameObject.SetActive(false);
            if (wheelObj1 != wheelObj)
                wheelObj1.gameObject.SetActive(false);
        }
        else Logger.Error("There is no wheel", "");
    }

    // 初始化喷漆贴花
    void InitPaintDecal(UnityEngine.Object obj)
    {
        if (obj == null)
            return;

        Texture2D pic = obj as Texture2D;
        MeshRenderer[] meshRenderers = CarRootObj.Find("BodyMesh").gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int k = 0; k < meshRenderers.Length; k++)
        {
            Material[] materials = meshRenderers[k].materials;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Contains("_out"))
                {
                    materials[i].SetTexture("_Decal", pic);
                }
            }
        }
    }

    // 更新
    void Update()
    {
        // Unity calls this each frame while the component is enabled; the work is whatever the
        // assigned handler does.
        if (UpdateEventHander != null) UpdateEventHander();
    }

    void OnGUI()
    {
        if (OnGUIEventHander != null)
            OnGUIEventHander();
    }
    /// <summary>
    /// When this component shares a GameObject with an Animator, Unity calls this instead of
    /// applying root motion itself. The assigned handler is then the only code here that applies
    /// root motion.
    /// </summary>
    void OnAnimatorMove()
    {
        if (AnimatorMoveEventHander != null) AnimatorMoveEventHander();
    }
    /// <summary>
    /// A receiver for animation events that pass a clip name as their string. It forwards to the
    /// car's animator when one is set, and it needs Init to have set _car first.
    /// </summary>
    public void OnAnimEvent(string clipName)
    {
        if (_car.Animator != null)
            _car.Animator.OnAnimEvent(clipName);
    }
}
