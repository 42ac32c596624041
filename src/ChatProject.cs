/*
 * Keeps the player's copy of the chat feed and the calls that change it. Posting a message or
 * reply and liking a message each send a request through HClientManager, and on a zero response
 * code they call GetMessages to fetch the whole list again. GetMessages stores the fetched
 * ChatMessages and raises eventOnMessagesResponse. While the chat popup is closed, it also sets
 * the new-message flag when the first entry differs from the stored one. The lookup helpers only
 * read the last stored list, so they return false or null until a fetch has succeeded.
 */
using LitJson;
using UnityEngine;


public class ChatMessageDot {
    public int like_count;
    public int comment_count;
    public string[] like_ids;
}

public class ChatRevertMessage {
    public string pid;
    public string msg;
    public int img;
    public string nick;
    public string time;
    public int title;
}

public class ChatManager : Singleton<ChatManager> {
    /// <summary>
    /// Raised after each successful fetch with the newly stored list; it is not raised when the
    /// fetch fails.
    /// </summary>
    public event System.Action<ChatMessages> eventOnMessagesResponse;

    private ChatMessages _messages;
    private bool _isExistNewMessage;

    private bool _isGettingMsg;

    public ChatMessages Messages {
        get {
            return _messages;
        }
    }

    public bool isExistNewMessage {
        get {
            return _isExistNewMessage;
        }
        set {
            // Only a real change fires onNewMessageEvent, so setting the flag to its current value
            // stays silent.
            if (value != _isExistNewMessage) {
                _isExistNewMessage = value;
                if (onNewMessageEvent != null)
                    onNewMessageEvent();
            }
        }
    }
    public event System.Action onNewMessageEvent;

    private void _addCommonProperty(CmdUp up) {
        up.Add("pid", PlayerPrefsManager.PlayerID);
    }

    /// <summary>
    /// When isRevertMsg is true, msgId is sent too, so the post goes in as a reply to that message;
    /// otherwise msgId is ignored. A transport failure (isSuccess false) shows no tip.
    /// </summary>
    public void SendMessage(string msg, string msgId, bool isRevertMsg) {
        CmdUp up = new CmdUp();
        _addCommonProperty(up);

        up.Add("msg", msg);

        if (isRevertMsg) {
            up.Add("msg_id", msgId);
        }

        Singleton<HClientManager>.Instance.Send<ChatMessages>("/app/Game/SendTweet", up,
            (bool isSuccess, CmdDown<ChatMessages> down) => {
                if (isSuccess) {
                    if (down.code == 0) {
                        GetMessages();
                    }
                    else {
                        PopupFloatingTips.ShowTips(down.msg);
                    }
                }
            });
    }

    public void SendMessageDot(string msgId) {
        CmdUp up = new CmdUp();
        _addCommonProperty(up);

        up.Add("msg_id", msgId);
        // Type is always 1 here. The reply data is not read beyond its code, because the list is
        // fetched again on success.
        up.Add("type", 1);

        Singleton<HClientManager>.Instance.Send<ChatMessages>("/app/Game/LikeTweet", up,
            (bool isSuccess, CmdDown<ChatMessages> down) => {
                if (isSuccess) {
                    if (down.code == 0) {
                        GetMessages();
                    }
                    else {
                        PopupFloatingTips.ShowTips(down.msg);
                    }
                }
            });
    }

    public void GetMessages() {
        // A call made while a fetch is in flight is dropped, not queued; both callback branches
        // clear the flag again.
        if (_isGettingMsg) { return; }

        _isGettingMsg = true;

        CmdUp up = new CmdUp();
        _addCommonProperty(up);

        Singleton<HClientManager>.Instance.Send<ChatMessages>("/app/Game/Tweets", up,
            (bool isSuccess, CmdDown<ChatMessages> down) => {
                if (isSuccess && down.code == 0) {
                    //红点
                    if (!isExistNewMessage && !SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupChat")
                        && down.data != null && down.data.list != null && down.data.list.Length > 0) {
                        // With no stored list yet, any non-empty fetch counts as new. Otherwise
                        // only the first entries are compared, by pid and time: a newer post by
                        // the same player differs in time and sets the flag.
                        if (_messages == null || _messages.list == null || _messages.list.Length <= 0) {
                            isExistNewMessage = true;
                        }
                        else {
                            if (down.data.list[0].pid != _messages.list[0].pid || down.data.list[0].time != _messages.list[0].time) {
                                isExistNewMessage = true;
                            }
                        }
                    }

                    // The stored list is replaced even when down.data is null, and the lookups
                    // below then find nothing.
                    _messages = down.data;
                    _isGettingMsg = false;

                    if (eventOnMessagesResponse != null)
                        eventOnMessagesResponse(_messages);
                }
                else {
                    _isGettingMsg = false;
                }
            });
    }

    /// <summary>
    /// Ranks 1, 2 and 3 each get their own title, and ranks 4 to 10 share one. Any other rank,
    /// including 0 or a negative value, gives an empty string.
    /// </summary>
    public string GetTitle(int rank) {
        var title = string.Empty;
        if (rank == 1) {
            title = "花猫双皇";
        }
        else if(rank == 2) {
            title = "花业王者";
        }
        else if(rank == 3) {
            title = "种花大使";
        }
        else if(rank >=4 && rank <= 10) {
            title = "花店大亨";
        }

        return title;
    }

    /// <summary>
    /// Returns true only when a message with this id lists the current player id in like_ids.
    /// </summary>
    public bool IsDotFriendChat(string msgId) {
        if (_messages == null || _messages.list == null || _messages.list.Length <= 0) {
            return false;
        }

        for (int i = 0; i < _messages.list.Length; ++i) {
            if (_messages.list[i].id == msgId) {
                for (int iLike = 0; iLike < _messages.list[i].like_ids.Length; ++iLike) {
                    if (_messages.list[i].like_ids[iLike] == PlayerPrefsManager.PlayerID) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the replies of the first message whose id matches, or null when no list is stored or
    /// no id matches.
    /// </summary>
    public ChatRevertMessage[] GetRevertMsg(string msgId) {
        if (_messages == null || _messages.list == null || _messages.list.Length <= 0) {
            return null;
        }

        for (int i = 0; i < _messages.list.Length; ++i) {
            if (_messages.list[i].id == msgId) {
                return _messages.list[i].comments;
            }
        }

        return null;
    }
}
