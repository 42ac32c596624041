/*
 * Prompts for channel SDK login and for real-name verification at most once per session each. Each
 * prompt waits until the player passes a chapter threshold from HOSManager and a remote switch
 * enables it. Login stores the returned player ID in PlayerPrefsManager, and verification is only
 * checked once a player ID exists. The checked flags are set after the chapter gate, so calls made
 * earlier do not use up the check.
 */
using System;
using LitJson;
using UnityEngine;

public class HChannelVerifyManager : Singleton<HChannelVerifyManager>
{
	private bool _isLoginChecked;

	private bool _isVerifyChecked;

	private bool _isIDVerified;

	/// <summary>
	/// Example: with login_chapter at its default of 10 and MaxLevel 9, it returns without setting
	/// the flag. The popup appears only for channel builds with no saved player ID and login_enable
	/// above 0; with login_force_exit on, labelNo is null.
	/// </summary>
	public void CheckAndShowLogin()
	{
		if (PlayerPrefsManager.MaxLevel < Singleton<HOSManager>.Instance.GetOrDefault("login_chapter", 10))
		{
			return;
		}
		if (!_isLoginChecked && Singleton<HLocalSwitchManager>.Instance.isChannelLogin && string.IsNullOrEmpty(PlayerPrefsManager.PlayerID) && Singleton<HOSManager>.Instance.GetOrDefault("login_enable", 0) > 0)
		{
			bool forceExit = Singleton<HOSManager>.Instance.GetOrDefault("login_force_exit", 0) > 0;
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertClose", new PopupAlert.Data
			{
				content = HLocalizationManager.Localize("txt_channel_login_content"),
				labelYes = HLocalizationManager.Localize("btn_channel_login"),
				labelNo = (forceExit ? null : "close"),
				onYesCallback = delegate
				{
					_Login();
				},
				onNoCallback = null
			});
		}
		_isLoginChecked = true;
	}

	/// <summary>
	/// On failure with login_force_exit on, the popup is shown again with no close label, and its
	/// yes button calls _Login again, repeating until login succeeds. An OK status with an empty ID
	/// does nothing.
	/// </summary>
	private void _Login()
	{
		SDKUnityCore.instance.InitSDK(delegate(JsonData data)
		{
			if (data["STATUS"].ToString() == "OK")
			{
				string playerId = data["ID"].ToString();
				if (!string.IsNullOrEmpty(playerId))
				{
					PlayerPrefsManager.PlayerID = playerId;
					PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_login_success"), 0f);
				}
			}
			else
			{
				PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_login_failed"), 0f);
				if (Singleton<HOSManager>.Instance.GetOrDefault("login_force_exit", 0) > 0)
				{
					SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertClose", new PopupAlert.Data
					{
						content = HLocalizationManager.Localize("txt_channel_login_content"),
						labelYes = HLocalizationManager.Localize("btn_channel_login"),
						labelNo = null,
						onYesCallback = delegate
						{
							_Login();
						},
						onNoCallback = null
					});
				}
			}
		}, "channel");
	}

	/// <summary>
	/// Only a true result is cached. DATA of -1 or -2 means not verified, and any other value means
	/// verified. The callback is not invoked when STATUS is not OK.
	/// </summary>
	public void CheckIsIDVerified(Action<bool> callback)
	{
		if (_isIDVerified)
		{
			callback(_isIDVerified);
			return;
		}
		SDKUnityCore.instance.GetChannelCertInfo(delegate(JsonData data)
		{
			if (data["STATUS"].ToString() == "OK")
			{
				if (data["DATA"].ToString() == "-1")
				{
					_isIDVerified = false;
				}
				else if (data["DATA"].ToString() == "-2")
				{
					_isIDVerified = false;
				}
				else
				{
					_isIDVerified = true;
				}
				callback(_isIDVerified);
			}
		});
	}

	public void ShowVerifyID()
	{
		SDKUnityCore.instance.PullChannelCertPanel(delegate
		{
		});
	}

	/// <summary>
	/// DATA -1 opens the certification panel and -2 shows a failure tip; other values show nothing.
	/// </summary>
	public void CheckAndShowVerifyID()
	{
		if (PlayerPrefsManager.MaxLevel < Singleton<HOSManager>.Instance.GetOrDefault("real_name_chapter", 14))
		{
			return;
		}
		if (!_isVerifyChecked && Singleton<HLocalSwitchManager>.Instance.isChannelLogin && !string.IsNullOrEmpty(PlayerPrefsManager.PlayerID) && Singleton<HOSManager>.Instance.GetOrDefault("real_name_enable", 0) > 0)
		{
			SDKUnityCore.instance.GetChannelCertInfo(delegate(JsonData data)
			{
				if (data["STATUS"].ToString() == "OK")
				{
					if (data["DATA"].ToString() == "-1")
					{
						SDKUnityCore.instance.PullChannelCertPanel(delegate
						{
						});
					}
					else if (data["DATA"].ToString() == "-2")
					{
						PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_channel_get_cert_info_failed"), 0f);
					}
				}
			});
		}
		_isVerifyChecked = true;
	}
}
