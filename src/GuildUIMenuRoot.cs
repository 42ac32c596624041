/*
 * Drives the guild button on the main menu. The button is greyed out unless a server setting
 * enables guilds, the player has an ID and the highest cat level reaches a configured limit. A red
 * dot marks pending join requests for a guild owner, or new messages. Awake sets the static
 * Instance and subscribes to GuildManager and PlayerPrefsManager events, which OnDestroy removes;
 * new messages, guild info responses and user data updates each re-run part of this refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildUIMenuRoot : MonoBehaviour
{

	public static GuildUIMenuRoot Instance;

	public Image imgBtnGuild;
	public GameObject goErrorInfo;
	public Text txtErrorInfo;
	public GameObject redPoint;
	public Material matGrey;

	void Awake()
	{
		Instance = this;
		Singleton<GuildManager>.Instance.onNewMessageEvent += Instance_onNewMessageEvent;
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse += Instance_eventOnMyGuildInfoResponse;
		PlayerPrefsManager.onUserDataUpdated += PlayerPrefsManager_onUserDataUpdated;
	}

	void OnDestroy()
	{
		Singleton<GuildManager>.Instance.onNewMessageEvent -= Instance_onNewMessageEvent;
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse -= Instance_eventOnMyGuildInfoResponse;
		PlayerPrefsManager.onUserDataUpdated -= PlayerPrefsManager_onUserDataUpdated;
	}

	private void Instance_onNewMessageEvent()
	{
		_refreshAuditData();
	}

	void Start()
	{
		_init();

	}

	private void PlayerPrefsManager_onUserDataUpdated()
	{
		if (IsGuildEnable && IsGuildOpend)
		{
			imgBtnGuild.material = null;
		}
		else
		{
			imgBtnGuild.material = matGrey;
		}
	}

	private void Instance_eventOnMyGuildInfoResponse(MyGuildInfo myGuild, string msg)
	{
		_init();
	}
	public bool IsGuildEnable
	{
		get
		{
			// A missing "GuildEnable" setting counts as 0, so guilds stay off unless the server
			// sets it.
			int enableInt = Singleton<HOSManager>.Instance.GetOrDefault("GuildEnable", 0);
			if (enableInt == 0)
			{
				return false;
			}
			return !string.IsNullOrEmpty(PlayerPrefsManager.PlayerID);
		}
	}

	private int CatLevelLimit
	{
		get
		{
			// Defaults to cat level 5 when the setting is absent; with that limit a highest level
			// of 4 keeps the button grey.
			return Singleton<HOSManager>.Instance.GetOrDefault("GuildOpenLimiteCatLv", 5);
		}
	}
	public bool IsGuildOpend
	{
		get
		{
			int level = CatLevelLimit;
			int playerLevel = PlayerPrefsManager.MaxLevel;
			return playerLevel >= level;
		}
	}


	public void Refresh()
	{
		Singleton<GuildManager>.Instance.GetMyGuildInfo();
		_refreshAuditData();
	}
	void _refreshAuditData()
	{
		// The dot is cleared first and relit either by an owner with cached requests or by an
		// unread message.
		redPoint.SetActive(false);
		var myGuild = Singleton<GuildManager>.Instance.MyGuildInfo;
		if (myGuild.GuildState == enumGuildState.HasGuild && myGuild.IsGuildOwner)
		{

			if (HasAuditPlayersInfo)
			{
				redPoint.SetActive(true);
			}
			else
			{
				// With no cached requests the list is fetched; the dot is not lit from that
				// request here.
				Singleton<GuildManager>.Instance.GetAuditList(null);
			}
		}
		// 有新消息，亮起工会群
		if (!redPoint.activeSelf && Singleton<GuildManager>.Instance.isExistNewMessage)
		{
			redPoint.SetActive(true);
		}
	}
	void callbackGetAuditList(bool sucess, AuditPalyerInfoDatas datas, string errorInfo)
	{
		if (sucess && HasAuditPlayersInfo)
		{
			redPoint.SetActive(true);
		}
	}
	void _init()
	{

		var guild = Singleton<GuildManager>.Instance.MyGuildInfo;
		if (IsGuildEnable && IsGuildOpend && guild.GuildState != enumGuildState.None)
		{
			// The tip is shown once and then cleared from the static field, so later refreshes do
			// not repeat it.
			if (MyGuildInfo.MyGuildInfoTip != null && MyGuildInfo.MyGuildInfoTip != string.Empty)
			{
				PopupFloatingTips.ShowTips(MyGuildInfo.MyGuildInfoTip, 0f);
				txtErrorInfo.text = MyGuildInfo.MyGuildInfoTip;
				MyGuildInfo.MyGuildInfoTip = null;
			}
			imgBtnGuild.material = null;
		}
		else
		{
			imgBtnGuild.material = matGrey;
			goErrorInfo.SetActive(false);
		}

		_refreshAuditData();
	}
	private bool HasAuditPlayersInfo
	{
		get
		{
			if (Singleton<GuildManager>.Instance.AuditPalyerInfoDatas != null
			&& Singleton<GuildManager>.Instance.AuditPalyerInfoDatas.list != null)
			{
				if (Singleton<GuildManager>.Instance.AuditPalyerInfoDatas.list.Length > 0)
				{
					return true;
				}
			}
			return false;
		}
	}
	public void btnGuildClick()
	{
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupChat", null);
	}
	public void btnChatClick()
	{
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupGuildChat", null);
	}
}
