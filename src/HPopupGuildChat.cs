/*
 * Guild chat popup. Show resets both countdowns, prepares the list and loads whatever messages the
 * manager already holds. While the popup is open, Update polls GuildManager.GetMessages on a
 * receive countdown, and each response event merges the manager's messages into the list's data
 * provider. Sending posts the input text and starts a send cooldown whose remaining seconds
 * replace the send icon. Closing empties the provider list, so the next Show rebuilds it and jumps
 * to the newest entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Weldenex;
using System.Collections.Generic;

public class HPopupGuildChat : HPopup
{
    public const string NAME = "PopupGuildChat";

    [SerializeField]
    DynamicInfinityListRenderer _scroller;
    [SerializeField]
    InputField _txtInput;
    [SerializeField]
    Text _txtSend;
    [SerializeField]
    Image _imgSend;

    [SerializeField]
    Button _btnSend;

    [SerializeField]
    Button _btnClose;

    /// <summary>
    /// Both are countdowns in seconds, decremented in Update only while the popup is shown.
    /// _timeSend gates the send button and _timeReceive schedules the next poll.
    /// </summary>
    float _timeReceive = 0;
    float _timeSend = 0;

    void Start()
    {
        // The handler ignores its payload and rereads GuildManager.Messages in _UpdateContent.
        Singleton<GuildManager>.Instance.eventOnMessagesResponse += Instance_eventOnMessagesResponse;

        _btnSend.onClick.AddListener(_OnClickBtnSend);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    private void Instance_eventOnMessagesResponse(GuildMessages messages)
    {
        _UpdateContent();
    }

    void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();

        // The list is cleared in place rather than dropped, so the next _UpdateContent finds an
        // empty provider and takes its Count == 0 branch.
        var data = _scroller.GetDataProvider() as List<GuildMessage>;

        if(data!=null)
        {
            data.Clear();
            _scroller.RefreshDataProvider();
        }
        
    }

    void _OnClickBtnSend()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (!string.IsNullOrEmpty(_txtInput.text))
        {
            Singleton<GuildManager>.Instance.SendMessage(_txtInput.text);
            _btnSend.interactable = false;
            _txtInput.text = string.Empty;
            // Sending also restarts the receive countdown (default 5 s) from its full interval.
            // The next poll therefore comes one interval after the send. The send cooldown
            // defaults to 10 s.
            _timeSend = Singleton<HConfigManager>.Instance.GetOrDefault("guild_chat_send_interval", 10f);
            _timeReceive = Singleton<HConfigManager>.Instance.GetOrDefault("guild_chat_receive_interval", 5f);
        }
    }

    public override void Show(object data)
    {

        // With both countdowns at zero, the first Update enables the send button immediately. It
        // also drives _timeReceive negative, which triggers a poll on that first frame.
        Singleton<GuildManager>.Instance.isExistNewMessage = false;
        _timeSend = 0;
        _timeReceive = 0;

        _scroller.InitRendererList();
        MoveInScreen();
        _UpdateContent();
    }

    /// <summary>
    /// The manager's list is reversed before display, so its first element ends up at the bottom
    /// and is scrolled into view. Nothing happens while the manager has no messages.
    /// </summary>
    void _UpdateContent()
    {
        var messages = Singleton<GuildManager>.Instance.Messages;

        if (messages!= null && messages.list!=null && messages.list.Length > 0)
        {
            var data = _scroller.GetDataProvider() as List<GuildMessage>;

            if (data == null)
            {
                data = new List<GuildMessage>(messages.list);
                data.Reverse();


                _scroller.SetDataProvider(data);
                _scroller.LocateRenderItemAtTarget(data[data.Count - 1]);
            }
            else if (data.Count == 0)
            {
                data.AddRange(messages.list);
                data.Reverse();

                _scroller.RefreshDataProvider();
                _scroller.LocateRenderItemAtTarget(data[data.Count - 1]);
            }
            else
            {
                // The end position is captured before anything is appended. Auto-scroll then
                // happens only if the user was already at the bottom, so reading older messages is
                // not interrupted.
                var isEndPosition = _scroller.IsEndPosition();
                var isNewMsg = false;
                GuildMessage msg = null;
                

                // Walking the manager's list from the last element down and appending gives the
                // same order as the reversed build, so new entries land below older ones.
                for (int i = messages.list.Length - 1; i >= 0; i--)
                {
                    msg = messages.list[i];
                    
                    // A message counts as already shown when both pid and time match. Two messages
                    // from the same sender with the same time string are treated as one.
                    if (!data.Exists((it) => { return it.pid == msg.pid && it.time == msg.time; }))
                    {
                        data.Add(msg);
                        isNewMsg = true;
                    }
                }


                if(isNewMsg)
                {
                    _scroller.RefreshDataProvider();
                    if(isEndPosition)
                    {
                        _scroller.LocateRenderItemAtTarget(data[data.Count - 1], 0.2f);
                    }
                }
            }
        }
    }

    void Update()
    {
        if(IsShow)
        {
            _timeSend -= Time.deltaTime;
            if (_timeSend > 0)
            {
                _imgSend.enabled = false;
                _txtSend.enabled = true;

                // The cast truncates, so 9.7 s shows "9S". Between 1 s and 0 s the label shows
                // "0S" while the button is still disabled.
                _txtSend.text = (int)_timeSend + "S";

                _btnSend.interactable = false;
            }
            else
            {
                _imgSend.enabled = true;
                _txtSend.enabled = false;
                _btnSend.interactable = true;
            }

            _timeReceive -= Time.deltaTime;
            if(_timeReceive < 0)
            {
                // The countdown is reset before the request, so polling continues every interval
                // whether or not a response arrives.
                _timeReceive = Singleton<HConfigManager>.Instance.GetOrDefault("guild_chat_receive_interval", 5f);
                Singleton<GuildManager>.Instance.GetMessages();
            }
        }
    }
}
