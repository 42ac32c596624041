/*
 * Renders one reply row in the reply list: avatar, name, time, text and an optional title label,
 * all taken from the bound reply.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HPopupChatRevertItem : DynamicInfinityItem
{
    [SerializeField]
    private ChatItemGroupRevert _groupMe;
    [Serializable]
    public class ChatItemGroupRevert
    {
        public Image imgAvatar;
        public Text txtName;
        public Text imgTitle;
        public Text txtTime;
        public Text txtMsg;
    }

    private void Start()
    {
    }
    protected override void OnRenderer()
    {
        // A row with no bound reply keeps its old content.
        ChatRevertMessage data = this.GetData<ChatRevertMessage>();
        if (data == null)
        {
            return;
        }
        UpdateGroup(_groupMe, data);
    }

    private void UpdateGroup(ChatItemGroupRevert group, ChatRevertMessage data)
    {
        // The local player's own replies take avatar and nickname from the current profile rather
        // than from the reply data.
        group.imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.avatar : data.img);
        group.txtName.text = data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.nickName : data.nick;
        group.txtTime.text = data.time;
        group.txtMsg.text = data.msg;
        // The title label is shown only for title values of 10 or below.
        group.imgTitle.gameObject.SetActive(data.title <= 10);        
        group.imgTitle.text = Singleton<ChatManager>.Instance.GetTitle(data.title);        
    }
}
