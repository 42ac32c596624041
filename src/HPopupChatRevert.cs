/*
 * Popup listing the replies to one message, opened with that message's id as its data. Replies are
 * read from ChatManager.GetRevertMsg when the popup is shown and are not refreshed while it stays
 * open. Closing clears the list, so each opening rebuilds it for the id it was given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupChatRevert : HPopup
{
	public const string NAME = "PopupChatRevert";

    public DynamicInfinityListRenderer _scrollerFriend;

    public Button _btnClose;
    
    /// <summary>
    /// Id of the message whose replies are shown; null if Show received something other than a
    /// string.
    /// </summary>
    string msgId = string.Empty;
    private void Start()
    {

        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();

        // Clearing the list on close means the next show rebuilds it from scratch.
        List<ChatRevertMessage> listMessages = _scrollerFriend.GetDataProvider() as List<ChatRevertMessage>;
        if (listMessages != null)
        {
            listMessages.Clear();
            _scrollerFriend.RefreshDataProvider();
        }
    }

    public override void Show(object data)
    {
        msgId = data as string;
        _scrollerFriend.InitRendererList(null, null);
        MoveInScreen();        
        _UpdateContentFriend();
    }

    private void _UpdateContentFriend()
    {
        // A null or empty reply array leaves the list as it was cleared or last shown.
        ChatRevertMessage[] messages = Singleton<ChatManager>.Instance.GetRevertMsg(msgId);
        if (messages == null)
            return;
        if (messages != null)
        {
            if (messages != null && messages.Length > 0)
            {
                List<ChatRevertMessage> listMessages = _scrollerFriend.GetDataProvider() as List<ChatRevertMessage>;
                if (listMessages == null)
                {
                    listMessages = new List<ChatRevertMessage>(messages);
                    _scrollerFriend.SetDataProvider(listMessages);
                    _scrollerFriend.LocateRenderItemAtTarget(listMessages[0]);
                }
                else
                {
                    // In both branches the list is replaced by a fresh copy and scrolled to the
                    // first reply.
                    listMessages.Clear();
                    listMessages = new List<ChatRevertMessage>(messages);
                    _scrollerFriend.SetDataProvider(listMessages);
                    _scrollerFriend.LocateRenderItemAtTarget(listMessages[0]);
                }
            }
        }
    }
}
