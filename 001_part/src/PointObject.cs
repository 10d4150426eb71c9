/*
 * Draws an editor gizmo at the object's position in a chosen shape, colour and size, only while
 * ShowGizmos is on. A selected object gets a second, green pass in the opposite style: filled
 * shapes gain a wire outline and wire shapes are filled in.
 */
using UnityEngine;

public class PointObject : MonoBehaviour
{
    /// <summary>
    /// Starts off, so nothing is drawn until it is set, for example by
    /// BezierCurveObject.ToggleGizmos.
    /// </summary>
    public bool ShowGizmos = false;
    //皮肤颜色
    public Color GizmosColor = Color.white;

    //形状
    public enum Shape { Sphere, Cube, WireSphere, WireCube };
    public Shape GizmosShape = Shape.Sphere;
    //大小
    public float GizmosSize = 0.3f;

    private Transform _transform;

    void OnDrawGizmos()
    {
        if (!ShowGizmos)
            return;

        DrawPoint(false);
    }

    void OnDrawGizmosSelected()
    {
        if (!ShowGizmos)
            return;

        DrawPoint(true);
    }

    private void DrawPoint(bool selected)
    {
        if (_transform == null) _transform = transform;
        Gizmos.color = GizmosColor;
        switch (GizmosShape)
        {
            case Shape.Sphere:
                Gizmos.DrawSphere(_transform.position, GizmosSize);
                break;

            case Shape.Cube:
                // GizmosSize is a sphere radius, so the cube edge is twice GizmosSize, as wide as
                // a sphere of that size.
                Gizmos.DrawCube(_transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
                break;

            case Shape.WireSphere:
                Gizmos.DrawWireSphere(_transform.position, GizmosSize);
                break;

            case Shape.WireCube:
                Gizmos.DrawWireCube(_transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
                break;
        }

        if (selected)
        {
            // Drawn after the normal pass, at the same position and size, so the green shape lies
            // over it.
            Gizmos.color = Color.green;
            switch (GizmosShape)
            {
                case Shape.Sphere:
                    Gizmos.DrawWireSphere(_transform.position, GizmosSize);
                    break;

                case Shape.Cube:
                    Gizmos.DrawWireCube(_transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
                    break;

                case Shape.WireSphere:
                    Gizmos.DrawSphere(_transform.position, GizmosSize);
                    break;

                case Shape.WireCube:
                    Gizmos.DrawCube(_transform.position, new Vector3(GizmosSize * 2, GizmosSize * 2, GizmosSize * 2));
                    break;
            }
        }
    }
}
