/*
 * Renders one chat message row in the scrolling list and handles its like, reply and show-replies
 * buttons. OnRenderer stores the message id, which all three button handlers use. The buttons
 * therefore act on whichever message the row last displayed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HPopupChatItem : DynamicInfinityItem
{
    [SerializeField]
    private ChatItemGroup _groupMe;
    [Serializable]
    public class ChatItemGroup
    {
        public Image imgAvatar;
        public Text txtName;
        public Text imgTitle;
        public Text txtTime;
        public Text txtMsg;
    }

    [SerializeField]
    public Text _txtDotMsgCount;
    public Text _txtRevertMsgCount;
    public Button _btnDotMsg;
    public Button _btnRevertMsg;
    public Button _btnMoreRevert;

    private void Start()
    {
        _btnDotMsg.onClick.AddListener(CommentDotClick);
        _btnRevertMsg.onClick.AddListener(RevertCommentClick);
        _btnMoreRevert.onClick.AddListener(MoreRevertCommentClick);
    }
    /// <summary>
    /// Empty until the row first renders a message.
    /// </summary>
    private string msgId = string.Empty;
    private void CommentDotClick()
    {
        // A message that has already been liked shows a tip and sends nothing.
        if (Singleton<ChatManager>.Instance.IsDotFriendChat(msgId))
        {
            PopupFloatingTips.ShowTips("您已点赞过，不能继续点赞");
            return;
        }
        Singleton<ChatManager>.Instance.SendMessageDot(msgId);
    }
    private void RevertCommentClick()
    {
        // Hands the id to the chat popup's static entry point, which opens its input panel in
        // reply mode.
        HPopupChat.OnClickBtnRevert(msgId);
    }
    private void MoreRevertCommentClick()
    {
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupChatRevert",msgId);
    }
    protected override void OnRenderer()
    {
        ChatMessage data = this.GetData<ChatMessage>();
        if (data == null)
        {
            return;
        }

        msgId = data.id;
        gameObject.name = msgId;
        _UpdateGroup(_groupMe, data);
    }

    private void _UpdateRevertMsg(ChatItemGroup group, ChatRevertMessage data)
    {
        group.imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.avatar : data.img);
        group.txtName.text = data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.nickName : data.nick;
        group.txtTime.text = data.time;
        group.txtMsg.text = data.msg;        
    }

    private void _UpdateGroup(ChatItemGroup group, ChatMessage data)
    {
        // Messages from the local player show the current profile avatar and nickname rather than
        // those stored with the message, so they reflect profile changes.
        group.imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.avatar : data.img);
        group.txtName.text = data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.nickName:data.nick;
        group.txtTime.text = data.time;
        group.txtMsg.text = data.msg;
        
        // The title label is shown only for title values of 10 or below, with its text taken from
        // ChatManager.GetTitle.
        group.imgTitle.gameObject.SetActive(data.title <= 10);
        group.imgTitle.text = Singleton<ChatManager>.Instance.GetTitle(data.title);
        _txtDotMsgCount.text = data.like_count.ToString();
        _txtRevertMsgCount.text = data.comment_count.ToString();

        // The show-replies button appears only when the message has at least one reply.
        _btnMoreRevert.gameObject.SetActive(data.comment_count>0);
    }
}
