/*
 * One member row in the guild main popup. Init stores the member, the guild and the owning popup,
 * then fills in the name, level and achievement title. The kick button is shown only to the owner,
 * and only on rows other than the owner's own. A confirmed kick calls back into
 * PopGuildUIMain.KickOff with this row.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopGuildUMemeberInfoItem : MonoBehaviour {

	[Header("Info Controls")]
	public Text txtPlayerName;
	public Text txtLv;
	public Text txtCJ;
	public GameObject goBtnKick;


	PopGuildUIMain _guildMain;
	GuildMemberInfo _memberInfo;
	MyGuildInfo _myGuildInfo;

	public GuildMemberInfo MemberInfo 
	{
		get 
		{
			return _memberInfo;
		}
	}

	public void Init(MyGuildInfo myGuildInfo, PopGuildUIMain main, GuildMemberInfo memberInfo)
	{
		_guildMain = main;
		_memberInfo = memberInfo;
		_myGuildInfo = myGuildInfo;

		// The local player's row, found by comparing the uid string with
		// PlayerPrefsManager.PlayerID, shows the profile nickname instead of the server nick.
		txtPlayerName.text = memberInfo.uid.ToString() == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.nickName : _memberInfo.nick;
		txtLv.text = "Lv." + _memberInfo.level;
		txtCJ.text = getCJ(_memberInfo.cj);

		if (_myGuildInfo.IsGuildOwner == true)
		{
			// owner_id is compared as a string against the member uid.
			if (memberInfo.uid.ToString() == _myGuildInfo.owner_id)
			{ // 等于自己
				goBtnKick.SetActive(false);
			}
			else
			{
				goBtnKick.SetActive(true);
			}
		}
		else
		{
			goBtnKick.SetActive(false);
		}
	}

	public void btnKickClick()
	{
		string text = HLocalizationManager.Localize("strGuildKickTip");
		text = string.Format(text, _memberInfo.nick);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
		{
			content = text,
			labelYes = HLocalizationManager.Localize("label_ok"),
			labelNo = HLocalizationManager.Localize("btn_cancel"),
			onYesCallback = delegate
			{
				_guildMain.KickOff(this);
			}
		});
	}
    //根据CJID获取显示的文本.
    string getCJ(int cjId)
    {
        // An unknown achievement id falls back to the localized title_cat_practice text.
        HAchievementData cfg = Singleton<HAchievementManager>.Instance.GetData(cjId);
        if (cfg != null)
        {
            return cfg.titleName;
        }
        else
        {
            return HLocalizationManager.Localize("title_cat_practice");
        }
    }
}
