/*
 * Plain data record for one pass point: id, kind, mileage from start, countdown ratio.
 */
using UnityEngine;

public class PassPointInfo
{
    public enum PointType
    {
        Null,
        CheckPoint,
        TerminalPoint
    }

    public int ID;
    public PointType Type;
    public float Mileage; //距离起点的里程,单位：米
    public float CountDownRadio; //倒数百分比
}
