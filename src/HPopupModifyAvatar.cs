/*
 * Lets the player pick a new avatar from a grid of cat sprites and send the choice to the profile
 * manager. Show seeds the selection from the stored profile avatar, then _UpdateContent grows or
 * shrinks a reused pool of item views to match the sprite count and marks the selected one. Item
 * clicks only change the local selection and redraw. Nothing is saved until OK is pressed, and
 * closing drops the choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupModifyAvatar : HPopup
{
    public const string NAME = "PopupModifyAvatar";

    [SerializeField]
    private GameObject _prefabSelectAvatarItem;
    [SerializeField]
    private RectTransform _transContainer;
    [SerializeField]
    private Button _btnOK;
    [SerializeField]
    private Button _btnClose;

    /// <summary>
    /// Pooled item views, kept across showings; the view at index i shows avatar id i + 1.
    /// </summary>
    private List<HProfileSelectAvatarItem> _list = new List<HProfileSelectAvatarItem>();
    private int _selectAvatarId;

    public void Start()
    {
        _btnOK.onClick.AddListener(_OnClickBtnOK);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    private void _OnClickBtnOK()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The popup closes only when the callback reports success and the popup is still shown, so
        // a failed change leaves it open for another try.
        Singleton<HUserProfileManager>.Instance.ModifyAvatar(_selectAvatarId, (isSuccess) =>
        {
            if(isSuccess)
            {
                if (this.IsShow)
                {
                    MoveOutScreen();
                }
            }
        }
        );
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }

    public override void Show(object data)
    {
        _selectAvatarId = Singleton<HUserProfileManager>.Instance.profile.avatar;
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        int spriteCount = SingletonMono<AllCatSprite>.Instance.GetCatSpriteCount();
        // Example: with 7 pooled items and 5 sprites, indices 6 and 5 are destroyed. Removing from
        // the end means RemoveAt never shifts an item the loop has yet to visit.
        if (_list.Count > spriteCount)
        {
            for (int i = _list.Count - 1; i >= spriteCount; i--)
            {
                GameObject.Destroy(_list[i].gameObject);
                _list.RemoveAt(i);
            }
        }
        else
        {
            for (int i = _list.Count; i < spriteCount; i++)
            {
                GameObject go = GameObject.Instantiate(_prefabSelectAvatarItem, _transContainer);
                HProfileSelectAvatarItem item = go.GetComponent<HProfileSelectAvatarItem>();
                // The handler is attached once, when the item is created; reused items keep it.
                item.onClickEvent += _OnClickItem;
                _list.Add(item);
            }
        }

        for (int i = 0; i < spriteCount; i++)
        {
            // Avatar ids are 1-based, so sprite index 0 is avatar 1.
            int avatarId = i + 1;
            _list[i].UpdateContent(avatarId, avatarId == _selectAvatarId);
        }
    }

    private void _OnClickItem(HProfileSelectAvatarItem item)
    {
        if(item != null)
        {
            _selectAvatarId = item.avatarId;
            _UpdateContent();
        }
    }
}
