/*
 * Evaluates one cubic Bezier piece and samples it at evenly spaced parameter values. The piece's
 * four points are read from Transforms each time it is evaluated. Each sample gets the chord
 * length from the piece's start, and SamplePoint carries one such result.
 */
using UnityEngine;
using System.Collections.Generic;

//用于存储插值计算结果
public class SamplePoint
{
    public float Distance = -1;
    public Vector3 Position = Vector3.zero;
    public Vector3 Direction = Vector3.forward;
    public Quaternion Rotation = Quaternion.identity;
    public Quaternion RotationOnBlock = Quaternion.identity;
}

public class BezierCell
{
    public Transform AnchorPoint0;
    public Transform ControlPoint0;
    public Transform AnchorPoint1;
    public Transform ControlPoint1;

    public float Length = 0;

    public BezierCell(Transform a0, Transform c0, Transform a1, Transform c1)
    {
        AnchorPoint0 = a0;
        ControlPoint0 = c0;
        AnchorPoint1 = a1;
        ControlPoint1 = c1;
    }

    //生成采样数据
    public List<SamplePoint> UpdateSamplePoints(int segment)
    {
        List<SamplePoint> samplePoints = new List<SamplePoint>();

        float dist = 0;

        // Yields segment + 1 points at t = i / segment, so segment must be positive;
        // BakeSamplePointObjs checks this before calling.
        for (int i = 0; i <= segment; i++)
        {
            SamplePoint sp = new SamplePoint();
            float t = (float)i / segment;
            sp.Position = GetBezierCellPoint(t);
            if (i == 0)
            {
                sp.Distance = 0;
            }
            else
            {
                // Distance adds up straight chords between neighbouring samples, so it can only
                // fall short of the true arc length. With segment 2, the end sample holds |P(0.5)
                // - P(0)| + |P(1) - P(0.5)|.
                float curDist = (sp.Position - samplePoints[i - 1].Position).magnitude;
                sp.Distance = curDist + dist;
                dist += curDist;
            }
            samplePoints.Add(sp);
        }

        return samplePoints;
    }

    public Vector3 GetBezierCellPoint(float t)
    {
        Vector3 A = AnchorPoint0.position;
        Vector3 B = ControlPoint0.position;
        Vector3 C = AnchorPoint1.position;
        Vector3 D = ControlPoint1.position;

        // These are the power-basis coefficients of the cubic, with AnchorPoint0 as start,
        // ControlPoint0 and ControlPoint1 as the inner handles and AnchorPoint1 as end. t = 0
        // gives A, and t = 1 gives a + b + c + A, which equals AnchorPoint1.
        float cx = 3 * (B.x - A.x);
        float bx = 3 * (D.x - B.x) - cx;
        float ax = C.x - A.x - cx - bx;

        float cy = 3 * (B.y - A.y);
        float by = 3 * (D.y - B.y) - cy;
        float ay = C.y - A.y - cy - by;

        float cz = 3 * (B.z - A.z);
        float bz = 3 * (D.z - B.z) - cz;
        float az = C.z - A.z - cz - bz;

        return new Vector3(
            ax * (t * t * t) + bx * (t * t) + cx * t + A.x,
            ay * (t * t * t) + by * (t * t) + cy * t + A.y,
            az * (t * t * t) + bz * (t * t) + cz * t + A.z);
    }
}
