/*
 * Lets other code attach plain delegates to a GameObject's Unity messages (lifecycle, physics, 2D
 * physics) and to EventSystem pointer, drag and selection events. Get fetches or adds the
 * component. Callers then assign the public Action fields. Each message method checks its field
 * for null and forwards the call with its argument unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/**
 *GameObject的事件监听委托类
 */
public class ObjectEventListener : EventTrigger
{
    // Life Events
    public Action StartEventHander;
    /// <summary>
    /// AddComponent runs OnEnable at once, so a handler assigned after Get misses the first enable.
    /// StartEventHander still fires, because Start is deferred until the next frame.
    /// </summary>
    public Action EnableEventHander;
    public Action DisableEventHander;
    public Action DestroyEventHander;
    public Action BecameVisibleEventHander;
    public Action BecameInvisibleEventHander;
    public Action UpdateEventHander;
    public Action FixedUpdateEventHander;
    public Action LateUpdateEventHander;
    public Action AnimatorMoveEventHander;
    public Action AnimatorIKEventHander;

    // 3D Events
    public Action<Collision> CollisionEnterEventHander;
    /// <summary>
    /// Collision and trigger delegates fire only if Unity sends the message, which needs colliders
    /// and a Rigidbody of the matching 2D or 3D kind.
    /// </summary>
    public Action<Collision> CollisionStayEventHander;
    public Action<Collision> CollisionExitEventHander;

    public Action<Collision2D> CollisionEnter2DEventHander;
    public Action<Collision2D> CollisionStay2DEventHander;
    public Action<Collision2D> CollisionExit2DEventHander;

    public Action<Collider> TriggerEnterEventHander;
    public Action<Collider> TriggerStayEventHander;
    public Action<Collider> TriggerExitEventHander;

    public Action<Collider2D> TriggerEnter2DEventHander;
    public Action<Collider2D> TriggerStay2DEventHander;
    public Action<Collider2D> TriggerExit2DEventHander;

    // Trigger Event Type
    // Drag
    public Action<PointerEventData> BeginDragHander;
    /// <summary>
    /// Pointer, drag and selection delegates need an EventSystem in the scene, plus a raycaster
    /// that can hit this object.
    /// </summary>
    public Action<PointerEventData> DragHander;
    public Action<PointerEventData> EndDragHander;
    public Action<BaseEventData> CancelHander;
    public Action<BaseEventData> DeselectHander;
    public Action<PointerEventData> DropHander;
    public Action<PointerEventData> InitializePotentialDragHander;
    public Action<AxisEventData> MoveHander;
    public Action<PointerEventData> PointerClickHander;
    public Action<PointerEventData> PointerDownHander;
    public Action<PointerEventData> PointerEnterHander;
    public Action<PointerEventData> PointerExitHander;
    public Action<PointerEventData> PointerUpHander;
    public Action<PointerEventData> ScrollHander;
    public Action<BaseEventData> SelectHander;
    public Action<BaseEventData> SubmitHander;
    public Action<BaseEventData> UpdateSelectedHander;

    /// <summary>
    /// Reuses the first existing listener, so repeated calls on one GameObject share a single set
    /// of delegates. Assigning a field with = replaces any earlier handler, while += chains them.
    /// </summary>
    public static ObjectEventListener Get(GameObject go)
    {
        ObjectEventListener listener = go.GetComponent<ObjectEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<ObjectEventListener>();
        }
        return listener;
    }

    /// <summary>
    /// Lifecycle methods are protected virtual; a subclass that overrides one must call base to
    /// keep its delegate firing.
    /// </summary>
    protected virtual void Start()
    {
        if (StartEventHander != null) StartEventHander();
    }

    protected virtual void OnEnable()
    {
        if (EnableEventHander != null) EnableEventHander();
    }

    protected virtual void OnDisable()
    {
        if (DisableEventHander != null) DisableEventHander();
    }

    protected virtual void OnDestroy()
    {
        if (DestroyEventHander != null) DestroyEventHander();
    }

    /// <summary>
    /// Sent only when the object has a Renderer whose visibility to any camera changes.
    /// </summary>
    protected virtual void OnBecameVisible()
    {
        if (BecameVisibleEventHander != null) BecameVisibleEventHander();
    }

    protected virtual void OnBecameInvisible()
    {
        if (BecameInvisibleEventHander != null) BecameInvisibleEventHander();
    }

    /// <summary>
    /// Update, FixedUpdate and LateUpdate run only while this component is enabled and its
    /// GameObject is active.
    /// </summary>
    protected virtual void Update()
    {
        if (UpdateEventHander != null) UpdateEventHander();
    }

    protected virtual void FixedUpdate()
    {
        if (FixedUpdateEventHander != null) FixedUpdateEventHander();
    }

    protected virtual void LateUpdate()
    {
        if (LateUpdateEventHander != null) LateUpdateEventHander();
    }

    /// <summary>
    /// Needs an Animator on the same object. Defining OnAnimatorMove hands root motion to this
    /// method instead of the Animator.
    /// </summary>
    protected virtual void OnAnimatorMove()
    {
        if (AnimatorMoveEventHander != null) AnimatorMoveEventHander();
    }

    protected virtual void OnAnimatorIK()
    {
        if (AnimatorIKEventHander != null) AnimatorIKEventHander();
    }

    /// <summary>
    /// Collision arrives unchanged from Unity.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (CollisionEnterEventHander != null) CollisionEnterEventHander(collision);
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
        if (CollisionStayEventHander != null) CollisionStayEventHander(collision);
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        if (CollisionExitEventHander != null) CollisionExitEventHander(collision);
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision2D)
    {
        if (CollisionEnter2DEventHander != null) CollisionEnter2DEventHander(collision2D);
    }

    protected virtual void OnCollisionStay2D(Collision2D collision2D)
    {
        if (CollisionStay2DEventHander != null) CollisionStay2DEventHander(collision2D);
    }

    protected virtual void OnCollisionExit2D(Collision2D collision2D)
    {
        if (CollisionExit2DEventHander != null) CollisionExit2DEventHander(collision2D);
    }

    /// <summary>
    /// Trigger messages pass the other Collider, not collision data.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (TriggerEnterEventHander != null) TriggerEnterEventHander(collider);
    }

    protected virtual void OnTriggerStay(Collider collider)
    {
        if (TriggerStayEventHander != null) TriggerStayEventHander(collider);
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (TriggerExitEventHander != null) TriggerExitEventHander(collider);
    }

    protected virtual void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (TriggerEnter2DEventHander != null) TriggerEnter2DEventHander(collider2D);
    }

    protected virtual void OnTriggerStay2D(Collider2D collider2D)
    {
        if (TriggerStay2DEventHander != null) TriggerStay2DEventHander(collider2D);
    }

    protected virtual void OnTriggerExit2D(Collider2D collider2D)
    {
        if (TriggerExit2DEventHander != null) TriggerExit2DEventHander(collider2D);
    }

    /// <summary>
    /// The EventTrigger overrides do not call base, so entries in the component's inspector trigger
    /// list never run for these events. Only the delegates do.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (BeginDragHander != null) BeginDragHander(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (DragHander != null) DragHander(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (EndDragHander != null) EndDragHander(eventData);
    }

    public override void OnCancel(BaseEventData eventData)
    {
        if (CancelHander != null) CancelHander(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        if (DeselectHander != null) DeselectHander(eventData);
    }

    public override void OnDrop(PointerEventData eventData)
    {
        if (DropHander != null) DropHander(eventData);
    }

    /// <summary>
    /// Comes before OnBeginDrag, when a press lands on an object that can be dragged.
    /// </summary>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        if (InitializePotentialDragHander != null) InitializePotentialDragHander(eventData);
    }

    /// <summary>
    /// The AxisEventData here comes from navigation input while this object is selected.
    /// </summary>
    public override void OnMove(AxisEventData eventData)
    {
        if (MoveHander != null) MoveHander(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (PointerClickHander != null) PointerClickHander(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (PointerDownHander != null) PointerDownHander(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (PointerEnterHander != null) PointerEnterHander(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (PointerExitHander != null) PointerExitHander(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (PointerUpHander != null) PointerUpHander(eventData);
    }

    public override void OnScroll(PointerEventData eventData)
    {
        if (ScrollHander != null) ScrollHander(eventData);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (SelectHander != null) SelectHander(eventData);
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (SubmitHander != null) SubmitHander(eventData);
    }

    /// <summary>
    /// Sent every frame while this object is the EventSystem's current selection.
    /// </summary>
    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (UpdateSelectedHander != null) UpdateSelectedHander(eventData);
    }
}
