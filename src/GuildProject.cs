/*
 * Data shapes for guild features, filled from server JSON by field name: the player's own guild
 * with its members, pages of the guild list, join applicants and guild chat messages. MyGuildInfo
 * adds derived state on top of the raw fields and holds a static tip string shared by all
 * instances.
 */
using LitJson;
using UnityEngine;

public class MyGuildInfo {
    /// <summary>
    /// int.MinValue marks an instance the server never filled, and GuildState reads it as unknown.
    /// </summary>
    public int guild_id = int.MinValue;
    public string guild_name;
    public string guild_notice;
    public string owner_id;
    public int max_cnt;
    public int cur_cnt;

    public GuildMemberInfo[] list;


    public bool IsGuildOwner {
        get {
            return owner_id == PlayerPrefsManager.PlayerID;
        }
    }

    /// <summary>
    /// Three states come from one field. int.MinValue means unknown, any other value at or below
    /// zero means no guild, and a positive value means a member; for example, 0 after QuitGuild
    /// gives HasNoGuild.
    /// </summary>
    public enumGuildState GuildState {
        get {
            if (guild_id == int.MinValue) {
                return enumGuildState.Unkonw;
            }
            else {
                if (guild_id <= 0) {
                    return enumGuildState.HasNoGuild;
                }
                else {
                    return enumGuildState.HasGuild;
                }
            }
        }
    }

    /// <summary>
    /// Only the local id is reset; the name, members and counts keep their old values.
    /// </summary>
    public void QuitGuild() {
        guild_id = 0;
    }

    private static string _myGuildInfoTip;
    public static string MyGuildInfoTip {
        get {
            return _myGuildInfoTip;
        }
        set {
            _myGuildInfoTip = value;
        }
    }
}

public class GuildMemberInfo {
    public long uid;
    public string nick;
    public int img;
    public int level;
    /// <summary>
    /// 财力
    /// </summary>
    public int cj;
}

public class GuildInfo {
    public int guild_id;
    public string guild_name;
    public int status;
    public int max_cnt;
    public int cur_cnt;

    /// <summary>
    /// Status 0 means the guild accepts applications. Setting false writes 1, and any nonzero
    /// status from the server also reads as closed.
    /// </summary>
    public bool CanApply {
        get {
            return status == 0;
        }
        set {
            if(value == false) {
                status = 1;
            }
            else {
                status = 0;
            }
        }
    }
}

    

public class GuildListPage {
    public int page;
    public int next;
    public GuildInfo[] list;
}


public class AuditPalyerInfo {
    public long uid;
    public string nick;
    public int img;
    public int level;
    public int cj;
    public string time;
}

public class AuditPalyerInfoDatas {
    public AuditPalyerInfo[] list;
}

public class GuildMessage {
    public string pid;
    public string msg;
    public int img;
    public string nick;
    public string time;
    public int identity;
}

public class GuildMessages {
    public GuildMessage[] list;
}
