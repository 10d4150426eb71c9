/*
 * Bakes a race segment, made of a ruler curve and numbered lane curves, into rows of sample
 * points, then maps a mileage measured on the ruler onto any lane's curve. Bake destroys old point
 * objects and places ruler points every SamplePointInterval metres. For each ruler point it then
 * picks the densely sampled lane position lying across from it. Init rebinds the ruler and lanes
 * and collects mark points and per-lane hit points, but creates no sample points. GetPoint,
 * AddMarkPoint and the gizmo drawing read the arrays and lists these two calls fill.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一个赛道物体实例
/// </summary>
public class RacewayObject : MonoBehaviour
{
    /// <summary>
    /// 总里程
    /// </summary>
    public float TotalMileage
    {
        get
        {
			// Yields -1 when the ruler or its curve is missing; GetPoint and AddMarkPoint then
			// reject every non-negative mileage, because it exceeds -1.
			return MileageRuler != null && MileageRuler.BezierCurveObj != null ? 
				MileageRuler.BezierCurveObj.Distance : -1;
        }
    }

	/// <summary>
	/// 烘焙
	/// </summary>
	public void Bake()
	{
		if (_transfrom == null)
			_transfrom = transform;

		// 清空数据
		for (int i = 0; i < _transfrom.childCount; i++)
		{
			// Removes the output of an earlier bake under each direct child, the ruler included,
			// so a rebake does not pile up a second set of point objects.
			Transform lane = _transfrom.GetChild(i);
			for (int j = 0; j < lane.childCount; j++)
			{
				Transform child = lane.GetChild(j);
				if (child.name == "LaneSamplePoints")
					DestroyImmediate(child.gameObject);
			}
		}

		// Needs a child named MileageRuler carrying a LaneObject; the ruler is baked first because
		// its length sets the sample count used for every lane.
		MileageRuler = transform.Find("MileageRuler").GetComponent<LaneObject>();
		MileageRuler.Bake();

		// 创建各车道对象
		if (Lanes == null)
			Lanes = new List<LaneObject>();
		else
			Lanes.Clear();
		for (int i = 0; i < transform.childCount; i++)
		{
			// Lanes are found by the names Lane 0, Lane 1 and so on up to the child count; a
			// missing number is skipped, so list positions close the gap and may differ from the
			// number in the name.
			Transform lane = transform.Find("Lane " + i);
			if (lane != null)
			{
				LaneObject lo = lane.GetComponent<LaneObject>();
				lo.Bake();
				Lanes.Add(lo);
			}
		}

		// 【标尺轨道】每间隔SamplePointInterval米，生成一个采样点
		// 采样点数
		float num = MileageRuler.BezierCurveObj.Distance / SamplePointInterval;
		// 舍掉小数部分，至少保留起点
		int mSpNum = (int) Mathf.Max(num, 1);
		// 第一步先根据间隔生成所有采样点
		MileageRuler.LaneSamplePoints = new SamplePointObject[mSpNum + 1];
		// Example: a 123 m ruler with a 5 m interval gives num 24.6, so there are 24 regular
		// points at 0, 5, and so on up to 115, plus one end point at 123. The array then holds 25
		// points and the last segment is 8 m long. A ruler shorter than one interval keeps its
		// start point, so it holds 2. Every lane gets this same count, so index i names matching
		// points on all lanes.
		Transform mSpRoot = Utility.Instance.CreateGameObject(MileageRuler.transform, "LaneSamplePoints").transform;
		for (int i = 0; i < mSpNum; i++)
		{
			// Regular ruler points sit at whole multiples of the interval; the distance stored is
			// the one the curve reports for the point it returns.
			float _mileage = SamplePointInterval * i;
			SamplePoint point = MileageRuler.BezierCurveObj.GetBezierPoint(_mileage);
			Transform spoint = Utility.Instance.CreateGameObject(mSpRoot, "LanePoint " + i).transform;
			spoint.position = point.Position;
			spoint.rotation = Quaternion.LookRotation(point.Direction);
			MileageRuler.LaneSamplePoints[i] = spoint.gameObject.AddComponent<SamplePointObject>();
			MileageRuler.LaneSamplePoints[i].PointObj = spoint;
			MileageRuler.LaneSamplePoints[i].GizmosColor = Color.magenta;
			MileageRuler.LaneSamplePoints[i].GizmosShape = PointObject.Shape.Cube;
			MileageRuler.LaneSamplePoints[i].GizmosSize = 0.4f;
			MileageRuler.LaneSamplePoints[i].Distance = point.Distance;
		}
		// 最后一节
		int lastIndex = MileageRuler.LaneSamplePoints.Length - 1;
		// The end point takes index mSpNum and sits at the full ruler length, whether or not that
		// length is a multiple of the interval.
		float lastDis = MileageRuler.BezierCurveObj.Distance;
		SamplePoint lastPoint = MileageRuler.BezierCurveObj.GetBezierPoint(lastDis);
		Transform lastSPointTf = Utility.Instance.CreateGameObject(mSpRoot, "LanePoint " + lastIndex).transform;
		lastSPointTf.position = lastPoint.Position;
		// The end point reuses the rotation of the point before it instead of the curve direction
		// at the end.
		lastSPointTf.rotation = MileageRuler.LaneSamplePoints[lastIndex - 1].PointObj.rotation;
		MileageRuler.LaneSamplePoints[lastIndex] = lastSPointTf.gameObject.AddComponent<SamplePointObject>();
		MileageRuler.LaneSamplePoints[lastIndex].PointObj = lastSPointTf;
		MileageRuler.LaneSamplePoints[lastIndex].GizmosColor = Color.magenta;
		MileageRuler.LaneSamplePoints[lastIndex].GizmosShape = PointObject.Shape.Cube;
		MileageRuler.LaneSamplePoints[lastIndex].GizmosSize = 0.4f;
		MileageRuler.LaneSamplePoints[lastIndex].Distance = lastPoint.Distance;

		// 采样总数
		int smpTotal = mSpNum * _perSimplePoint;

		// 【具体车道】每间隔SamplePointInterval米，生成一个采样点
		for (int i = 0; i < Lanes.Count; i++)
		{
			// Each lane is searched through _perSimplePoint dense samples per ruler interval, e.g.
			// 24 intervals times 50 gives 1200 samples.
			Lanes[i].LaneSamplePoints = new SamplePointObject[mSpNum + 1];
			GameObject spRoot = Utility.Instance.CreateGameObject(Lanes[i].transform, "LaneSamplePoints");
			// Dense samples are spread evenly over the lane's own length, which can differ from
			// the ruler's; sample j lies at j times this spacing, so the lane's exact end is never
			// among them and is added separately below.
			float sliceDis = Lanes[i].BezierCurveObj.Distance / smpTotal;
			SamplePoint[] _smp = new SamplePoint[smpTotal];
			for (int j = 0; j < smpTotal; j++)
			{
				float _mileage = sliceDis * j;
				_smp[j] = Lanes[i].BezierCurveObj.GetBezierPoint(_mileage);
			}
			// Search start for the next ruler point; it moves past each match, so lane points keep
			// the ruler's order and no dense sample is used twice.
			int curMionesIndex = 0;
			for (int j = 0; j < MileageRuler.LaneSamplePoints.Length - 1; j++)
			{
				for (int k = curMionesIndex; k < smpTotal; k++)
				{
					// The offset from ruler point to sample, projected on the sample's direction,
					// falls between -0.5 and 0.5 only when the ruler point is roughly abreast of
					// the sample; the first such sample wins. If none qualifies, entry j stays
					// null and the next ruler point searches from the same start.
					Vector3 v = MileageRuler.LaneSamplePoints[j].PointObj.position - _smp[k].Position;
					float fbNormal = Vector3.Dot(v, _smp[k].Direction);
					if (fbNormal <= 0.5f && fbNormal >= -0.5f)
					{
						curMionesIndex = k + 1;
						Transform sPointTf = Utility.Instance.CreateGameObject(spRoot.transform, "LanePoint " + j).transform;
						sPointTf.position = _smp[k].Position;
						sPointTf.rotation = Quaternion.LookRotation(_smp[k].Direction);
						Lanes[i].LaneSamplePoints[j] = sPointTf.gameObject.AddComponent<SamplePointObject>();
						Lanes[i].LaneSamplePoints[j].PointObj = sPointTf;
						Lanes[i].LaneSamplePoints[j].GizmosColor = Color.magenta;
						Lanes[i].LaneSamplePoints[j].GizmosShape = PointObject.Shape.Cube;
						Lanes[i].LaneSamplePoints[j].GizmosSize = 0.4f;
						Lanes[i].LaneSamplePoints[j].Distance = _smp[k].Distance;
						break;
					}
				}
			}
			// 最后一节
			int lastIndex2 = Lanes[i].LaneSamplePoints.Length - 1;
			SamplePoint lastPoint2 = Lanes[i].BezierCurveObj.GetBezierPoint(Lanes[i].BezierCurveObj.Distance);
			Transform lastSPointTf2 = Utility.Instance.CreateGameObject(spRoot.transform, "LanePoint " + lastIndex2).transform;
			lastSPointTf2.position = lastPoint2.Position;
			// A lane point left null by the scan gives way to the lane's direction at its end.
			lastSPointTf2.rotation = Lanes[i].LaneSamplePoints[lastIndex2 - 1] != null ?
				Lanes[i].LaneSamplePoints[lastIndex2 - 1].PointObj.rotation : Quaternion.LookRotation(lastPoint2.Direction);
			Lanes[i].LaneSamplePoints[lastIndex2] = lastSPointTf2.gameObject.AddComponent<SamplePointObject>();
			Lanes[i].LaneSamplePoints[lastIndex2].PointObj = lastSPointTf2;
			Lanes[i].LaneSamplePoints[lastIndex2].GizmosColor = Color.magenta;
			Lanes[i].LaneSamplePoints[lastIndex2].GizmosShape = PointObject.Shape.Cube;
			Lanes[i].LaneSamplePoints[lastIndex2].GizmosSize = 0.4f;
			Lanes[i].LaneSamplePoints[lastIndex2].Distance = lastPoint2.Distance;
		}

		// 获取命中点
		if (HitPoints == null)
			HitPoints = new List<Transform>();
		else
			HitPoints.Clear();

		// Hit points are looked up as HitPoint0, HitPoint1 and so on, one per lane; a missing one
		// is only logged and skipped, so list positions can then stop matching lane indexes.
		Transform hitPointRoot = _transfrom.Find("HitPoints");
		if (hitPointRoot != null)
		{
			for (int i = 0; i < Lanes.Count; i++)
			{
				string pointName = "HitPoint" + i;
				Transform p = hitPointRoot.Find(pointName);
				if (p != null)
					HitPoints.Add(p);
				else
					Debug.LogWarning("Hipoint : " + i + " missing !");
			}
		}

		HasBaked = true;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	public void Init()
	{
		if (_transfrom == null)
			_transfrom = transform;

		// The ruler is rebound here, but sample point arrays stay as Bake left them, and GetPoint
		// depends on those arrays.
		MileageRuler = transform.Find("MileageRuler").GetComponent<LaneObject>();
		MileageRuler.Init();
        
		// A lane list kept from an earlier Bake or Init is reused and only re-initialized;
		// otherwise lanes are found by name as in Bake.
		if (Lanes == null)
		{
			// 创建各车道对象
			Lanes = new List<LaneObject>();
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform lane = transform.Find("Lane " + i);
				if (lane != null)
				{
					LaneObject lo = lane.GetComponent<LaneObject>();
					lo.Init();
					Lanes.Add(lo);
				}
			}
		}
		else
		{
			for (int i = 0; i < Lanes.Count; i++)
			{
				Lanes[i].Init();
			}
		}

		// 获取所有标记
		if (MarkPoints == null)
			MarkPoints = new List<MarkPointObject>();
		else
			MarkPoints.Clear();

		_markPointsRoot = _transfrom.Find("MarkPoints");
		if (_markPointsRoot != null)
		{
			// Marks are gathered from every descendant, not only from the MarkPoints child, but
			// only when that child exists; each has its Tagged flag cleared and the list is sorted
			// by the marks' own ordering.
			MarkPointObject[] mpList = GetComponentsInChildren<MarkPointObject>();
			for (int i = 0; i < mpList.Length; i++)
			{
				mpList[i].Tagged = false;
				MarkPoints.Add(mpList[i]);
			}
			MarkPoints.Sort();
		}

		// Ensures a parent exists for marks added later, since AddMarkPoint relies on Init having
		// run.
		if (_markPointsRoot == null)
			_markPointsRoot = Utility.Instance.CreateGameObject(transform, "MarkPoints").transform;

		// 获取命中点
		if (HitPoints == null)
			HitPoints = new List<Transform>();
		else
			HitPoints.Clear();
		Transform hitPointRoot = _transfrom.Find("HitPoints");
		if (hitPointRoot != null)
		{
			for (int i = 0; i < Lanes.Count; i++)
			{
				string pointName = "HitPoint" + i;
				Transform p = hitPointRoot.Find(pointName);
				if (p != null)
					HitPoints.Add(p);
				else
					Debug.LogWarning("Hipoint : " + i + " missing !");
			}
		}

		HasInit = true;
	}

	/// <summary>
	/// 获取位置
	/// </summary>
	/// <param name="laneIndex">车道索引，-1：标尺轨道</param>
	/// <param name="mileage">里程数</param>
	/// <returns></returns>
	public SamplePoint GetPoint(int laneIndex, float mileage)
	{
		SamplePoint point = null;

		// Lane index -1 reads the ruler curve directly, with no range check on the mileage.
		if (laneIndex == -1)
		{
			point = MileageRuler.BezierCurveObj.GetBezierPoint(mileage);
		}
		else
		{
			// 越界判断
			if (Lanes == null || laneIndex < 0 || laneIndex > Lanes.Count - 1 || mileage < 0 ||
				mileage > TotalMileage)
				return null;

			// 标尺轨道
			// 当前里程赛道的上一个采样点的索引
			int curMileageIndex = MileageRuler.GetNextSamplePointIndex(mileage) - 1;
			// The ruler's next-point index minus one names the segment holding the mileage; it
			// must leave room for index + 1 in the lane array, or null is returned.
			if (curMileageIndex < 0 || curMileageIndex >= Lanes[laneIndex].LaneSamplePoints.Length - 1)
				return null;
			// A lane entry left null by Bake makes the Distance read throw; the exception is
			// logged and null is returned.
			try
			{
				// Carries the mileage's fraction of its ruler segment over to the matching lane
				// segment: with ruler points at 10 and 15, lane points at 10.4 and 16.2 and
				// mileage 12, the fraction is 0.4 and the lane distance is 10.4 + 0.4 × 5.8 =
				// 12.72.
				float dis = Mathf.Lerp(Lanes[laneIndex].LaneSamplePoints[curMileageIndex].Distance,
					Lanes[laneIndex].LaneSamplePoints[curMileageIndex + 1].Distance,
					Mathf.InverseLerp(MileageRuler.LaneSamplePoints[curMileageIndex].Distance,
						MileageRuler.LaneSamplePoints[curMileageIndex + 1].Distance, mileage));

				point = Lanes[laneIndex].BezierCurveObj.GetBezierPoint(dis);
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning("Exception : " + ex + "  laneIndex : " + laneIndex + "\t| Lanes : " + Lanes +
					"\t| curMileageIndex : " + curMileageIndex + "\t| Lanes[laneIndex].LaneSamplePoints.Length" +
					Lanes[laneIndex].LaneSamplePoints.Length + "\t| MileageRuler.LaneSamplePoints.Length : "
					+ MileageRuler.LaneSamplePoints.Length);
			}
		}
		return point;
	}

	/// <summary>
	/// 添加标记
	/// </summary>
	/// <param name="mileage">里程</param>
	/// <param name="name">名字</param>
	public void AddMarkPoint(float mileage, string name)
	{
		// Marks outside 0 to TotalMileage are ignored; the list is re-sorted after each add so it
		// keeps the marks' ordering.
		if (mileage < 0 || mileage > TotalMileage)
			return;

		GameObject point = Utility.Instance.CreateGameObject(_markPointsRoot, name);
		MarkPointObject mp = point.AddComponent<MarkPointObject>();
		mp.SetRaceway(this);
		mp.Place(mileage);
		MarkPoints.Add(mp);
		MarkPoints.Sort();
	}

    /// <summary>
    /// 移除标记
    /// </summary>
    /// <param name="name"></param>
    public void RemoveMarkPoint(string name)
    {
        // Walks children from the end because DestroyImmediate removes each match from the child
        // list during the loop; every child with the name is removed.
        for (int i = _markPointsRoot.childCount - 1; i >= 0; i--)
        {
            Transform child = _markPointsRoot.GetChild(i);
            if (child.name == name)
            {
                MarkPointObject comp = child.GetComponent<MarkPointObject>();
                MarkPoints.Remove(comp);
                DestroyImmediate(comp.gameObject);
            }
        }
    }

    /// <summary>
    /// 根据名字获得标记点实例
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public MarkPointObject GetMarkPoint(string name)
    {
        // Matches by substring and returns the first hit in sorted order, so asking for Start also
        // finds a mark named Start2.
        for (int i = 0; i < MarkPoints.Count; i++)
            if (MarkPoints[i].Name.Contains(name))
                return MarkPoints[i];
        return null;
    }

	/// <summary>
	/// 绘制控制
	/// </summary>
	/// <param name="show"></param>
	public void ToggleGizmos(bool show)
	{
		// Acts only when the state changes, pushing it to each lane, its curve and control point
		// components, the ruler the same way, and every mark point.
		if (_showGizmos != show)
		{
			_showGizmos = show;
			// 各车道轨道
			for (int i = 0; i < Lanes.Count; i++)
			{
				Lanes[i].ShowGizmos = _showGizmos;
                Lanes[i].BezierCurveObj.ShowGizmos = _showGizmos;
				for (int j = 0; j < Lanes[i].BezierCurveObj.PointObjs.Count; j++)
				{
					PointObject comp = Lanes[i].BezierCurveObj.PointObjs[j].GetComponent<PointObject>();
					if (comp != null)
						comp.ShowGizmos = _showGizmos;
				}
			}

			// 标尺轨道
			MileageRuler.ShowGizmos = _showGizmos;
            MileageRuler.BezierCurveObj.ShowGizmos = _showGizmos;
			for (int i = 0; i < MileageRuler.BezierCurveObj.PointObjs.Count; i++)
			{
                PointObject comp = MileageRuler.BezierCurveObj.PointObjs[i].GetComponent<PointObject>();
				if (comp != null)
					comp.ShowGizmos = _showGizmos;
			}

			// 标记点
			for (int i = 0; i < MarkPoints.Count; i++)
			{
				MarkPoints[i].ShowGizmos = _showGizmos;
			}
		}
	}

    /// <summary>
    /// 是否已经烘焙
    /// </summary>
    public bool HasBaked = false;

    /// <summary>
    /// 是否已经初始化
    /// </summary>
    public bool HasInit = false;

	/// <summary>
	/// 采样点生成距离
	/// </summary>
	public float SamplePointInterval = 5;

	/// <summary>
	/// 所属区域
	/// </summary>
	public BlockObject ParentBlock;

	/// <summary>
	/// 上一个赛道
	/// </summary>
	public RacewayObject LastRacewayObject;

	/// <summary>
	/// 下一个赛道
	/// </summary>
	public RacewayObject NextRacewayObject;

	/// <summary>
	/// 里程标尺
	/// </summary>
	public LaneObject MileageRuler;

	/// <summary>
	/// 车道列表
	/// </summary>
	public List<LaneObject> Lanes;

	/// <summary>
	/// 标记列表
	/// </summary>
	public List<MarkPointObject> MarkPoints = null;

	/// <summary>
	/// 命中点
	/// </summary>
	public List<Transform> HitPoints = null;

	Transform _transfrom = null;
	Transform _markPointsRoot = null;
	bool _showGizmos = false;

    /// <summary>
    /// 每段烘焙采样数
    /// </summary>
    int _perSimplePoint = 50;

	/// <summary>
	/// Clears both flags on wake, so they report only Bake and Init calls made since then.
	/// </summary>
	void Awake()
	{
		_transfrom = transform;
		HasBaked = false;
		HasInit = false;
	}

	void OnDrawGizmos()
	{
		if (!_showGizmos)
			return;

		// Draws a line from each ruler point to the lane point with the same index, showing which
		// positions Bake paired; null lane entries are skipped, and lane arrays are indexed by the
		// ruler length, which Bake makes equal.
		if (MileageRuler != null && MileageRuler.LaneSamplePoints != null && Lanes.Count > 0)
		{
			Gizmos.color = Color.magenta;
			for (int i = 0; i < MileageRuler.LaneSamplePoints.Length; i++)
			{
				for (int j = 0; j < Lanes.Count; j++)
					if (Lanes[j].LaneSamplePoints[i] != null)
						Gizmos.DrawLine(MileageRuler.LaneSamplePoints[i].PointObj.position,
							Lanes[j].LaneSamplePoints[i].PointObj.position);
			}
		}
	}
}
