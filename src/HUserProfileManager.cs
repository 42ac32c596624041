/*
 * Holds the player's nickname and avatar, loaded lazily from PlayerPrefsExt as JSON, and keeps
 * them in step with the server's base user record. Each update sends the full record: player id,
 * nick, avatar, game level and achievement title id. Local values change only after the server
 * answers with code 0; they are then saved and onProfileUpdated is raised.
 */
using UnityEngine;

public class HUserProfileManager : Singleton<HUserProfileManager>
{
    private const string DB_KEY = "UserProfile";

    [System.Serializable]
    public class HUserProfile
    {
        public string nickName;

        public int avatar;
    }

    private HUserProfile _profile;

    public event System.Action onProfileUpdated;

    /// <summary>
    /// Loads once. With no saved profile it builds a localized default nickname and avatar 1, which
    /// are not saved until a change succeeds.
    /// </summary>
    public HUserProfile profile
    {
        get
        {
            if (_profile == null)
            {
                var json = PlayerPrefsExt.GetString(DB_KEY);
                if (!string.IsNullOrEmpty(json))
                {
                    _profile = JsonUtility.FromJson<HUserProfile>(json);
                }

                if (_profile == null)
                {
                    _profile = new HUserProfile()
                    {
                        nickName = HLocalizationManager.Localize("nick_name_default"),
                        avatar = 1,
                    };
                }
            }

            return _profile;
        }
    }


    public void ModifyNickName(string nickName, System.Action<bool> onComplete)
    {
        var cmd = new CmdUp();
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("nick", nickName);
        // Reading profile here loads _profile, so the callback can use the field directly.
        cmd.Add("img", profile.avatar);
        cmd.Add("level", SingletonMono<GameInfo>.Instance.Level);
        cmd.Add("cj",Singleton<HAchievementManager>.Instance.states.titleId);
        Singleton<HClientManager>.Instance.Send<object>("/app/User/UpdateBase", cmd, (isSuccess, down) =>
        {
            // There are three outcomes: network failure, server rejection with a code other than
            // 0, and success. Only success updates the stored profile.
            if (isSuccess)
            {
                if (down.code == 0)
                {
                    _profile.nickName = nickName;
                    _RecordState();
                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_nickname_success"));
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
            else
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_nickname_error"));
            }

            if (onComplete != null)
            {
                // The && stops before down.code is read when the request itself failed.
                onComplete(isSuccess && down.code == 0);
            }
        });
    }

    public void ModifyAvatar(int avatarId, System.Action<bool> onComplete)
    {
        var cmd = new CmdUp();
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("nick", profile.nickName);
        cmd.Add("img", avatarId);
        cmd.Add("level", SingletonMono<GameInfo>.Instance.Level);
        cmd.Add("cj", Singleton<HAchievementManager>.Instance.states.titleId);

        Singleton<HClientManager>.Instance.Send<object>("/app/User/UpdateBase", cmd, (isSuccess, down) =>
        {
            if (isSuccess)
            {
                if (down.code == 0)
                {
                    _profile.avatar = avatarId;
                    _RecordState();
                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_avatar_success"));
                }
                else
                {
                    // Unlike the nickname path, a server rejection here shows a fixed localized
                    // message instead of the server's msg.
                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_avatar_error"));
                }
            }
            else
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_avatar_error_net"));
            }

            if (onComplete != null)
            {
                onComplete(isSuccess && down.code==0);
            }
        });
    }

    /// <summary>
    /// Pushes the current profile with no feedback; the reply is ignored.
    /// </summary>
    public void CommitUserProfile()
    {
        var cmd = new CmdUp();
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("nick", profile.nickName);
        cmd.Add("img", profile.avatar);
        cmd.Add("level", SingletonMono<GameInfo>.Instance.Level);
        cmd.Add("cj", Singleton<HAchievementManager>.Instance.states.titleId);
        Singleton<HClientManager>.Instance.Send<object>("/app/User/UpdateBase", cmd, (isSuccess, down) =>
        {
        });
    }

    private void _RecordState()
    {
        PlayerPrefsExt.SetString(DB_KEY, JsonUtility.ToJson(_profile));
        PlayerPrefsExt.Save();
        if (onProfileUpdated != null)
        {
            onProfileUpdated();
        }
    }
}
