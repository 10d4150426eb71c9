// Stand-in for UnityEngine's rendering types (not Unity's code): nothing is drawn; renderers,
// materials and canvases hold state only, so code can read back what it set.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }
}
