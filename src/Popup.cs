/*
 * Base popup whose MainGroup holds the visible content. Showing activates MainGroup and moves the
 * popup's RectTransform to last sibling so it draws above its siblings. Hiding deactivates
 * MainGroup, and IsShow follows both. The helpers attach EventTriggerListener delegates, doing
 * nothing when the button or delegate is null.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
	[SerializeField] protected GameObject MainGroup;
	[SerializeField] protected RectTransform ThisRectTransform;

    public bool IsShow { get; protected set; }

	protected void AddClickEvent(GameObject button, EventTriggerListener.VoidDelegate voidDelegate)
	{
		if (button == null || voidDelegate == null)
		{
			return;
		}

		EventTriggerListener.Get(button).onClick += voidDelegate;
	}

	protected void AddDownEvent(GameObject button, EventTriggerListener.VoidDelegate voidDelegate)
	{
		if (button == null || voidDelegate == null)
		{
			return;
		}

		EventTriggerListener.Get(button).onDown += voidDelegate;
	}

	protected void AddUpEvent(GameObject button, EventTriggerListener.VoidDelegate voidDelegate)
	{
		if (button == null || voidDelegate == null)
		{
			return;
		}

		EventTriggerListener.Get(button).onUp += voidDelegate;
	}

	/// <summary>
	/// Each show sends a popup_show tracking event with the GameObject's name.
	/// </summary>
	protected void MoveInScreen()
	{
		MainGroup.gameObject.SetActive(true);
		ThisRectTransform.SetAsLastSibling();
        IsShow = true;

        TrackUtil.CustomEvent("popup_show", base.gameObject.name, string.Empty, TrackHelper.BuildNormalExt());
	}

	/// <summary>
	/// If MainGroup is unassigned, the first child is used and kept for later calls.
	/// </summary>
	protected void MoveOutScreen()
	{
		if (MainGroup == null)
		{
			MainGroup = transform.GetChild(0).gameObject;
		}

		MainGroup.SetActive(false);
        IsShow = false;
	}

	public void ClosePage()
	{
		MoveOutScreen();
	}
}
