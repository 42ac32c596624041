/*
 * Adds to the base popup a name stored by Init, empty overridable Show and Hide hooks, and a
 * bring-to-front that leaves IsShow unset and sends no tracking event.
 */
using UnityEngine;

public class HPopup : Popup
{
    private string _poupName;

    public string popupName
    {
        get { return _poupName; }
    }

    public void Init(string popupName)
    {
        _poupName = popupName;
    }

    public virtual void Show(object data)
    {

    }

    public virtual void Hide()
    {

    }

    protected void _OnlyMoveInScreen()
    {
        MainGroup.SetActive(true);
        ThisRectTransform.SetAsLastSibling();
    }
}
