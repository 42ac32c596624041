/*
 * Chat popup that lists messages fetched from ChatManager, polls for new ones while open, and
 * sends typed messages, optionally as replies. The list is rebuilt from ChatManager.Messages each
 * time ChatManager raises its messages response event. The reply target and the input panel
 * transform are static, so chat rows can start a reply through OnClickBtnRevert without a
 * reference to the popup. That call relies on Start having run to set the transform. The guild
 * button routes to one of four guild screens or tips depending on guild state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HPopupChat : HPopup
{
	public const string NAME = "PopupChat";

    public DynamicInfinityListRenderer _scrollerFriend;

    public InputField _txtInputFriend;
    public Button _btnSendFriend;    
    public Button _btnAddChat;

    public Button _btnClose;
    public Button _btnCatChatFriend;
    public Button _btnGuildChat;

    public GameObject _goInput;
    /// <summary>
    /// Set in Start and shared with the static reply entry point.
    /// </summary>
    private static Transform inputTrans;

    /// <summary>
    /// Seconds until the next poll; Update counts it down and fetches messages once it drops below
    /// zero.
    /// </summary>
    private float _timeReceiveFriend=30;

    private void Start()
    {
        inputTrans = _goInput.transform;
        SetInputGoState(false);

        Singleton<ChatManager>.Instance.eventOnMessagesResponse += Instance_eventOnMessagesResponseFriend;

        _btnClose.onClick.AddListener(_OnClickBtnClose);
        _btnCatChatFriend.onClick.AddListener(_OnClickBtnCatChatFriend);
        _btnGuildChat.onClick.AddListener(_OnClickBtnGuildChat);

        _btnSendFriend.onClick.AddListener(_OnClickBtnSendFriend);
        _btnAddChat.onClick.AddListener(_OnClickBtnAddChatFriend);
    }
    /// <summary>
    /// Id of the message being replied to; empty means a new top-level message. It is cleared on
    /// show, when starting a fresh message, and after sending.
    /// </summary>
    private static string msgRevertId = string.Empty;
    
    public static void OnClickBtnRevert(string mgsId)
    {
        msgRevertId = mgsId;
        // Opens the input panel in reply mode for the given message id.
        inputTrans.gameObject.SetActive(true);
    }
    private void SetInputGoState(bool isShow)
    {
        _goInput.SetActive(isShow);
    }
    private void _OnClickBtnCatChatFriend()
    {

    }
    
    private void _OnClickBtnGuildChat()
    {
        btnGuildClick();
    }
    private void btnGuildClick()
    {
        // If the guild feature is disabled, a tip is shown and nothing further happens, before any
        // guild info is read.
        if (!GuildUIMenuRoot.Instance.IsGuildEnable)
        {
            string tip = HLocalizationManager.Localize("strGuildDisableTip");
            PopupFloatingTips.ShowTips(tip);
            return;
        }

        Singleton<GuildManager>.Instance.GetMyGuildInfo();

        MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;

        /// 状态一
        if (guildInfo.GuildState == enumGuildState.HasGuild)
        {
            TrackUtil.CustomEvent("GuildClick", "HasGuild", string.Empty, string.Empty);
            SingletonMono<PopupManager>.Instance.ShowPopGuildUIMain();
        }
        /// 状态二
        else if (!GuildUIMenuRoot.Instance.IsGuildOpend)
        {
            // This check comes before the no-guild case, so a player without a guild who hasn't
            // reached the opening level gets the level tip rather than the guild list.
            TrackUtil.CustomEvent("GuildClick", "LevelLimit", string.Empty, string.Empty);
            string msg = HLocalizationManager.Localize("strGuildLevelNotEnough");
            // Cat level required to open guilds, 5 when the config has no value; it fills the
            // placeholder of the localized tip.
            int limitCatLv = Singleton<HOSManager>.Instance.GetOrDefault("GuildOpenLimiteCatLv", 5);
            msg = string.Format(msg, limitCatLv);
            PopupFloatingTips.ShowTips(msg);
        }
        /// 状态三
        else if (guildInfo.GuildState == enumGuildState.HasNoGuild)
        {
            TrackUtil.CustomEvent("GuildClick", "HasNoGuild", string.Empty, string.Empty);
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupGuildList", null);
        }
        /// 状态四
        else
        {
            // Any remaining guild state is treated as waiting and only shows a tip.
            TrackUtil.CustomEvent("GuildClick", "GuildWaiting", string.Empty, string.Empty);
            string msg = HLocalizationManager.Localize("strGuildWaiting");
            PopupFloatingTips.ShowTips(msg);
        }
    }

    private void Instance_eventOnMessagesResponseFriend(ChatMessages message)
    {
        _UpdateContentFriend();
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        
        // Clearing the data list on close means the next show starts empty, and the first refresh
        // after it builds a new list.
        List<ChatMessage> listMessages = _scrollerFriend.GetDataProvider() as List<ChatMessage>;
        if (listMessages != null)
        {
            listMessages.Clear();
            _scrollerFriend.RefreshDataProvider();
        }
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    private void _OnClickBtnAddChatFriend()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        SetInputGoState(true);         
        msgRevertId = string.Empty;
    }

    private void _OnClickBtnSendFriend()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (!string.IsNullOrEmpty(_txtInputFriend.text))
        {
            // The reply flag is true only when a reply target has been set.
            Singleton<ChatManager>.Instance.SendMessage(_txtInputFriend.text, msgRevertId, msgRevertId != string.Empty);            

            _txtInputFriend.text = string.Empty;

            // After sending, the next poll comes sooner: after the configured interval (5 seconds
            // if unset) instead of 30.
            _timeReceiveFriend = Singleton<HConfigManager>.Instance.GetOrDefault("guild_chat_receive_interval", 5f);

            SetInputGoState(false);

            msgRevertId = string.Empty;
        }
        else
        {
            // Empty input sends nothing and shows a fixed tip.
            PopupFloatingTips.ShowTips("内容不能为空");
        }
    }

    public override void Show(object data)
    {
        // Zero makes the next Update poll again right away, in addition to the fetch made below.
        _timeReceiveFriend = 0;
        msgRevertId = string.Empty;
        _scrollerFriend.InitRendererList(null,null);
        MoveInScreen();

        Singleton<ChatManager>.Instance.GetMessages();

        PrironorAdController.GetInstance().CheckAndShowBannerAd(15);
    }

    private void _UpdateContentFriend()
    {
        ChatMessages messages = Singleton<ChatManager>.Instance.Messages;
        if (messages != null)
        {
            if (messages.list != null && messages.list.Length > 0)
            {
                List<ChatMessage> listMessages = _scrollerFriend.GetDataProvider() as List<ChatMessage>;
                if (listMessages == null)
                {
                    // On the first data after opening, the list is built and scrolled to the first
                    // message.
                    listMessages = new List<ChatMessage>(messages.list);
                    _scrollerFriend.SetDataProvider(listMessages);
                    _scrollerFriend.LocateRenderItemAtTarget(listMessages[0]);
                }
                else
                {
                    // A change in message count counts as new content and scrolls back to the
                    // first message. For example, 20 shown and 21 received scrolls, while 20 and
                    // 20 keeps the position. Either way the list is replaced by a fresh copy.
                    bool isNew = listMessages.Count == messages.list.Length ? false : true;
                    listMessages.Clear();
                    listMessages = new List<ChatMessage>(messages.list);
                    _scrollerFriend.SetDataProvider(listMessages);
                    if (isNew)
                    {
                        _scrollerFriend.LocateRenderItemAtTarget(listMessages[0]);
                    }
                }
            }
        }
    }
    void Update()
    {
        if (IsShow)
        {
            _timeReceiveFriend -= Time.deltaTime;
            if (_timeReceiveFriend < 0)
            {
                // The normal polling interval is 30 seconds; a send shortens only the next wait.
                _timeReceiveFriend = 30;
                Singleton<ChatManager>.Instance.GetMessages();
            }
        }
    }
}
