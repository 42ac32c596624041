/*
 * Edits the guild notice. Show fills the input with the cached notice and keeps one subscription
 * to the info response. btnUpdateNoticeClick sends the text through ModifyGuild behind a loading
 * popup. The page closes on success, or when an info response shows the player has no guild.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopGuildUINoticeUpdate : HPopup 
{
	public const string PrefabName = "PopGuildUINoticeUpdate";

	[Header("Guild")]
	public InputField inputNotice;

	public override void Show(object data)
	{
		TrackUtil.CustomEvent(PrefabName, "Show", string.Empty, string.Empty);

		MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
		inputNotice.text = guildInfo.guild_notice;

		// Removing before adding keeps one subscription across repeated Show calls.
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse -= Instance_eventOnMyGuildInfoResponse;
		Singleton<GuildManager>.Instance.eventOnMyGuildInfoResponse += Instance_eventOnMyGuildInfoResponse;

		MoveInScreen();
	}

	void Instance_eventOnMyGuildInfoResponse(MyGuildInfo myGuild, string msg)
	{
		MyGuildInfo guildInfo = Singleton<GuildManager>.Instance.MyGuildInfo;
		if (guildInfo.GuildState != enumGuildState.HasGuild) // 离开了
		{ 
			ClosePage();
		}
	}

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

	public void btnUpdateNoticeClick()
	{
		TrackUtil.CustomEvent(PrefabName, "UpdateNotice", string.Empty, string.Empty);

		string text = inputNotice.text;
		Singleton<GuildManager>.Instance.ModifyGuild(text, noticeUpdateCallback);
		SingletonMono<PopupManager>.Instance.ShowPopupLoading();
	}

	void noticeUpdateCallback(bool sucess, string errorMsg)
	{
		SingletonMono<PopupManager>.Instance.ClosePopupLoading();
		if (sucess)
		{
			ClosePage();
		}
		else
		{
			// A failure with a null or empty message only closes the loading popup. The page stays
			// open with the typed text for another try.
			if (errorMsg != null && errorMsg != string.Empty)
			{
				PopupFloatingTips.ShowTips(errorMsg);
			}
		}
	}
}
