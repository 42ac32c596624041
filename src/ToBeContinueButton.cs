/*
 * Button that shows only once every furniture has a state entry; it is rechecked on each apartment
 * state change and opens the to-be-continued popup when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToBeContinueButton : MonoBehaviour
{
    void Start()
    {
        _UpdateContent();
        Singleton<HApartmentManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        gameObject.SetActive(Singleton<HApartmentManager>.Instance.furnituresState.Count >= Singleton<HApartmentManager>.Instance.furnitures.Length);
    }

    public void OnClick()
    {
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupToBeContinue");
    }
}
