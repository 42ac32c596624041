/*
 * Pages through the guild list, searches one guild by name, sends join requests and creates a
 * guild. Show resets the page index, attaches the button and scroll handlers once, slides in and
 * asks GuildManager for a page. Each page reply either replaces the list renderer's data (page 1)
 * or appends entries not yet present. Scrolling to the end requests the page number held in
 * curPageIndex until a reply reports no next page. A search fills a single result row and
 * remembers its id for the join button. Creation checks level, stars, gold and name, confirms
 * through an alert, and charges the costs only after the server returns a guild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;


public class PopGuildUIList : HPopup{

	public const string NAME = "PopupGuildList";

	public Button btnGuiListClose;
	//公会列表页
	public Button btnSearchGuild;
	public Button btnCreateGuild;

	public GameObject searchGuildPanle; //搜索公会UI
	public GameObject createGuildPanel;	//创建公会UI
	public DynamicInfinityListRenderer listRenderer;  //公会列表管理器
	public ScrollRect scrollRect;
	//页码 isLastPage没有更多了
	private int curPageIndex = 0;
	private bool isLastPage = false;


	//搜索公会页
	public GameObject searchGuildItemBg;
	public Button btnSearchGuiClose;
	public InputField InputField;
	public Button btnSearch;
	//公会数据
	public Text lbSearchGuildName;
	public Text lbGuildMemberCount;
	public Button btnJoinGuild;
	public Image imgApply;	//已申请标志

	//创建公会弹出页
	public InputField lbCreateGuildName;
	public InputField lbCreateGuildDes;
	public Button btnCancelCreateGui;
	public Button btnCreateGui;
	public Text lbCreateGuiGold;
	public Text lbCreateGuiStar;

	//搜索出的公会ID
	private int searchGuildId;

	private bool listenersAdded = false;

	public override void Show(object data){
		// Resetting to 0 makes the first request start over. When the reply comes back as page 1,
		// the callback replaces the list instead of appending to it.
		curPageIndex = 0;
		// AddListener adds and never replaces, so handlers are attached to every button and to the
		// scroll event only on the first Show.
		if (!listenersAdded) {
			listenersAdded = true;
			BtnClick();
			AddListen ();
		}
		MoveInScreen();
		UpdateContent();
	}

	private void BtnClick(){
		btnGuiListClose.onClick.AddListener (delegate(){
			OnClickBtnClose();
		});

		btnSearchGuild.onClick.AddListener (delegate(){
			OpenSearchGuild();
		});

		btnCreateGuild.onClick.AddListener (delegate(){
			OpenCreateGuild();
		});

		btnSearchGuiClose.onClick.AddListener (delegate(){
			searchGuildPanle.SetActive(false);
		});

		btnSearch.onClick.AddListener (delegate(){
			SearchGuild();
		});

		btnJoinGuild.onClick.AddListener (delegate(){
			JoinSearchGuild();
		});

		btnCancelCreateGui.onClick.AddListener (delegate(){
			CancelCreateGuild();
		});

		btnCreateGui.onClick.AddListener (delegate(){
			CreateGuild();
		});
	}

	private void AddListen(){
		scrollRect.onValueChanged.AddListener (delegate(Vector2 vec) {
			ScrollRectChange (vec);
		});
	}

	/// <summary>
	/// Runs on every scroll value change, but sends a request only while the renderer reports its
	/// end position and isLastPage is false. If the same page arrives more than once, the append
	/// loop in GuildListPageCallBack drops the repeated entries.
	/// </summary>
	private void ScrollRectChange(Vector2 vec){
		bool isEnd = listRenderer.IsEndPosition ();
		if (isEnd && !isLastPage) {
			Singleton<GuildManager>.Instance.GetGuildPage(curPageIndex, GuildListPageCallBack);
		}
	}

	/// <summary>
	/// 更新页面
	/// </summary>
	private void UpdateContent(){
		// Besides requesting the list, each Show refills the create-panel inputs with localized
		// default texts and clears the search box.
		Singleton<GuildManager>.Instance.GetGuildPage (curPageIndex, GuildListPageCallBack);
		lbCreateGuildName.text = HLocalizationManager.Localize ("text_guild_name");
		lbCreateGuildDes.text = HLocalizationManager.Localize ("text_guild_des");
		InputField.text = string.Empty;
	}

	/// <summary>
	/// 请求回调
	/// </summary>
	/// <param name="page">Page.</param>
	private void GuildListPageCallBack(GuildListPage page, string str){
		// The page number comes from the reply, not the request. Page 1 replaces the data provider
		// and any other page appends. Example: a reply with page 3 and next 0 stores 3, sets
		// isLastPage, and appends only guilds whose name and id both differ from every existing
		// entry.
		curPageIndex = page.page;
		isLastPage = page.next == 0;
		listRenderer.InitRendererList (OnSelectHandler, null);
		if (curPageIndex.Equals (1)) {
			listRenderer.SetDataProvider (page.list.ToList());
		} else if (listRenderer.GetDataProvider () != null) {
			for (int i = 0; i < page.list.Length; i++) {
				List<GuildInfo> infos = listRenderer.GetDataProvider () as List<GuildInfo>;
				// An entry is skipped when either its name or its id matches an existing entry, so
				// of two guilds sharing a name only the first is kept.
				if (infos != null && !infos.Exists (it => {
							return it.guild_name == page.list [i].guild_name || it.guild_id == page.list [i].guild_id;
						})) {
					infos.Add (page.list [i]);
				}
			}
			// The renderer is refreshed once, after all appends.
			listRenderer.RefreshDataProvider ();
		}
	}

	private void OnSelectHandler(DynamicInfinityItem item){
		print ("on select " + item);
	}

	/// <summary>
	/// 关闭
	/// </summary>
	public void OnClickBtnClose(){
		MoveOutScreen();
	}

	/// <summary>
	/// 打开搜索公会
	/// </summary>
	private void OpenSearchGuild(){
		searchGuildPanle.SetActive (true);
		// The result row stays hidden until a search succeeds.
		searchGuildItemBg.SetActive (false);
		TrackUtil.CustomEvent ("guild", "open_search_guild", string.Empty, string.Empty);
	}

	/// <summary>
	/// 根据公会名称搜索公会
	/// </summary>
	private void SearchGuild(){
		string searchName = string.Empty;
		searchName = InputField.text;
		Singleton<GuildManager>.Instance.GetGuild (searchName, SearchGuildCallBack);
		TrackUtil.CustomEvent ("guild", "search_guild", string.Empty, string.Empty);
	}

	/// <summary>
	/// 搜索回调
	/// </summary>
	/// <param name="guildInfo">Guild info.</param>
	private void SearchGuildCallBack(GuildInfo guildInfo, string str){
		// A null reply or a guild_id of -1 counts as not found. In that case the result row and
		// searchGuildId keep whatever they held before.
		if (guildInfo == null || guildInfo.guild_id.Equals (-1)) {
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("text_guild_no_exit"));
			return;
		}
		searchGuildItemBg.SetActive (true);
		searchGuildId = guildInfo.guild_id;
		lbSearchGuildName.text = guildInfo.guild_name;
		lbGuildMemberCount.text = guildInfo.cur_cnt + "/" + guildInfo.max_cnt;
		// CanApply chooses between the join button and the applied marker.
		SetGuildJoinBtn (guildInfo.CanApply);
	}

	/// <summary>
	/// 设置加入公会按钮显示
	/// </summary>
	/// <param name="isDisplay">If set to <c>true</c> is display.</param>
	private void SetGuildJoinBtn(bool isDisplay){
		// The join button and the applied marker are always shown opposite to each other.
		btnJoinGuild.gameObject.SetActive (isDisplay);
		imgApply.gameObject.SetActive (!isDisplay);
	}

	/// <summary>
	/// 加入搜索到的公会
	/// </summary>
	private void JoinSearchGuild(){
		// Uses the id from the latest successful search, which is 0 before any search has
		// succeeded.
		Singleton<GuildManager>.Instance.JoinGuild (searchGuildId, JoinGuildSucCallback);
		TrackUtil.CustomEvent ("guild", "join_search_guild", string.Empty, string.Empty);
	}

	/// <summary>
	/// 加入公会成功回调
	/// </summary>
	private void JoinGuildSucCallback(){
		// After a successful join the row switches to the applied marker. GuildManager then gets
		// the id with 1 through UpdateGuildListPage, and also through ApplyGuildUpdate. List items
		// listen to eventApplyGuildUpdate and flip their own button when it carries their id.
		SetGuildJoinBtn (false);
		Singleton<GuildManager>.Instance.UpdateGuildListPage (searchGuildId, 1);
		Singleton<GuildManager>.Instance.ApplyGuildUpdate (searchGuildId);
	}
		
	#region 创建公会
	/// <summary>
	/// 打开创建公会弹出页
	/// </summary>
	private void OpenCreateGuild(){
		Weldenex.Debug.LogError ("OpenCreateGuild  00000");
		// Creation is gated by the player's highest level against the GuildCreateLimiteCatLv
		// config value, which defaults to 15. Example: max level 12 with no override shows the tip
		// with 15 and returns.
		int playerMaxLevel = PlayerPrefsManager.MaxLevel;
		int reqLv = Singleton<HOSManager>.Instance.GetOrDefault ("GuildCreateLimiteCatLv", 15);
		if (playerMaxLevel < reqLv) {
			string tips = HLocalizationManager.Localize ("text_create_guild_lv_no_enough", reqLv);
			PopupFloatingTips.ShowTips (tips);
			return;
		}
		createGuildPanel.SetActive (true);
		// The displayed costs come from the same config getters that CreateGuild checks and
		// CreateGuildCallback deducts.
		lbCreateGuiStar.text = StarCfg.ToString();
		float requireGold = GoldCfg;
		Weldenex.Debug.LogError("requireGold: " + requireGold);
		string gold = SystemTools.ToUnitString (requireGold);
		Weldenex.Debug.LogError("gold: " + gold);
		lbCreateGuiGold.text = gold;
		TrackUtil.CustomEvent ("guild", "open_create_guild", string.Empty, string.Empty);
	}

	/// <summary>
	/// Star cost from config key GuildCreateStar, default 150000, read again on every access.
	/// </summary>
	private int StarCfg{
		get {
			return Singleton<HOSManager>.Instance.GetOrDefault("GuildCreateStar", 150000); 
		}
	}

	/// <summary>
	/// Gold cost from config key GuildCreateGold, default 5000, read again on every access.
	/// </summary>
	private float GoldCfg{
		get{ 
			return Singleton<HOSManager>.Instance.GetOrDefault ("GuildCreateGold", 5000f); 
		}
	}

	/// <summary>
	/// 展示确认弹出页
	/// </summary>
	private void CreateGuild(){
		// Checks run in the order stars, gold, name, and the first failure shows its tip and
		// returns. Example: 100000 hearts against the default 150000 stops at the star tip.
		// Nothing is charged here.
		long userStar = Singleton<HApartmentManager>.Instance.heart;
		float userGold = PlayerPrefsManager.Money;
		int reqStar = StarCfg;
		float reqGold = GoldCfg;
		if (userStar < reqStar) {
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("text_star_no_enough"));
			return;
		}
		if (userGold < reqGold) {
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("text_gold_no_enough"));
			return;
		}
		// Only an empty name is rejected. Show prefills this field with localized text, so that
		// text passes unless the player clears it.
		string name = lbCreateGuildName.text;
		if (string.IsNullOrEmpty (name)) {
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("text_guild_name_empty"));
			return;
		}
		string gold = SystemTools.ToUnitString (reqGold);
		string des = lbCreateGuildDes.text;
		SingletonMono<PopupManager>.Instance.ShowHPopup ("PopupAlert", new PopupAlert.Data()
			{ 
				content = HLocalizationManager.Localize ("txt_create_guild_content", reqStar, gold, name),
				labelYes = HLocalizationManager.Localize ("label_ok"),
				labelNo = HLocalizationManager.Localize ("btn_cancel"),
				onYesCallback = delegate {
					// name and des were captured when the alert was built, so edits made while the
					// alert is open are not sent.
					Singleton<GuildManager>.Instance.CreateGuild(name, des, CreateGuildCallback);
					TrackUtil.CustomEvent ("guild", "create_guild", string.Empty, string.Empty);
				}
			});
	}

	/// <summary>
	/// 创建公会成功打开公会
	/// </summary>
	/// <param name="myGuildInfo">My guild info.</param>
	private void CreateGuildCallback(MyGuildInfo myGuildInfo, string msg){
		// A null guild means failure. The server message is shown if there is one, and no cost is
		// taken.
		if (myGuildInfo == null) {
			if(!string.IsNullOrEmpty(msg))
				PopupFloatingTips.ShowTips (msg);
			return;
		}
		//扣除金币和星星
		PlayerPrefsManager.Money -= GoldCfg;
		Singleton<HApartmentManager>.Instance.IncreaseHeart (-StarCfg);
		// Closes this popup and the create panel, then opens the guild main popup.
		OnClickBtnClose ();
		CancelCreateGuild ();
		SingletonMono<PopupManager>.Instance.ShowPopGuildUIMain ();
	}

	/// <summary>
	/// 取消创建
	/// </summary>
	private void CancelCreateGuild(){
		createGuildPanel.SetActive (false);
	}
	#endregion
}
