/*
 * Shows the player's own guild: its name, notice, member count and member list, with owner-only
 * buttons and red dots for pending applications and new chat messages. Show first draws from
 * GuildManager's cached MyGuildInfo, then requests fresh data. The info response either calls
 * _initGuild again or closes the page once the player has no guild. Member rows come from a
 * queue-based pool that is refilled from the list's children on every draw. A kick goes from a row
 * to KickOff, and the row is removed only when the server answers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PopGuildUIMain : HPopup
{
    public const string PrefabName = "PopGuildUIMain";
    [Header("Guild Infos")]
    public Text txtGuildName;
    public Text txtGuildNotice;
    public Text txtGuildMemberInfo;
    public GameObject goBtnGuildManage;
    public GameObject goBtnQuitGuild;
    public GameObject goBtnEditGuildNotice;
    public GameObject goNotifier;
    public GameObject goChatNotifier;

    public Transform transGuildMemebersParent;
    public GameObject prefabMememberInfo;

    #region 内存池
    /// <summary>
    /// Holds the row of the kick in progress. Only one is tracked, so a second KickOff before the
    /// reply replaces it.
    /// </summary>
    private PopGuildUMemeberInfoItem _itemToRemove = null;
    // 对象池
    private Queue<GameObject> _poolMemberInfo = new Queue<GameObject>();
    #endregion

    void Start()
    {
        // The chat dot starts hidden and afterwards follows isExistNewMessage each time
        // GuildManager raises onNewMessageEvent.
        goChatNotifier.SetActive(false);
        Singleton<GuildManager>.Instance.onNewMessageEvent += Instance_onNewMessageEvent;
    }

    private void Instance_onNewMessageEvent()
    {
        goChatNotifier.SetActive(Singleton<GuildManager>.Instance.isExistNewMessage);
    }

    void _initGuild()
    {
        MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
        // Without a guild only the red-dot section below runs, and the labels and rows keep
        // whatever they showed before.
        if (guildInfo.GuildState == enumGuildState.HasGuild)
        {
            // 检查是否有需要展示的红点.
            Singleton<GuildManager>.Instance.eventNoticeUpdate -= Instance_eventNoticeUpdate;
            Singleton<GuildManager>.Instance.eventNoticeUpdate += Instance_eventNoticeUpdate;

            Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse -= Instance_eventOnMyGuildInfoResponse;
            Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse += Instance_eventOnMyGuildInfoResponse;

            if (guildInfo.IsGuildOwner == true)
            {
                goBtnEditGuildNotice.SetActive(true);
                goBtnGuildManage.SetActive(true);
                goBtnQuitGuild.SetActive(false);

                // Only owners listen for guild destruction, which closes this page.
                Singleton<GuildManager>.Instance.eventOnGuildDestroy -= Instance_eventOnGuildDestroy;
                Singleton<GuildManager>.Instance.eventOnGuildDestroy += Instance_eventOnGuildDestroy;
            }
            else
            {
                goBtnEditGuildNotice.SetActive(false);
                goBtnGuildManage.SetActive(false);
                goBtnQuitGuild.SetActive(true);
            }

            txtGuildName.text = guildInfo.guild_name;
            txtGuildNotice.text = HLocalizationManager.Localize("strGuildNoticeFormat", guildInfo.guild_notice);

            // 展示公会人数.
            string strInfoText = HLocalizationManager.Localize("strGuildMemeberCount");
            // The count shown is the length of the member list. strGuildMemeberCount is formatted
            // with it and max_cnt, for example 8 and 20.
            int curMembersCount = guildInfo.list.Length;
            string strContent = string.Format(strInfoText, curMembersCount, guildInfo.max_cnt);
            txtGuildMemberInfo.text = strContent;

            // 回收成员条目到对象池.
            int count = transGuildMemebersParent.childCount;
            // Children are pooled from the last index down. DetachChildren then unparents them all
            // at once, so the new rows become the only children.
            for (int i = count - 1; i >= 0; i--)
            {
                Pool_FreeGO(transGuildMemebersParent.GetChild(i).gameObject);
            }
            transGuildMemebersParent.DetachChildren();

            // 显示公会成员列表.
            if (guildInfo.list != null && guildInfo.list.Length > 0)
            {
                for (int i = 0; i < guildInfo.list.Length; i++)
                {                   
                    // Each row is reparented with z reset to 0 and scale set to 1, so a pooled or
                    // new instance sits flat in the layout.
                    GameObject goMemeberItem = Pool_GetMemberGO();                    
                    goMemeberItem.transform.SetParent(transGuildMemebersParent);
                    Vector3 pos = goMemeberItem.transform.localPosition;
                    pos.z = 0.0f;
                    goMemeberItem.transform.localPosition = pos;
                    goMemeberItem.transform.localScale = Vector3.one;
                    PopGuildUMemeberInfoItem itemO = goMemeberItem.GetComponent<PopGuildUMemeberInfoItem>();
                    itemO.Init(guildInfo, this, guildInfo.list[i]);
                }
            }
        }

        // The application dot is hidden first. It turns on only for owners, once the cached audit
        // data or a freshly fetched audit list holds at least one entry.
        goNotifier.SetActive(false);
        if (guildInfo.IsGuildOwner == true)
        {
            AuditPalyerInfoDatas auditInfos = Singleton<GuildManager>.Instance.AuditPalyerInfoDatas;
            if (auditInfos != null)
            {
                checkNotifierStatus();
            }
            // 申请列表
            Singleton<GuildManager>.Instance.GetAuditList(auditListCallback);
        }
    }

    void Instance_eventOnGuildDestroy()
    { // 关闭公会
        ClosePage();
    }

    private void Instance_eventOnMyGuildInfoResponse(MyGuildInfo myGuild, string msg)
    { // 信息回来统一刷新.
        MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
        // The event's own arguments are ignored, and the cached MyGuildInfo decides between
        // redrawing and closing.
        if (guildInfo.GuildState == enumGuildState.HasGuild)
        {
            _initGuild();
        }
        else
        {
            ClosePage();
        }
    }

    /// <summary>
    /// 检查红点显示状态
    /// </summary>
    void checkNotifierStatus()
    {
        AuditPalyerInfoDatas auditInfos = Singleton<GuildManager>.Instance.AuditPalyerInfoDatas;
        // Null audit data and an empty list both hide the dot.
        if (auditInfos != null && auditInfos.list.Length > 0)
        {
            goNotifier.SetActive(true);
        }
        else
        {
            goNotifier.SetActive(false);
        }
    }

    // 申请列表拉取回调.
    void auditListCallback(bool sucess, AuditPalyerInfoDatas data, string errorInfo)
    {
        // A failed fetch leaves the dot as it was.
        if (sucess)
        {
            checkNotifierStatus();
        }
    }

    void Instance_eventNoticeUpdate()
    {
        MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
        // Writes the raw notice, whereas _initGuild wraps it in the strGuildNoticeFormat text.
        txtGuildNotice.text = guildInfo.guild_notice;
    }

    public void btnEditNoticeClick()
    {
        TrackUtil.CustomEvent(PrefabName, "EditNotice", string.Empty, string.Empty);

        SingletonMono<PopupManager>.Instance.ShowPopUpGuildNoticeUpdate();
    }

    public void btnGuildChatClick()
    {
        TrackUtil.CustomEvent(PrefabName, "GuildChat", string.Empty, string.Empty);

        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupGuildChat");
    }

    public void btnGuildManageClick()
    {
        TrackUtil.CustomEvent(PrefabName, "GuildManage", string.Empty, string.Empty);

        SingletonMono<PopupManager>.Instance.ShowPopUpGuildUIManage();
    }

    public void btnQuitGuild()
    {
        TrackUtil.CustomEvent(PrefabName, "QuitGuild", string.Empty, string.Empty);

        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
        {
            content = HLocalizationManager.Localize("strLeaveGuildTip"),
            labelYes = HLocalizationManager.Localize("label_ok"),
            labelNo = HLocalizationManager.Localize("btn_cancel"),
            onYesCallback = delegate
            {
                // The loading popup opens after the request is sent, and quitGuildCallback closes
                // it on either outcome.
                Singleton<GuildManager>.Instance.QuitGuild(quitGuildCallback);
                SingletonMono<PopupManager>.Instance.ShowPopupLoading();
            }
        });
    }

    void quitGuildCallback(bool sucess, string errorMsg)
    {
        SingletonMono<PopupManager>.Instance.ClosePopupLoading();
        if (sucess)
        {
            // On success the guild info is requested again before the page closes.
            Singleton<GuildManager>.Instance.GetMyGuildInfo();
            ClosePage();
        }
        else
        {
            PopupFloatingTips.ShowTips(errorMsg);
        }
    }

    public void KickOff(PopGuildUMemeberInfoItem item)
    {
        TrackUtil.CustomEvent(PrefabName, "KickOff", item.MemberInfo.uid.ToString(), string.Empty);

        // The row is remembered before the request so the callback knows which one to remove.
        _itemToRemove = item;
        Singleton<GuildManager>.Instance.Kick(item.MemberInfo.uid, _kickOffCallback);
        SingletonMono<PopupManager>.Instance.ShowPopupLoading();
    }

    void _kickOffCallback(bool sucess, string errorMsg)
    {
        SingletonMono<PopupManager>.Instance.ClosePopupLoading();
        if (sucess)
        {
            if (_itemToRemove != null)
            {
                // A kicked row is unparented and destroyed instead of being returned to the pool.
                _itemToRemove.transform.parent = null;
                GameObject.Destroy(_itemToRemove.gameObject);
            }
        }
        else
        {
            PopupFloatingTips.ShowTips(errorMsg);
        }

        // Cleared on both outcomes, so the next callback finds no row unless a new KickOff sets
        // one.
        _itemToRemove = null;
    }

    public override void Show(object data)
    {
        TrackUtil.CustomEvent(PrefabName, "Show", string.Empty, string.Empty);

        // Draws from cached data so the page fills immediately. The GetMyGuildInfo response then
        // redraws through Instance_eventOnMyGuildInfoResponse, which _initGuild subscribes only
        // when the cache already shows a guild.
        _initGuild();
        // 拉取数据.
        Singleton<GuildManager>.Instance.GetMyGuildInfo();
        MoveInScreen();
    }

    #region 内存池
    GameObject Pool_GetMemberGO()
    {
        GameObject goInfoItem = null;
        // Reuses the oldest freed row, or instantiates prefabMememberInfo when the queue is empty.
        // Either way the row is activated before it is returned.
        if (_poolMemberInfo.Count > 0)
        {
            goInfoItem = _poolMemberInfo.Dequeue();
        }
        else
        {
            goInfoItem = GameObject.Instantiate(prefabMememberInfo);
        }
        goInfoItem.SetActive(true);
        return goInfoItem;
    }

    void Pool_FreeGO(GameObject goMememberInfo)
    {
        // 检查是否存在重复释放.
        if (_poolMemberInfo.Contains(goMememberInfo) == false)
        {
            _poolMemberInfo.Enqueue(goMememberInfo);
        }

        goMememberInfo.SetActive(false);
    }
    #endregion
}
