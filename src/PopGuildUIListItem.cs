/*
 * A row of the dynamic guild list that shows one GuildInfo and sends a join request for it.
 * OnRenderer stores the row's guild id and refreshes its labels whenever the renderer binds data,
 * and the join button set up in Start uses that stored id. While enabled, the row listens to
 * GuildManager's eventApplyGuildUpdate. A join made elsewhere with the same id therefore also
 * switches this row to the applied marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopGuildUIListItem : DynamicInfinityItem {

	public Text lbGuildName;
	public Text lbGuildMemberCount;
	public Image imgApply;	//已申请标志
	public Button btnJoin;

	private int guildId;

	private int curMemberCount;
	private int maxMemberCount;


	void Start(){
		btnJoin.onClick.AddListener (delegate() {
			Singleton<GuildManager>.Instance.JoinGuild(guildId, JoinGuildSucCallback);
			TrackUtil.CustomEvent ("guild", "join_guild", string.Empty, string.Empty);
		});
	}

	/// <summary>
	/// 申请加入公会更新
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void ApplyGuildUpdate(int id){
		// Rows are reused by the renderer, so the id compared is whichever one OnRenderer stored
		// last.
		if (id.Equals (guildId)) {
			JoinGuildSucCallback ();
		}
	}

	/// <summary>
	/// 加入公会成功回调
	/// </summary>
	private void JoinGuildSucCallback(){
		SetGuildJoinBtn (false);
		Singleton<GuildManager>.Instance.UpdateGuildListPage (guildId, 1);
	}

	/// <summary>
	/// 设置加入公会按钮
	/// </summary>
	/// <param name="isDisplay">If set to <c>true</c> is display.</param>
	private void SetGuildJoinBtn(bool isDisplay){
		btnJoin.gameObject.SetActive (isDisplay);
		imgApply.gameObject.SetActive (!isDisplay);
	}

	protected override void OnRenderer ()
	{
		base.OnRenderer ();
		GuildInfo guildInfo = GetData<GuildInfo> ();
		if (guildInfo == null) {
			return;
		}
		curMemberCount = guildInfo.cur_cnt;
		maxMemberCount = guildInfo.max_cnt;
		guildId = guildInfo.guild_id;

		gameObject.name = guildInfo.guild_id.ToString ();
		lbGuildName.text = guildInfo.guild_name; 
		lbGuildMemberCount.text = guildInfo.cur_cnt + "/" + guildInfo.max_cnt; 
		SetGuildJoinBtn (guildInfo.CanApply);
	}

	void OnEnable(){
		Singleton<GuildManager>.Instance.eventApplyGuildUpdate += ApplyGuildUpdate;
	}

	void OnDisable(){
		Singleton<GuildManager>.Instance.eventApplyGuildUpdate -= ApplyGuildUpdate;
	}
}
