/*
 * Client-side guild state and request layer: each public request method builds a CmdUp carrying
 * the player id, posts it to a guild endpoint through HClientManager, and in the reply handler
 * updates the cached guild info, list page, applicant list or chat before raising events or
 * invoking the caller's callback. Most calls read the guild id from the cached MyGuildInfo, so
 * they depend on an earlier GetMyGuildInfo or CreateGuild reply. Several handlers chain into
 * GetMyGuildInfo or GetMessages to refresh after a change.
 */
using System.Collections.Generic;
using System;

public class GuildManager : Singleton<GuildManager> {
	public const float const_LoadingScreenTimeOut = 5f;
	
	/// <summary>
	/// Starts with an empty info object so the null checks in member actions pass before the first
	/// GetMyGuildInfo reply; later replies assign a new object.
	/// </summary>
	public GuildManager()
	{
		_myGuildInfo = new MyGuildInfo ();
	}
	
	public event Action<MyGuildInfo, string> eventOnMyGuildInfoResponse;
	public event Action eventOnGuildDestroy;
	public event Action<GuildMessages> eventOnMessagesResponse;
	public event Action eventNoticeUpdate;//公会公告更改
	public event Action<int> eventApplyGuildUpdate;
	
	/// <summary>
	/// Lets other code broadcast that a guild's application state changed; it only raises
	/// eventApplyGuildUpdate and touches no cached data.
	/// </summary>
	public void ApplyGuildUpdate(int guildId)
	{
		if( eventApplyGuildUpdate != null )
		{
			eventApplyGuildUpdate(guildId);
		}
	}
	
	private MyGuildInfo _myGuildInfo;//我的公会信息
	public MyGuildInfo MyGuildInfo{get{return _myGuildInfo;}}
	
	private GuildMessages _messages;
	public GuildMessages Messages{get{return _messages;}}
	
	/// <summary>
	/// Unread-chat flag; the setter raises onNewMessageEvent only when the value actually changes,
	/// so assigning false twice in a row fires at most once.
	/// </summary>
	private bool _isExistNewMessage;
	public bool isExistNewMessage{get{return _isExistNewMessage;} set{
			if( value != _isExistNewMessage )
			{
				_isExistNewMessage = value;
				
				if( onNewMessageEvent != null )
				{
					onNewMessageEvent();
				}
			}
		}
	}
	
	public event Action onNewMessageEvent;
	
	private AuditPalyerInfoDatas _auditPalyerInfoDatas;
	public AuditPalyerInfoDatas AuditPalyerInfoDatas{get {return _auditPalyerInfoDatas;}}
	
	private List<AuditPalyerInfo> _allAuditPlayerInfo;
	public GuildListPage guildListPage{get;protected set;}
	
	/// <summary>
	/// Patches the status of matching entries in the last cached list page in place, so views over
	/// that page see the change without a new request; it does nothing when no page has been
	/// cached.
	/// </summary>
	public void UpdateGuildListPage(int guildId,int status)
	{
		if( guildListPage == null )
			return;
		
		for( int i=0; i<guildListPage.list.Length; i++ )
		{
			if( guildListPage.list[i].guild_id.Equals(guildId) )
			{
				guildListPage.list[i].status = status;
			}
		}
	}
	
	/// <summary>
	/// Searches only the cached page and returns the first entry with that id, or null when nothing
	/// is cached or the id is not on that page.
	/// </summary>
	public GuildInfo GetGuildInfo(int guildId)
	{
		if( guildListPage == null )
			return null;
		
		
		for( int i=0; i<guildListPage.list.Length; i++ )
		{
			if( guildListPage.list[i].guild_id.Equals(guildId) )
			{
				return guildListPage.list[i];
			}
		}
		
		return null;
	}
	
	
	//================ home page
	//获取公会信息
	public void	GetMyGuildInfo()
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		
		// The response data is stored before the code is checked, so a code of 108 still replaces
		// the cached info with whatever the server sent, or with a fresh empty info when it sent none.
		Singleton<HClientManager>.Instance.Send<MyGuildInfo> ("/app/Guild/My", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				// With no data in the reply, code 108 yields guild_id 0 and any other code yields
				// int.MinValue, so the two cases can be told apart later.
				_myGuildInfo = down.data ?? new MyGuildInfo () { guild_id = (down.code == 108) ? 0 : int.MinValue };
				Idsky.Debug.LogError("_myGuildInfo, id:" + _myGuildInfo.guild_id + "   name: " + _myGuildInfo.guild_name);
				if(down.code == 0)
				{
					if(eventOnMyGuildInfoResponse != null)
					{
						eventOnMyGuildInfoResponse(_myGuildInfo,null);
					}
					
					// Chat is fetched only after a code 0 reply, and GetMessages itself returns
					// early unless the info reports HasGuild.
					GetMessages();
				}
				else if(down.code == 108)
				{
					// Code 108 drops the cached chat and unread flag, then reports the server
					// message with a null info, so listeners get the text instead of an info
					// object.
					_messages = null;
					
					isExistNewMessage = false;
					
					// Goes through the property, which is the freshly assigned info, not
					// the object created in the constructor.
					MyGuildInfo.MyGuildInfoTip = down.msg;
					
					if(eventOnMyGuildInfoResponse != null)
					{
						eventOnMyGuildInfoResponse(null,down.msg);
					}
				}
			}
			else
			{
				// On transport failure listeners receive null for both info and message.
				if(eventOnMyGuildInfoResponse != null)
				{
					eventOnMyGuildInfoResponse(null,null);
				}
			}
		});
	}
	
	//获取公会列表
	public void	GetGuildPage(int pageIndex,Action<GuildListPage,string> callback)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		// The page index is sent as given; no range check is made here.
		upCmd.Add ("page", pageIndex);
		
		Singleton<HClientManager>.Instance.Send<GuildListPage> ("/app/Guild/Lists", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					if(callback != null)
					{
						// The page is cached only on code 0 and only when a callback was supplied,
						// and only after that callback has run.
						callback(down.data,null);
 
						guildListPage = down.data;
					}
				}
				else
				{
					// Error codes from the list endpoint are reported through
					// eventOnMyGuildInfoResponse, not through the callback.
					if(eventOnMyGuildInfoResponse != null)
					{
						eventOnMyGuildInfoResponse(null,down.msg);
					}
				}
			}
			else
			{
				if(eventOnMyGuildInfoResponse != null)
				{
					eventOnMyGuildInfoResponse(null,null);
				}
			}
		});
	}
	
	//搜索公会
	public void GetGuild(string guildName,Action<GuildInfo,string> callback)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_name", guildName);
		
		Singleton<HClientManager>.Instance.Send<GuildInfo> ("/app/Guild/Search", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					if(callback != null)
					{
						// Same callback shape as CreateGuild: data with a null message on code 0,
						// null with the server message on other codes, and null, null on transport
						// failure.
						callback(down.data,null);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(null,down.msg);
					}
				}
			}
			else
			{
				if(callback != null)
				{
					callback(null,null);
				}
			}
		});
	}
	
	
	//================公共
	private void _addCommonProperty(CmdUp up)
	{
		// Every request in this class calls this first, so all payloads carry the player id under
		// pid.
		up.Add("pid", PlayerPrefsManager.PlayerID);
	}
	
	//创建公会
	public void CreateGuild(string guildName,string guildnotice,Action<MyGuildInfo,string> callback)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_name", guildName);
		upCmd.Add ("guild_notice", guildnotice);
		Singleton<HClientManager>.Instance.Send<MyGuildInfo> ("/app/Guild/Create", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					// The created guild becomes the cached info, so later member actions use its
					// guild_id.
					_myGuildInfo = down.data;
					if(callback != null)
					{
						callback(_myGuildInfo,null);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(null,down.msg);
					}
				}
			}
			else
			{
				if(callback != null)
				{
					callback(null,null);
				}
			}
		});
	}
	
	//修改公会公告
	public void ModifyGuild(string guildnotice,Action<bool,string> callback)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", this.MyGuildInfo.guild_id);
		upCmd.Add ("guild_notice", guildnotice);
		Singleton<HClientManager>.Instance.Send<GuildInfo> ("/app/Guild/Modify", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					// The local notice changes only after the server accepts it; eventNoticeUpdate
					// then lets views redraw from the cache.
					if( _myGuildInfo != null )
					{
						_myGuildInfo.guild_notice = guildnotice;
					}
					
					if( eventNoticeUpdate != null )
					{
						eventNoticeUpdate();
					}
					
					if(callback != null)
					{
						callback(true,null);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(false,down.msg);
					}
				}
			}
		});
	}
	
	
	//申请加入公会
	public void JoinGuild(int guildId,Action action)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", guildId);
		Singleton<HClientManager>.Instance.Send<GuildInfo> ("/app/Guild/Join", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					// The refresh is asynchronous, so action runs before the new guild info has
					// arrived.
					GetMyGuildInfo();
					if( action != null )
						action();
				}
				else
				{
					PopupFloatingTips.ShowTips(down.msg);
				}
			}
		});
	}
	
	//审核
	public void Audit(long playerId,bool approval,Action<bool> callback)
	{
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		upCmd.Add ("audit_uid", playerId);
		// Approval is sent as action 1 and rejection as action 0.
		if (approval) 
		{
			upCmd.Add ("action", 1);
		} else 
		{
			upCmd.Add ("action", 0);
		}
		Singleton<HClientManager>.Instance.Send<GuildInfo> ("/app/Guild/Audit", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				//刷新玩家公会信息
				GetMyGuildInfo();
				// The refresh above is sent for any reply, error codes included; on code 0 the
				// audited player is also dropped from the cached applicant list so it shrinks
				// without another AuditList request.
				if(down.code == 0)
				{
					if(_auditPalyerInfoDatas != null && _auditPalyerInfoDatas.list.Length >0)
					{
						List<AuditPalyerInfo> tempLists = new List<AuditPalyerInfo>();
						for(int i=0;i<_auditPalyerInfoDatas.list.Length;i++)
						{
							AuditPalyerInfo audiPlayer = _auditPalyerInfoDatas.list[i];
							if(audiPlayer.uid != playerId)
								tempLists.Add(audiPlayer);
						}
						// For example, uids 5, 7, 9 audited for 7 become 5, 9; every entry with
						// that uid is removed.
						_auditPalyerInfoDatas.list = tempLists.ToArray();
					}
					else
					{
						Idsky.Debug.LogError("Audit Error!!");
					}
					callback(true);
				}
				else
				{
					callback(false);
					PopupFloatingTips.ShowTips(down.msg);
				}
			}
		});
	}
	
	//获取申请列表
	public void GetAuditList(Action<bool,AuditPalyerInfoDatas,string> callback)
	{
		// Only a guild owner can fetch applicants; for anyone else the call returns without
		// invoking callback.
		if(_myGuildInfo == null || !_myGuildInfo.IsGuildOwner)
			return;

		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		Singleton<HClientManager>.Instance.Send<AuditPalyerInfoDatas> ("/app/Guild/AuditList", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					_auditPalyerInfoDatas = down.data;
					if(callback != null)
					{
						callback(true,down.data,null);
					}
				}
				else
				{
					// Any failure clears the cached list, so a later Audit has no old list to
					// filter.
					_auditPalyerInfoDatas = null;
					if(callback != null)
					{
						callback(false,null,down.msg);
					}
				}
			}
			else
			{
				_auditPalyerInfoDatas = null;
				if(callback != null)
				{
					callback(false,null,null);
				}
			}
		});
	}
	
	//解散公会
	public void DistroyGuild(Action<bool, string> callback)
	{
		if(_myGuildInfo == null)
			return;
		
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);

		Singleton<HClientManager>.Instance.Send<AuditPalyerInfoDatas> ("/app/Guild/Dissolution", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				//刷新玩家公会信息
				if(down.code == 0)
				{
					// Local chat and unread state are cleared and QuitGuild runs on the cached
					// info before the refresh request, the destroy event and the callback.
					_messages = null;
					
					isExistNewMessage = false;
					
					_myGuildInfo.QuitGuild();
					
					GetMyGuildInfo();
					
					if( eventOnGuildDestroy != null )
					{
						eventOnGuildDestroy();
					}

					if(callback != null)
					{
						callback(true, null);
					}

				}
				else
				{
					callback(false, down.msg);
				}
			}
		});
	}
	
	//踢出
	public void Kick(long kickUid,Action<bool,string> callback)
	{
		if(_myGuildInfo == null)
			return;
		
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		upCmd.Add ("kick_uid", kickUid);
		Singleton<HClientManager>.Instance.Send<AuditPalyerInfoDatas> ("/app/Guild/Kick", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				//刷新玩家公会信息
				GetMyGuildInfo();
				if(down.code == 0)
				{
					// The kicked member is filtered from the cached member list so views can
					// update at once; the refresh sent above later replaces the whole info object.
					if(_myGuildInfo.list != null )
					{
						List<GuildMemberInfo> tempLists = new List<GuildMemberInfo>();
						for(int i=0;i<_myGuildInfo.list.Length;i++)
						{
							if(_myGuildInfo.list[i].uid != kickUid)
								tempLists.Add(_myGuildInfo.list[i]);
						}
						_myGuildInfo.list = tempLists.ToArray();
					}
					if(callback != null)
					{
						callback(true, null);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(false, down.msg);
					}
				}
			}
		});
	}
	
	//退会
	public void QuitGuild(Action<bool,string> callback)
	{
		if(_myGuildInfo == null)
			return;
		
		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		Singleton<HClientManager>.Instance.Send<AuditPalyerInfoDatas> ("/app/Guild/Quit", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					// Unlike dissolution, quitting sends no refresh request and raises no event;
					// only the callback reports success.
					_messages = null;
					
					isExistNewMessage = false;
					
					_myGuildInfo.QuitGuild();
					
					if(callback != null)
					{
						callback(true, null);
					}
				}
				else
				{
					if(callback != null)
					{
						callback(false, down.msg);
					}
				}
			}
		});
	}
	
	//发言
	public void SendMessage(string msg)
	{
		// Messages are sent only while the cached state is HasGuild; otherwise the call is dropped
		// without feedback.
		if(_myGuildInfo == null || _myGuildInfo.GuildState != enumGuildState.HasGuild)
			return;

		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		upCmd.Add ("msg", msg);
		Singleton<HClientManager>.Instance.Send<GuildMessages> ("/app/Guild/Send", upCmd, (isSuccess, down) => {
			if(isSuccess)
			{
				if(down.code == 0)
				{
					// A successful send re-fetches the chat so the new message reaches listeners
					// through eventOnMessagesResponse.
					GetMessages();
				}
				else
				{
					PopupFloatingTips.ShowTips (down.msg);
				}
			}
		});
	}
	
	/// <summary>
	/// Guards GetMessages against overlapping requests; it is set before sending and cleared on
	/// every reply, success or not.
	/// </summary>
	private bool _isGettingMsg = false;
	
	//获取最新消息
	public void GetMessages()
	{
		if (_myGuildInfo == null || _myGuildInfo.GuildState != enumGuildState.HasGuild)
			return;
		
		// A call made while a fetch is pending is discarded, not queued.
		if (_isGettingMsg) {
			return;
		}

		_isGettingMsg = true;

		CmdUp upCmd = new CmdUp ();
		_addCommonProperty (upCmd);
		upCmd.Add ("guild_id", _myGuildInfo.guild_id);
		Singleton<HClientManager>.Instance.Send<GuildMessages> ("/app/Guild/Msg", upCmd, (isSuccess, down) => {

			if(isSuccess && down.code == 0)
			{
				// This handler only ever raises the flag, never clears it, and raises nothing
				// while the chat popup is open.
				if(isExistNewMessage == false)
				{
					//有无未读消息
					if(down.data != null && 
						down.data.list!=null && 
						down.data.list.Length >0)
					{
						//检查弹窗状态
						if(!SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupGuildChat"))
						{
							// With no cached chat any non-empty reply counts as new; otherwise the
							// first entries are compared, so the same pid with a different time
							// still counts as new.
							if(_messages == null || _messages.list == null || _messages.list.Length <=0)
							{
								isExistNewMessage = true;
							}
							else
							{
								//最新有新消息
								if( down.data.list[0].pid != _messages.list[0].pid || 
								   down.data.list[0].time != _messages.list[0].time)
								{
									isExistNewMessage = true;
								}
							}
						}
					}
				}
				
				// The cache is replaced only after the comparison above, which needs the previous
				// first entry.
				_messages = down.data;

				_isGettingMsg = false;

				if(eventOnMessagesResponse != null)
				{
					eventOnMessagesResponse(_messages);
				}
			}
			else
			{
				_isGettingMsg = false;
			}
		});
	}
	
}
