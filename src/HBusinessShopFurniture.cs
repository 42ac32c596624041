/*
 * Base for a furniture piece placed in the shop scene. When the piece is equipped it shows the
 * piece's photo at double native size; otherwise it deactivates its GameObject. The public
 * UpdateContent and OnSecond forward to virtual hooks that subclasses override. A helper makes any
 * image clickable.
 */
using UnityEngine;
using UnityEngine.UI;
using HClickDetector = UnityEngine.UI.Button;
using EventDelegate = UnityEngine.Events.UnityAction;

public class HBusinessShopFurniture : MonoBehaviour
{
	[SerializeField] private int _furnitureId;

	[SerializeField] protected Image _imgFurniture;

	public int furnitureId { get { return _furnitureId; } }

	/// <summary>
	/// Reuses a Button already on the image, or adds one with no visual transition. raycastTarget
	/// must be on for clicks to reach it. The optional 0.1 alpha threshold ignores clicks on nearly
	/// transparent pixels.
	/// </summary>
	protected void _RegisterOnClickEvent(Image img, EventDelegate listener, bool useAlphaHitTestMinimumThreshold = false)
	{
		var click = img.GetComponent<HClickDetector>();
		if (click == null)
		{
			click = img.gameObject.AddComponent<HClickDetector>();
			click.transition = HClickDetector.Transition.None;
		}
		click.onClick.AddListener(listener);
		img.raycastTarget = true;
		if (useAlphaHitTestMinimumThreshold)
			img.alphaHitTestMinimumThreshold = 0.1f;
	}

	public void UpdateContent()
	{
		_UpdateContent();
	}

	protected virtual void _UpdateContent()
	{
		var furnitureState = Singleton<HBusinessShopManager>.Instance.GetFurnitureState(furnitureId);
		if (furnitureState != null && furnitureState.isEquiped)
		{
			gameObject.SetActive(true);
			_imgFurniture.sprite = Singleton<HBusinessShopManager>.Instance.GetFurniturePhoto(furnitureId, furnitureState.level);
			_imgFurniture.SetNativeSize();
			_imgFurniture.transform.localScale = Vector3.one * 2;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void OnSecond()
	{
		_OnSecond();
	}

	/// <summary>
	/// Does nothing here; it is a per-second hook for subclasses.
	/// </summary>
	protected virtual void _OnSecond()
	{
	}
}
