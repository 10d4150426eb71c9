/*
 * Builds a chain of cubic Bezier pieces from child objects named "Anchor n", each with "Control 0"
 * and "Control 1" handles, and bakes the chain into sample objects that are looked up by distance.
 * The add methods place a new anchor at the high or low end, then AnalysisACPointObj reads the
 * children back into PointObjs, four transforms per piece, from lowest index to highest. The
 * delete methods destroy the end piece's objects without rescanning. Bake makes BezierCell pieces
 * from PointObjs and recreates the samples under "SamplePointObjs", while Init rebinds existing
 * ones. GetBezierPoint and Distance see only baked samples.
 */
using UnityEngine;
using System.Collections.Generic;

//采样点
public class SamplePointObject : PointObject
{
    public Transform PointObj;   //采样点位置
    public float Distance;       //采样点距离
}

/// <summary>
/// ExecuteInEditMode lets Start run in the editor too, so _transform is cached there; the editing
/// methods also cache it on demand.
/// </summary>
[ExecuteInEditMode]
public class BezierCurveObject : MonoBehaviour
{
    public bool ShowGizmos = false;
    /// <summary>
    /// Checked in OnDrawGizmos; while ShowGizmos is also on, it makes Bake run periodically.
    /// </summary>
    public bool ReBake = false;

    // 曲线颜色
    public Color CurveColor = Color.white;

    // 细分长度曲线
    [SerializeField]
    [Range(1, 30)]
    public int Segment = 15;

    //贝塞尔片段
    public List<BezierCell> BezierCells = new List<BezierCell>();

    //一个贝塞尔曲线片段上所有采样点
    public List<List<SamplePointObject>> SamplePointObjs = new List<List<SamplePointObject>>();

    //所有点位
    public List<Transform> PointObjs = new List<Transform>();

    /// <summary>
    /// Null until Start or one of the methods below sets it. BakeSamplePointObjs and
    /// InitSamplePointObjs use it without checking.
    /// </summary>
    private Transform _transform = null;

    /// <summary>
    /// 测试用导出函数
    /// </summary>
    public void Bake()
    {
        if (_transform != null) _transform = transform;
        // AnalysisACPointObj caches _transform when it is still null, which BakeSamplePointObjs
        // relies on. It also refreshes PointObjs from the children before BakeCurvePoints groups
        // them.
        AnalysisACPointObj();
        BakeCurvePoints();
    }

    /// <summary>
    /// 测试用初始化函数
    /// </summary>
    public void Init()
    {
        if (_transform == null) _transform = transform;
        // PointObjs is not rescanned here, so it must already list the anchor and handle
        // transforms, and the sample objects must already exist under "SamplePointObjs".
        InitCurvePoints();
    }

    /// <summary>
    /// 添加新控制点
    /// </summary>
    /// <param name="dist"></param>
    public void AddACPoint(float dist = 5)
    {
        if (_transform == null) _transform = transform;
        // Any child, including a baked "SamplePointObjs" holder, sends the call to the else
        // branch. An empty object gets Anchor 0 at its own position and Anchor 1 dist units
        // further along world z. Each anchor gets a handle one local unit along z, pointing at the
        // other anchor, so the first piece is straight.
        if (_transform.childCount == 0)
        {
            GameObject anchorObjFirst = new GameObject("Anchor 0");
            anchorObjFirst.transform.parent = _transform;
            anchorObjFirst.transform.position = _transform.position;
            PointObject anchorObjFirstPointObj = anchorObjFirst.AddComponent<PointObject>();
            anchorObjFirstPointObj.GizmosColor = CurveColor;
            anchorObjFirstPointObj.GizmosShape = PointObject.Shape.Sphere;
            anchorObjFirstPointObj.GizmosSize = 0.4f;
            GameObject controlObjFirst = new GameObject("Control 1");
            controlObjFirst.transform.parent = anchorObjFirst.transform;
            controlObjFirst.transform.localPosition = new Vector3(0, 0, 1);
            PointObject controlObjFirstPointObj = controlObjFirst.AddComponent<PointObject>();
            controlObjFirstPointObj.GizmosColor = CurveColor;
            controlObjFirstPointObj.GizmosShape = PointObject.Shape.Cube;
            controlObjFirstPointObj.GizmosSize = 0.2f;

            GameObject anchorObj0 = new GameObject("Anchor 1");
            anchorObj0.transform.parent = _transform;
            anchorObj0.transform.position = anchorObjFirst.transform.position + new Vector3(0, 0, dist);
            PointObject anchorObj0PointObj = anchorObj0.AddComponent<PointObject>();
            anchorObj0PointObj.GizmosColor = CurveColor;
            anchorObj0PointObj.GizmosShape = PointObject.Shape.Sphere;
            anchorObj0PointObj.GizmosSize = 0.4f;
            GameObject controlObj0 = new GameObject("Control 0");
            controlObj0.transform.parent = anchorObj0.transform;
            controlObj0.transform.localPosition = new Vector3(0, 0, -1);
            PointObject controlObj0PointObj = controlObj0.AddComponent<PointObject>();
            controlObj0PointObj.GizmosColor = CurveColor;
            controlObj0PointObj.GizmosShape = PointObject.Shape.Cube;
            controlObj0PointObj.GizmosSize = 0.2f;
        }
        else
        {
            int anchorIndex = 0;
            Transform anchorObjBack = null;
            // Walks Anchor 0, 1, 2, ... until a name is missing, leaving anchorObjBack as the
            // highest consecutive anchor and anchorIndex as the next free index. With Anchor -1, 0
            // and 1, the loop stops at 2 with anchorObjBack = Anchor 1.
            while(_transform.Find("Anchor " + anchorIndex) != null)
            {
                anchorObjBack = _transform.Find("Anchor " + anchorIndex);
                anchorIndex++;
            }
            // Without an Anchor 0 nothing is added, even when other children exist.
            if (anchorObjBack != null)
            {
                GameObject anchorObj0 = new GameObject("Anchor " + anchorIndex);
                anchorObj0.transform.parent = _transform;
                // Continues the line from the anchor before the last through the last: anchors at
                // z=0 and z=5 with dist 5 put the new one at z=10. The anchor at anchorIndex - 2
                // must exist; Anchor -1 fills that role when Anchor 0 is the highest.
                Vector3 dir = (anchorObjBack.position - _transform.Find("Anchor " + (anchorIndex - 2)).position).normalized;
                anchorObj0.transform.position = anchorObjBack.position + dir * dist;
                anchorObj0.transform.localRotation = Quaternion.identity;
                PointObject anchorObj0PointObj = anchorObj0.AddComponent<PointObject>();
                anchorObj0PointObj.GizmosColor = CurveColor;
                anchorObj0PointObj.GizmosShape = PointObject.Shape.Sphere;
                anchorObj0PointObj.GizmosSize = 0.4f;
                // The new anchor gets a handle named "Control 0" one unit back toward the old last
                // anchor. With these methods the old last anchor carries only "Control 0", so it
                // now gets a "Control 1" pointing at the new anchor, and these two handles close
                // the new piece.
                GameObject controlObj1 = new GameObject("Control 0");
                controlObj1.transform.parent = anchorObj0.transform;
                dir = (anchorObjBack.position - anchorObj0.transform.position).normalized;
                controlObj1.transform.position = anchorObj0.transform.position + dir * 1;
                controlObj1.transform.localRotation = Quaternion.identity;
                PointObject controlObj1PointObj = controlObj1.AddComponent<PointObject>();
                controlObj1PointObj.GizmosColor = CurveColor;
                controlObj1PointObj.GizmosShape = PointObject.Shape.Cube;
                controlObj1PointObj.GizmosSize = 0.2f;

                GameObject controlObj0 = new GameObject("Control 1");
                controlObj0.transform.parent = anchorObjBack.transform;
                dir = (anchorObj0.transform.position - anchorObjBack.position).normalized;
                controlObj0.transform.position = anchorObjBack.transform.position + dir * 1;
                controlObj0.transform.localRotation = Quaternion.identity;
                PointObject controlObj0PointObj = controlObj0.AddComponent<PointObject>();
                controlObj0PointObj.GizmosColor = CurveColor;
                controlObj0PointObj.GizmosShape = PointObject.Shape.Cube;
                controlObj0PointObj.GizmosSize = 0.2f;
            }
        }

        // Only PointObjs is refreshed; BezierCells and the samples stay as they were until Bake.
        AnalysisACPointObj();
    }

    /// <summary>
    /// 删除控制点
    /// </summary>
    public void DeleteACPoint()
    {
        if (_transform == null) _transform = transform;
        // With a single piece left (its two anchors, and the sample holder once baked) every child
        // is destroyed, one at a time from index 0, because DestroyImmediate shifts the remaining
        // children down.
        if (PointObjs.Count <= 4)
        {
            var count = _transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                Object.DestroyImmediate(_transform.GetChild(0).gameObject);
            }
        }
        else
        {
            // Entries are taken from the end of PointObjs, so the list must reflect the current
            // children, as it does after AddACPoint or Bake. The last anchor goes with its handle,
            // and so does the neighbour's handle toward it; the neighbour stays.
            Object.DestroyImmediate(PointObjs[PointObjs.Count - 1].gameObject);
            // Each RemoveAt shortens the list, so Count - 1 moves back one entry each time. The
            // last group is [anchor n-1, its Control 1, anchor n, its Control 0]. The steps
            // destroy Control 0, then anchor n, then anchor n-1's Control 1, and the final
            // RemoveAt drops anchor n-1 from the list only.
            PointObjs.RemoveAt(PointObjs.Count - 1);
            Object.DestroyImmediate(PointObjs[PointObjs.Count - 1].gameObject);
            PointObjs.RemoveAt(PointObjs.Count - 1);
            Object.DestroyImmediate(PointObjs[PointObjs.Count - 1].gameObject);
            PointObjs.RemoveAt(PointObjs.Count - 1);
            // BezierCells and SamplePointObjs are left as they were; the next Bake rebuilds them
            // from the shortened PointObjs.
            PointObjs.RemoveAt(PointObjs.Count - 1);
        }
    }

    /// <summary>
    /// 添加后置控制点
    /// </summary>
    /// <param name="dist"></param>
    public void AddRearACPoint(float dist = 5)
    {
        if (_transform == null) _transform = transform;
        // An empty object gets Anchor -1 dist units back along world z and Anchor 0 at its own
        // position, so this chain grows toward lower indices. Their handles face each other as in
        // AddACPoint.
        if (_transform.childCount == 0)
        {
            GameObject anchorObjFirst = new GameObject("Anchor -1");
            anchorObjFirst.transform.parent = _transform;
            anchorObjFirst.transform.position = _transform.position - new Vector3(0, 0, dist);
            PointObject anchorObjFirstPointObj = anchorObjFirst.AddComponent<PointObject>();
            anchorObjFirstPointObj.GizmosColor = CurveColor;
            anchorObjFirstPointObj.GizmosShape = PointObject.Shape.Sphere;
            anchorObjFirstPointObj.GizmosSize = 0.4f;
            GameObject controlObjFirst = new GameObject("Control 1");
            controlObjFirst.transform.parent = anchorObjFirst.transform;
            controlObjFirst.transform.localPosition = new Vector3(0, 0, 1);
            PointObject controlObjFirstPointObj = controlObjFirst.AddComponent<PointObject>();
            controlObjFirstPointObj.GizmosColor = CurveColor;
            controlObjFirstPointObj.GizmosShape = PointObject.Shape.Cube;
            controlObjFirstPointObj.GizmosSize = 0.2f;

            GameObject anchorObj0 = new GameObject("Anchor 0");
            anchorObj0.transform.parent = _transform;
            anchorObj0.transform.position = _transform.position;
            PointObject anchorObj0PointObj = anchorObj0.AddComponent<PointObject>();
            anchorObj0PointObj.GizmosColor = CurveColor;
            anchorObj0PointObj.GizmosShape = PointObject.Shape.Sphere;
            anchorObj0PointObj.GizmosSize = 0.4f;
            GameObject controlObj0 = new GameObject("Control 0");
            controlObj0.transform.parent = anchorObj0.transform;
            controlObj0.transform.localPosition = new Vector3(0, 0, -1);
            PointObject controlObj0PointObj = controlObj0.AddComponent<PointObject>();
            controlObj0PointObj.GizmosColor = CurveColor;
            controlObj0PointObj.GizmosShape = PointObject.Shape.Cube;
            controlObj0PointObj.GizmosSize = 0.2f;
        }
        else
        {
            int anchorIndex = 0;
            Transform anchorObjBack = null;
            // Walks Anchor 0, -1, -2, ... down to the first missing name, leaving anchorObjBack as
            // the lowest anchor and anchorIndex one below it.
            while (_transform.Find("Anchor " + anchorIndex) != null)
            {
                anchorObjBack = _transform.Find("Anchor " + anchorIndex);
                anchorIndex--;
            }
            if (anchorObjBack != null)
            {
                GameObject anchorObj0 = new GameObject("Anchor " + anchorIndex);
                anchorObj0.transform.parent = _transform;
                // Extends the line from the anchor just above the lowest (anchorIndex + 2) through
                // the lowest, and that anchor must exist. Anchor 0 at z=0 and Anchor -1 at z=-5
                // with dist 5 put Anchor -2 at z=-10.
                Vector3 dir = (anchorObjBack.position - _transform.Find("Anchor " + (anchorIndex + 2)).position).normalized;
                anchorObj0.transform.position = anchorObjBack.position + dir * dist;
                anchorObj0.transform.localRotation = Quaternion.identity;
                PointObject anchorObj0PointObj = anchorObj0.AddComponent<PointObject>();
                anchorObj0PointObj.GizmosColor = CurveColor;
                anchorObj0PointObj.GizmosShape = PointObject.Shape.Sphere;
                anchorObj0PointObj.GizmosSize = 0.4f;
                // Mirrors AddACPoint with the handle names swapped. The new lowest anchor gets
                // "Control 1" facing up the chain, and the old lowest anchor gets a "Control 0"
                // facing down toward it.
                GameObject controlObj1 = new GameObject("Control 1");
                controlObj1.transform.parent = anchorObj0.transform;
                dir = (anchorObjBack.position - anchorObj0.transform.position).normalized;
                controlObj1.transform.position = anchorObj0.transform.position + dir * 1;
                controlObj1.transform.localRotation = Quaternion.identity;
                PointObject controlObj1PointObj = controlObj1.AddComponent<PointObject>();
                controlObj1PointObj.GizmosColor = CurveColor;
                controlObj1PointObj.GizmosShape = PointObject.Shape.Cube;
                controlObj1PointObj.GizmosSize = 0.2f;

                GameObject controlObj0 = new GameObject("Control 0");
                controlObj0.transform.parent = anchorObjBack.transform;
                dir = (anchorObj0.transform.position - anchorObjBack.position).normalized;
                controlObj0.transform.position = anchorObjBack.transform.position + dir * 1;
                controlObj0.transform.localRotation = Quaternion.identity;
                PointObject controlObj0PointObj = controlObj0.AddComponent<PointObject>();
                controlObj0PointObj.GizmosColor = CurveColor;
                controlObj0PointObj.GizmosShape = PointObject.Shape.Cube;
                controlObj0PointObj.GizmosSize = 0.2f;
            }
        }

        AnalysisACPointObj();
    }

    /// <summary>
    /// 删除后置控制点
    /// </summary>
    public void DeleteRearACPoint()
    {
        if (_transform == null) _transform = transform;
        if (PointObjs.Count <= 4)
        {
            var count = _transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                Object.DestroyImmediate(_transform.GetChild(0).gameObject);
            }
        }
        else
        {
            // Entries are taken from the front of PointObjs, which holds the lowest-numbered
            // anchor's group: its handle, then the anchor, then the neighbour's handle toward it.
            Object.DestroyImmediate(PointObjs[1].gameObject);
            // Indices shift left after each RemoveAt. The steps destroy the low anchor's Control 1
            // at index 1, the low anchor at index 0, then the next anchor's Control 0 at index 1
            // again. The last RemoveAt(0) drops the next anchor from the list but keeps its
            // object.
            PointObjs.RemoveAt(1);
            Object.DestroyImmediate(PointObjs[0].gameObject);
            PointObjs.RemoveAt(0);
            Object.DestroyImmediate(PointObjs[1].gameObject);
            PointObjs.RemoveAt(1);
            PointObjs.RemoveAt(0);
        }
    }

    /// <summary>
    /// 起始点到终点的长度
    /// </summary>
    public float Distance
    {
        get
        {
            // The last sample of the last piece holds the accumulated chord length, since only the
            // final piece keeps its end sample. A result of -1 means nothing is baked yet.
            if (SamplePointObjs.Count > 0 && SamplePointObjs[SamplePointObjs.Count - 1].Count > 0)
            {
                var tempList = SamplePointObjs[SamplePointObjs.Count - 1];
                return tempList[tempList.Count - 1].Distance;
            }

            return -1;
        }
    }

    /// <summary>
    /// 计算指定起始点指定距离后得到的采样点
    /// </summary>
    /// <param name="dist"></param>
    /// <returns></returns>
    public SamplePoint GetBezierPoint(float dist)
    {
        SamplePoint samplePoint = null;
        // Null only for a negative dist or before any bake. Otherwise dist 0 and any dist at or
        // past the end clamp to the first and last sample, and values in between are interpolated.
        if (dist < 0 || SamplePointObjs.Count <= 0) return samplePoint;

        if (dist == 0)
        {
            samplePoint = new SamplePoint();
            if (SamplePointObjs.Count > 0 && SamplePointObjs[0].Count > 0)
            {
                samplePoint.Position = SamplePointObjs[0][0].PointObj.position;
                // The first sample looks at the one after it, so its forward is the start direction.
                samplePoint.Direction = SamplePointObjs[0][0].PointObj.forward;
                samplePoint.Distance = SamplePointObjs[0][0].Distance;
            }
        }
        else if (dist >= Distance)
        {
            // Past the end the position clamps to the last sample, and the direction comes from
            // the sample before it, which faces the last one. A bake leaves the final piece
            // segment + 1 samples, at least two, so Count - 2 is a valid index.
            samplePoint = new SamplePoint();
            if (SamplePointObjs.Count > 0 && SamplePointObjs[SamplePointObjs.Count - 1].Count > 0)
            {
                var tempList = SamplePointObjs[SamplePointObjs.Count - 1];
                samplePoint.Position = tempList[tempList.Count - 1].PointObj.position;
                samplePoint.Direction = tempList[tempList.Count - 2].PointObj.forward;
                samplePoint.Distance = tempList[tempList.Count - 1].Distance; 
            }
        }
        else
        {
            // Linear scan over all pieces for the first sample beyond dist, interpolating from the
            // sample just before it.
            for (int i = 0; i < SamplePointObjs.Count; ++i)
            {
                List<SamplePointObject> points = SamplePointObjs[i];
                for (int j = 0; j < points.Count; ++j)
                {
                    var point = points[j];

                    //当点的长度大于当前长度时再判断该点之前是否有点可以进行插值
                    if (point.Distance > dist)
                    {
                        samplePoint = new SamplePoint();
                        // At j == 0 the predecessor is the last kept sample of the previous piece,
                        // because baking removed that piece's end sample as a duplicate of this
                        // first one. The first piece never takes this path, since its first
                        // Distance is 0 and dist is positive here.
                        SamplePointObject preSamplePoint = j >= 1 ? points[j - 1] : SamplePointObjs[i - 1][SamplePointObjs[i - 1].Count - 1];
                        // A predecessor at 2, a sample at 4 and dist 3 give radio 0.5, halfway
                        // between their positions, forwards and rotations.
                        float radio = Mathf.InverseLerp(preSamplePoint.Distance, point.Distance, dist);

                        samplePoint.Position = Vector3.Lerp(preSamplePoint.PointObj.position
                            , point.PointObj.position, radio);
                        samplePoint.Direction = Vector3.Lerp(preSamplePoint.PointObj.forward
                            , point.PointObj.forward, radio);
                        samplePoint.Distance = dist;
                        // Rotation and RotationOnBlock are filled only in this branch; the two
                        // clamped ends leave them at identity.
                        samplePoint.Rotation = Quaternion.Lerp(preSamplePoint.PointObj.rotation
                           , point.PointObj.rotation, radio);

                        // Takes the sixth ancestor of each sample. Samples sit under BezierCell_i,
                        // which sits under SamplePointObjs under this object, so that ancestor is
                        // three levels above this object, and the curve must be nested at least
                        // that deep. Each sample's local rotation is combined with that ancestor's
                        // local rotation before blending.
                        Transform preBlockTran = preSamplePoint.PointObj.parent.parent.parent.parent.parent.parent;
                        Quaternion preBlockRot = preSamplePoint.PointObj.localRotation * preBlockTran.localRotation;
                        Transform blockTran = point.PointObj.parent.parent.parent.parent.parent.parent;
                        Quaternion blockRot = point.PointObj.localRotation * blockTran.localRotation;

                        samplePoint.RotationOnBlock = Quaternion.Lerp(preBlockRot, blockRot, radio);
                        return samplePoint;
                    }
                }
            }
        }

        return samplePoint;
    }

    //是否显示
    public void ToggleGizmos(bool show)
    {
        ShowGizmos = show;
        // The same flag goes to each anchor and handle in PointObjs, and each needs a PointObject
        // component. Sample objects keep their own ShowGizmos.
        for (int i = 0; i < PointObjs.Count; ++i)
        {
            PointObjs[i].GetComponent<PointObject>().ShowGizmos = show;
        }
    }

    void Start()
    {
        // Runs in the editor as well because of ExecuteInEditMode.
        _transform = transform;
    }

    void OnDrawGizmos()
    {
        if (!ShowGizmos)
            return;

        // On every fifth frame count (5, 10, 15, ...) the whole sample hierarchy is destroyed and
        // rebuilt from inside gizmo drawing, so anchor edits reach the samples without a manual
        // Bake.
        if (ReBake && Time.frameCount % 5 == 0) Bake();

        // Blue lines join each piece's anchors to their handles.
        Gizmos.color = Color.blue;
        for (int i = 0; i < BezierCells.Count; ++i)
        {
            BezierCell cell = BezierCells[i];
            Gizmos.DrawLine(cell.AnchorPoint0.position, cell.ControlPoint0.position);
            Gizmos.DrawLine(cell.AnchorPoint1.position, cell.ControlPoint1.position);
        }

        Gizmos.color = CurveColor;
        for (int i = 0; i < SamplePointObjs.Count; i++)
        {
            List<SamplePointObject> points = SamplePointObjs[i];
            for (int j = 0; j < points.Count - 1; j++)
            {
                Gizmos.DrawLine(points[j].PointObj.position, points[j + 1].PointObj.position);
            }

            //统一在曲线之间用直线连接起来
            if (i < SamplePointObjs.Count - 1)
            {
                // Bridges the gap left by the removed end sample: the line runs from this piece's
                // last kept sample to the next piece's first, which sits on their shared anchor.
                var prevPoint = points[points.Count - 1];
                var currPoint = SamplePointObjs[i+1][0];
                Gizmos.DrawLine(prevPoint.PointObj.position, currPoint.PointObj.position);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if (!ShowGizmos) return;
    }

    private void AnalysisACPointObj()
    {
        if (_transform == null) _transform = transform;
        // The forward pass adds [anchor i, its Control 1, anchor i+1, its Control 0] for each pair
        // that has both handles. A gap or missing handle skips that pair rather than ending the
        // scan.
        PointObjs.Clear();
        // Only compared with 0: any other value skips the backward pass, which runs only when
        // Anchor 0 exists.
        int anchorIndexInit = 10000;
        // For anchors numbered consecutively from 0, the highest index is below childCount, so
        // this bound reaches it.
        for (int i = 0; i < _transform.childCount; ++i)
        {
            Transform anchorObj = _transform.Find("Anchor " + i);
            Transform controlObj1 = anchorObj != null ? anchorObj.Find("Control 1") : null;
            Transform nextAnchorObj = _transform.Find("Anchor " + (i + 1));
            Transform controlObj2 = nextAnchorObj != null ? nextAnchorObj.Find("Control 0") : null;

            //记录最初的一个点称号
            if (i == 0 && anchorObj != null)
                anchorIndexInit = 0;

            if (anchorObj != null && controlObj1 != null && nextAnchorObj != null && controlObj2 != null)
            {
                PointObjs.Add(anchorObj);
                PointObjs.Add(controlObj1);
                PointObjs.Add(nextAnchorObj);
                PointObjs.Add(controlObj2);
            }
        }

        if (anchorIndexInit == 0)
        {
            for (int i = 0; i < _transform.childCount; ++i)
            {
                Transform anchorObj = _transform.Find("Anchor " + (i * -1));
                Transform controlObj1 = anchorObj != null ? anchorObj.Find("Control 0") : null;
                Transform nextAnchorObj = _transform.Find("Anchor " + ((i + 1) * -1));
                Transform controlObj2 = nextAnchorObj != null ? nextAnchorObj.Find("Control 1") : null;
                if (anchorObj != null && controlObj1 != null && nextAnchorObj != null && controlObj2 != null)
                {
                    // Inserting in reverse at index 0 gives [anchor -(i+1), its Control 1, anchor
                    // -i, its Control 0], the same layout as the forward groups. Each lower group
                    // lands in front, so PointObjs runs from the lowest anchor to the highest.
                    PointObjs.Insert(0, controlObj1);
                    PointObjs.Insert(0, anchorObj);
                    PointObjs.Insert(0, controlObj2);
                    PointObjs.Insert(0, nextAnchorObj);
                }
            }
        }
    }

    /// <summary>
    /// 初始化贝塞尔曲线片段
    /// </summary>
    private void BakeCurvePoints()
    {
        BezierCells.Clear();
        // Cuts PointObjs into groups of four in the order BezierCell expects: start anchor, start
        // handle, end anchor, end handle. A trailing group of fewer than four is ignored.
        for (int i = 0; i < PointObjs.Count; i += 4)
        {
            if (i + 3 < PointObjs.Count)
            {
                BezierCell cell = new BezierCell(PointObjs[i], PointObjs[i + 1], PointObjs[i + 2], PointObjs[i + 3]);
                BezierCells.Add(cell);
            }
        }

        BakeSamplePointObjs(Segment);
    }

    /// <summary>
    /// 初始化贝塞尔曲线片段
    /// </summary>
    private void InitCurvePoints()
    {
        BezierCells.Clear();
        for (int i = 0; i < PointObjs.Count; i += 4)
        {
            if (i + 3 < PointObjs.Count)
            {
                BezierCell cell = new BezierCell(PointObjs[i], PointObjs[i + 1], PointObjs[i + 2], PointObjs[i + 3]);
                BezierCells.Add(cell);
            }
        }

        // Same grouping as BakeCurvePoints, but the samples are rebound from the hierarchy instead
        // of recreated.
        InitSamplePointObjs();
    }

    /// <summary>
    /// 烘培采样点
    /// </summary>
    /// <param name="segment"></param>
    public void BakeSamplePointObjs(int segment)
    {
        // A non-positive segment leaves the old samples and SamplePointObjs untouched; the Range
        // attribute on Segment only limits the inspector value.
        if (segment <= 0) return;

        //clear old points
        Transform pointsTran = _transform.Find("SamplePointObjs");
        if (pointsTran != null)
        {
            // In the editor the old holder is removed at once. Elsewhere Destroy takes effect only
            // at the end of the frame, so the old holder stays beside the new one of the same name
            // until then.
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                Object.DestroyImmediate(pointsTran.gameObject);
            else
                Object.Destroy(pointsTran.gameObject);
        }
        pointsTran = Utility.Instance.CreateGameObject(_transform, "SamplePointObjs").transform;

        SamplePointObjs.Clear();
        float dist = 0;
        for (int i = 0; i < BezierCells.Count; i++)
        {
            // InitSamplePointObjs later looks samples up by these names, so they must stay
            // BezierCell_i and SamplePointObj_j.
            Transform cellTran = Utility.Instance.CreateGameObject(pointsTran, "BezierCell_" + i).transform;
            cellTran.parent = pointsTran;
            cellTran.localPosition = Vector3.zero;
            cellTran.localRotation = Quaternion.identity;
            List<SamplePointObject> samplePointObjs = new List<SamplePointObject>();
            List<SamplePoint> samplePoints = BezierCells[i].UpdateSamplePoints(segment);
            if (samplePoints != null && samplePoints.Count > 0)
            {
                for (int j = 0; j < samplePoints.Count; ++j)
                {
                    // Offsets the piece-local distance by the length of all earlier pieces. If the
                    // first piece measures 10, a sample 3 units into the second gets Distance 13.
                    samplePoints[j].Distance += dist;
                    Transform sampleObj = Utility.Instance.CreateGameObject(pointsTran, "SamplePointObj_" + j).transform;
                    sampleObj.parent = cellTran;
                    sampleObj.position = samplePoints[j].Position;
                    // Each sample faces the next one. The last copies the rotation of the sample
                    // before it, which exists because segment is at least 1.
                    if (j == samplePoints.Count - 1)
                        sampleObj.rotation = samplePointObjs[samplePointObjs.Count - 1].transform.rotation;
                    else sampleObj.rotation = Quaternion.LookRotation(samplePoints[j + 1].Position - samplePoints[j].Position);
                    //设置 bake 资源
                    SamplePointObject samplePointObj = sampleObj.gameObject.AddComponent<SamplePointObject>();
                    samplePointObj.PointObj = sampleObj;
                    samplePointObj.Distance = samplePoints[j].Distance;
                    samplePointObj.GizmosSize = 0.1f;
                    samplePointObj.GizmosColor = Color.gray;
                    samplePointObjs.Add(samplePointObj);
                }
                // Read from the data list before the end object is removed, so the next piece
                // starts from this piece's full end distance.
                dist = samplePoints[samplePoints.Count - 1].Distance;
                // Every piece but the last drops its end sample, because the next piece's first
                // sample has the same position on the shared anchor and the same Distance.
                if (i != BezierCells.Count - 1) { 
                    //防止运行时出现重复点，暂时用UnityEngine.Object 包裹
                    if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                        Object.DestroyImmediate(samplePointObjs[samplePointObjs.Count - 1].PointObj.gameObject);
                    else
                        Object.Destroy(samplePointObjs[samplePointObjs.Count - 1].PointObj.gameObject);
                    samplePointObjs.RemoveAt(samplePointObjs.Count - 1);
                }
            }
            // The list is added even when empty, so SamplePointObjs[i] stays aligned with
            // BezierCells[i].
            SamplePointObjs.Add(samplePointObjs);
        }
    }

    /// <summary>
    /// 初始化算好的采样点
    /// </summary>
    public void InitSamplePointObjs()
    {
        SamplePointObjs.Clear();
        // _transform must already be cached, as Init does. Names are looked up by index up to each
        // childCount, so a missing name is skipped rather than ending the scan.
        Transform pointsTran = _transform.Find("SamplePointObjs");
        if (pointsTran != null)
        {
            for (int i = 0; i < pointsTran.childCount; ++i)
            {
                Transform cellTran = pointsTran.Find("BezierCell_" + i);
                if (cellTran != null)
                {
                    List<SamplePointObject> samplePointObjs = new List<SamplePointObject>();
                    for (int j = 0; j < cellTran.childCount; ++j)
                    {
                        Transform pointTran = cellTran.Find("SamplePointObj_" + j);
                        if (pointTran != null)
                        {
                            SamplePointObject samplePointObj = pointTran.GetComponent<SamplePointObject>();
                            samplePointObjs.Add(samplePointObj);
                        }
                    }
                    SamplePointObjs.Add(samplePointObjs);
                }
            }
        }
    }
}
