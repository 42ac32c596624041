/*
 * Guild management popup that shows the guild name, member count and the list of pending join
 * applications. Show keeps a single subscription to GuildManager's info response and draws from
 * cached data. Every draw closes the page if the player no longer has a guild. Otherwise it
 * destroys and rebuilds every application row from AuditPalyerInfoDatas. Destroying the guild goes
 * through a confirmation alert and a loading popup, which the callback closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopGuildUIManager : HPopup 
{
	public const string PrefabName = "PopGuildUIManager";

	[Header("Guild")]
	public Text txtGuildMemberInfo;
	public Text txtGuildTitle;

	public GameObject prefabAuditPlayerInfo;
	public Transform transGuildAuditsParent;

	public override void Show(object data)
	{
		TrackUtil.CustomEvent(PrefabName, "Show", string.Empty, string.Empty);

		base.Show(data);
		// Removing before adding keeps one subscription across repeated Show calls. Each info
		// response then redraws through _initGuild.
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse -= Instance_eventOnMyGuildInfoResponse;
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse += Instance_eventOnMyGuildInfoResponse;

		_initGuild();
		MoveInScreen();
	}

	void Instance_eventOnMyGuildInfoResponse(MyGuildInfo myGuild, string msg)
	{
		_initGuild();
	}

	void OnEnable()
	{
	}

	void _initGuild()
	{
		MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
		if (guildInfo.GuildState != enumGuildState.HasGuild)
		{ // 离开了.
			ClosePage();
			return;
		}

		txtGuildTitle.text = guildInfo.guild_name;

		// 展示公会人数.
		string strInfoText = HLocalizationManager.Localize("strGuildMemeberCount");
		// The member count is the member list length formatted with max_cnt, the same way as in
		// the main guild popup.
		int curMembersCount = guildInfo.list.Length;
		string strContent = string.Format(strInfoText, curMembersCount, guildInfo.max_cnt);
		txtGuildMemberInfo.text = strContent;

		// 申请列表
		AuditPalyerInfoDatas auditInfos = Singleton<GuildManager>.Instance.AuditPalyerInfoDatas;

		// 清空审核列表
		int count = transGuildAuditsParent.childCount;
		// Application rows are not pooled: every draw destroys the old rows and instantiates one
		// PopGuildAuditItem per entry. DetachChildren is needed because Destroy takes effect only
		// at the end of the frame, so until then the old rows would still count as children.
		for (int i = count - 1; i >= 0; i--)
		{
			GameObject.Destroy(transGuildAuditsParent.GetChild(i).gameObject);
		}
		transGuildAuditsParent.DetachChildren();

		// 显示审核列表
		if (auditInfos != null && auditInfos.list != null && auditInfos.list.Length > 0)
		{
			for (int i = 0; i < auditInfos.list.Length; i++)
			{
				GameObject goMemeberItem = GameObject.Instantiate(prefabAuditPlayerInfo);
				goMemeberItem.transform.SetParent(transGuildAuditsParent);
				Vector3 pos = goMemeberItem.transform.localPosition;
				pos.z = 0.0f;
				goMemeberItem.transform.localPosition = pos;
				goMemeberItem.transform.localScale = Vector3.one;
				PopGuildAuditItem itemO = goMemeberItem.GetComponent<PopGuildAuditItem>();
				itemO.Init(auditInfos.list[i]);
			}
		}
	}

	public void btnDestoryGuildClick()
	{
		TrackUtil.CustomEvent(PrefabName, "DestoryGuild", string.Empty, string.Empty);

		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
		{
			content = HLocalizationManager.Localize("strDestroyGuildWarning"),
			labelYes = HLocalizationManager.Localize("label_ok"),
			labelNo = HLocalizationManager.Localize("btn_cancel"),
			onYesCallback = delegate
			{
				Singleton<GuildManager>.Instance.DistroyGuild(destroyGuildCallback);
				SingletonMono<PopupManager>.Instance.ShowPopupLoading();
			}
		});
	}

	void destroyGuildCallback(bool sucess, string errorMsg)
	{
		SingletonMono<PopupManager>.Instance.ClosePopupLoading();
		if (sucess)
		{
			// On success only this page is closed here.
			ClosePage();
		}
		else
		{
			PopupFloatingTips.ShowTips(errorMsg);
		}
	}
}
