/*
 * Lets code attach plain callbacks to UI pointer, selection and drag events on a GameObject. Get
 * returns the component already on the object or adds one. Each event override calls the matching
 * delegate with the component's own GameObject and discards the event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger {
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public VoidDelegate onDown;  
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate onSelect;
    public VoidDelegate onUpdateSelect;
    public VoidDelegate onDrag; 
    public VoidDelegate onDrop; 
    public VoidDelegate onEndDrag; 

    /// <summary>
    /// Repeated calls on one object return the same instance, so assigning a delegate field
    /// replaces any earlier handler; use += to add one instead.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
            listener = go.AddComponent<EventTriggerListener>();
        return listener;
	}
    
	/// <summary>
	/// These overrides do not call the EventTrigger base methods, so entries configured in its
	/// triggers list are not invoked for these ten events. An unassigned delegate is skipped by the
	/// null check.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)onClick(gameObject);
    }
    
    public override void OnPointerDown (PointerEventData eventData)
    {
        if (onDown != null)onDown(gameObject);
    }
    
    public override void OnPointerEnter (PointerEventData eventData)
    {
        if (onEnter != null)onEnter(gameObject);
    }
    
    public override void OnPointerExit (PointerEventData eventData)
    {
        if (onExit != null)onExit(gameObject);
    }
    
    public override void OnPointerUp (PointerEventData eventData)
    {
        if (onUp != null)onUp(gameObject);
    }
    
    public override void OnSelect (BaseEventData eventData)
    {
        if (onSelect != null)onSelect(gameObject);
    }
    
    public override void OnUpdateSelected (BaseEventData eventData)
    {
        if (onUpdateSelect != null)onUpdateSelect(gameObject);
    }
    
    public override void OnDrag (PointerEventData eventData)
    {
        if (onDrag != null)onDrag(gameObject);   
    }
    
    public override void OnDrop (PointerEventData eventData)
    {
        if (onDrop != null)onDrop(gameObject);
    }
    public override void OnEndDrag (PointerEventData eventData)
    {
        if (onEndDrag != null)onEndDrag(gameObject);
    }
}
