// Stand-in for UnityEngine's physics types (not Unity's code).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collider2D collider;
    }
}
