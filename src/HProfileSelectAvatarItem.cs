/*
 * One cell in the avatar picker. UpdateContent binds an avatar id and its selected state. Avatars
 * whose id is above MaxLevel are greyed and ignore clicks; otherwise a click plays a sound and
 * passes this item to onClickEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class HProfileSelectAvatarItem : MonoBehaviour
{
	[SerializeField]
	private Image _imgBG;
	[SerializeField]
	private Image _imgBGSelected;
	[SerializeField]
	private Image _imgAvatar;
	[SerializeField]
	private Image _imgSelected;
    [SerializeField]
    private Material _matGrey;

	public int avatarId
	{
		get
		{
			return _avatarId;
		}
	}
	
	private int _avatarId;

	public System.Action<HProfileSelectAvatarItem> onClickEvent;

	public void UpdateContent(int avatarId, bool isSelected)
	{
        _avatarId = avatarId;
        _imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_avatarId);
        // For example, with MaxLevel 5, id 6 gets the grey material and id 5 is drawn normally. A
        // null material falls back to the default UI material.
        _imgAvatar.material = _avatarId > PlayerPrefsManager.MaxLevel ? _matGrey : null;
        _imgSelected.enabled = isSelected;
        _imgBGSelected.enabled = isSelected;
        // The plain and selected backgrounds are always opposite, so exactly one of them shows.
        _imgBG.enabled = !isSelected;
	}

	public void OnClickItem()
	{
        if (_avatarId > PlayerPrefsManager.MaxLevel) {
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (onClickEvent != null) {
			onClickEvent(this);
		}
	}
}
