/*
 * On Start, applies Order as the sorting order to this object's Canvas and to every Renderer on it
 * and its children.
 */
using UnityEngine;

public class RenderOrder : MonoBehaviour
{
    public int Order;

    void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            // Without overrideSorting, a nested canvas ignores its own sortingOrder.
            canvas.overrideSorting = true;
            canvas.sortingOrder = Order;
        }

        Renderer[] renderers = this.transform.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingOrder = Order;
        }
    }
}
