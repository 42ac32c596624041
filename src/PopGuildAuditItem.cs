/*
 * One row for a pending guild join request. Init shows the player's name and level with both
 * buttons. Each button sends an approval or rejection to GuildManager behind a loading popup of up
 * to 5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopGuildAuditItem : MonoBehaviour
{

	[Header("Guild")]
	public Text txtPlayerName;
	public Text txtLv;
	public GameObject goBtnAgree;
	public GameObject goBtnDisAgree;
	public GameObject goAgreeStatus;
	public GameObject goDisAgreeStatus;

	private AuditPalyerInfo _auditPlayerInfo;
	public void Init(AuditPalyerInfo info)
	{

		// All four objects are reset, so each Init starts with both buttons showing and no status.
		_auditPlayerInfo = info;
		goBtnAgree.SetActive(true);
		goBtnDisAgree.SetActive(true);
		goAgreeStatus.SetActive(false);
		goDisAgreeStatus.SetActive(false);
		txtLv.text = "Lv." + info.level;
		txtPlayerName.text = info.nick;
	}
	public void btnAgreeClick()
	{
		TrackUtil.CustomEvent("PopGuildUIManager", "Agree", _auditPlayerInfo.uid.ToString(), string.Empty);
		Singleton<GuildManager>.Instance.Audit(_auditPlayerInfo.uid, true, new System.Action<bool>(auditAgreeCallback));
		SingletonMono<PopupManager>.Instance.ShowPopupLoading(5f);
	}

	public void btnDisagreeClick()
	{
		TrackUtil.CustomEvent("PopGuildUIManager", "Disagree", _auditPlayerInfo.uid.ToString(), string.Empty);
		Singleton<GuildManager>.Instance.Audit(_auditPlayerInfo.uid, false, new System.Action<bool>(auditDisagreeCallback));
		SingletonMono<PopupManager>.Instance.ShowPopupLoading(5f);
	}

	void auditAgreeCallback(bool sucess)
	{
		SingletonMono<PopupManager>.Instance.ClosePopupLoading();
		// On failure the buttons stay, so the request can be sent again; on success they give way
		// to the status.
		if (sucess)
		{
			goBtnAgree.SetActive(false);
			goBtnDisAgree.SetActive(false);
			goAgreeStatus.SetActive(true);
		}

	}

	void auditDisagreeCallback(bool sucess)
	{
		SingletonMono<PopupManager>.Instance.ClosePopupLoading();
		if (sucess)
		{
			goBtnAgree.SetActive(false);
			goBtnDisAgree.SetActive(false);
			goDisAgreeStatus.SetActive(true);
		}


	}
}
