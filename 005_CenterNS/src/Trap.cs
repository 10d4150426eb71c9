/*
 * Holds a distance, an integer Line and a RacewayObject reference.
 */
using UnityEngine;

public class Trap
{
    public float Dis = 0;
    public int Line = 0;
    public RacewayObject racewayObject;
    public Trap()
    {
    }
}
