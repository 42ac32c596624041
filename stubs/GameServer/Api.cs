// Stands in for the game server's /app API: time, config, saves, profiles, guilds, rankings, tweets and red packets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace GameServer;

public partial class Server
{
    public const int GuildMaxMembers = 30;
    private const int PageSize = 10, ListSize = 50, ClockTolerance = 300;

    // Refusal codes. 1: bad request or (GetData) no save; 8: save version not above the
    // server's; -1: request time off the server clock (red packets).
    public const int BadGuildName = 101, GuildNameTaken = 102, AlreadyInGuild = 103, NoSuchGuild = 104,
        AlreadyApplied = 105, GuildFull = 106, NotGuildOwner = 107, NoGuild = 108, NoApplication = 109,
        NotGuildMember = 110, EmptyMessage = 111, KickSelf = 112, OwnerCannotQuit = 113,
        EmptyTweet = 201, NoSuchTweet = 202, AlreadyLiked = 203, BadLikeType = 204, BadBoard = 301, BadScore = 302,
        BadPoints = 401, NotEnoughPoints = 402, NotBound = 403, TooLittleToWithdraw = 404, NoOpenId = 405, BadNick = 501;

    private class User
    {
        public string pid, nick, content, notice, openid;
        public long uid;
        public int img = 1, level = 1, cj, version, guildId, score, balanceCents, poolCents;
        public bool hasData;
    }

    private class Message
    {
        public string id, pid, msg, nick, time;
        public int img, title, identity;
        public List<string> likes = new();
        public List<Message> comments = new();
    }

    private class Guild
    {
        public int id;
        public string name, notice, owner;
        public List<string> members = new();
        public List<KeyValuePair<string, string>> applies = new();
        public List<Message> messages = new();
    }

    private class Score
    {
        public int value;
        public string extras;
        public long seq;
    }

    private readonly Dictionary<string, User> _users = new();
    private readonly Dictionary<long, User> _usersByUid = new();
    private readonly SortedDictionary<int, Guild> _guilds = new();
    private readonly List<Message> _tweets = new();
    private readonly Dictionary<long, Dictionary<string, Score>> _sales = new();
    private readonly Dictionary<string, string> _openIds = new();
    private Dictionary<string, Func<User, Req, JsonData>> _routes;
    private long _nextUid = 900000000000L, _seq;
    private int _nextGuild = 1, _nextTweet = 1;

    // Weekly reward table: first rank, last rank, hearts.
    private static readonly int[][] _rewardRules = { new[] { 1, 1, 500 }, new[] { 2, 2, 300 }, new[] { 3, 3, 200 },
        new[] { 4, 10, 100 }, new[] { 11, 50, 50 }, new[] { 51, 100, 20 }, new[] { 101, int.MaxValue, 10 } };

    // Seconds added to this machine's clock, so a test can move the server into a later week.
    public long ClockOffsetSeconds { get; set; }

    private void _InitRoutes()
    {
        _routes = new Dictionary<string, Func<User, Req, JsonData>>
        {
            { "Game/Tweets", (u, r) => _Ok(O("list", Enumerable.Reverse(_tweets).Take(ListSize).Select(_TweetJson))) },
            { "Game/SendTweet", _SendTweet },
            { "Game/LikeTweet", _LikeTweet },
            { "User/GetData", (u, r) => u.hasData ? _Ok(O("version", u.version, "content", u.content)) : _Down(1, "No saved data.", null) },
            { "User/SaveData", _SaveData },
            { "User/UpdateBase", _UpdateBase },
            { "Guild/Lists", _GuildLists },
            { "Guild/Search", _GuildSearch },
            { "Guild/Create", _GuildCreate },
            { "Guild/Join", _GuildJoin },
            { "Guild/My", _GuildMy },
            { "Guild/Audit", _GuildAudit },
            { "Guild/AuditList", (u, r) => _GuildDo(u, r, true, g => _AuditList(g)) },
            { "Guild/Modify", (u, r) => _GuildDo(u, r, true, g => { g.notice = r.S("guild_notice") ?? string.Empty; return _GuildInfo(g, u); }) },
            { "Guild/Msg", (u, r) => _GuildDo(u, r, false, g => _GuildMessages(g)) },
            { "Guild/Send", _GuildSend },
            { "Guild/Kick", _GuildKick },
            { "Guild/Quit", _GuildQuit },
            { "Guild/Dissolution", _GuildDissolve },
            { "Ranking/List", _RankingList },
            { "Ranking/Put", _RankingPut },
            { "Ranking/MyRewards", _RankingRewards },
            { "Redpacket/Query", (u, r) => _Red(u) },
            { "Redpacket/MoneyPool", (u, r) => _Ok(O("money_pool", u.poolCents)) },
            { "Redpacket/Send", _RedSend },
            { "Redpacket/Exchange", _RedExchange },
            { "Redpacket/Withdraw", _RedWithdraw },
            { "Redpacket/Bind", _RedBind },
        };
    }

    private bool _IsRoute(string path) => path == "/app/Game/Time" || path == "/app/Game/Config" || _routes.ContainsKey(path.Substring(5));

    // Time and Config answer anyone; the other paths need a player id.
    private JsonData _Dispatch(string path, Req r)
    {
        if (path == "/app/Game/Time") return _Ok(O("time", (int)_Now()));
        if (path == "/app/Game/Config") return _Ok(J(_settings));
        string pid = r.S("pid");
        return string.IsNullOrEmpty(pid) ? _Down(1, "No player id.", null) : _routes[path.Substring(5)](_User(pid), r);
    }

    // A numeric player id is its own uid; any other gets a new one.
    private User _User(string pid)
    {
        User u;
        if (_users.TryGetValue(pid, out u)) return u;
        long uid;
        if (!long.TryParse(pid, NumberStyles.None, CultureInfo.InvariantCulture, out uid) || _usersByUid.ContainsKey(uid)) uid = _nextUid++;
        u = new User { pid = pid, uid = uid, nick = "Player" + uid };
        _users[pid] = u;
        _usersByUid[uid] = u;
        return u;
    }

    private long _Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffsetSeconds;

    // A unix time in the client's ctime form: DateTimeUtil.FromDateTime of its UTC+8 clock, counted from 1970 in this
    // machine's time zone.
    private static int _ClientTime(long unix)
    {
        DateTime local1970 = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeZoneInfo.Local);
        return (int)((new DateTime(1970, 1, 1).AddSeconds(unix + 8 * 3600) - local1970).Ticks / TimeSpan.TicksPerSecond);
    }

    private JsonData _ClockRefusal(Req r) => Math.Abs(r.L("ctime") - _ClientTime(_Now())) <= ClockTolerance ? null : _Down(-1, "The time is out of sync.", null);

    // The first day (counted from 1970) of the Monday-based week in UTC+8 that holds the time.
    private static long _Week(long unix)
    {
        long day = (unix + 8 * 3600) / 86400;
        return day - (day + 3) % 7;
    }

    private static string _Stamp() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    private JsonData _UpdateBase(User u, Req r)
    {
        string nick = (r.S("nick") ?? string.Empty).Trim();
        if (nick.Length == 0 || nick.Length > 20) return _Down(BadNick, "A nickname needs 1 to 20 characters.", null);
        _Profile(u, r);
        return _Ok(null);
    }

    private void _Profile(User u, Req r)
    {
        if (!string.IsNullOrEmpty(r.S("nick"))) u.nick = r.S("nick").Trim();
        if (r.Has("img")) u.img = r.I("img");
        if (r.Has("level")) u.level = r.I("level");
        if (r.Has("cj")) u.cj = r.I("cj");
    }

    private JsonData _SaveData(User u, Req r)
    {
        int version = r.I("version");
        if (version <= u.version) return _Down(8, "The server holds save version " + u.version + ".", O("version", u.version));
        u.version = version;
        u.content = r.S("content") ?? string.Empty;
        u.hasData = true;
        _Profile(u, r);
        return _Ok(O("version", version));
    }

    // ---- tweets: list newest first; a msg_id makes a reply

    private JsonData _TweetJson(Message m)
    {
        return O("id", m.id, "pid", m.pid, "msg", m.msg, "img", m.img, "nick", m.nick, "time", m.time, "title", m.title,
            "like_count", m.likes.Count, "comment_count", m.comments.Count, "like_ids", m.likes,
            "comments", m.comments.Select(c => O("pid", c.pid, "msg", c.msg, "img", c.img, "nick", c.nick, "time", c.time, "title", c.title)));
    }

    private JsonData _SendTweet(User u, Req r)
    {
        string text = (r.S("msg") ?? string.Empty).Trim();
        if (text.Length == 0) return _Down(EmptyTweet, "The message is empty.", null);
        Message parent = r.Has("msg_id") ? _tweets.Find(it => it.id == r.S("msg_id")) : null;
        if (r.Has("msg_id") && parent == null) return _Down(NoSuchTweet, "That message no longer exists.", null);
        var m = new Message { pid = u.pid, msg = text, img = u.img, nick = u.nick, time = _Stamp(), title = _LastWeekRank(u.pid) };
        if (parent != null)
        {
            parent.comments.Add(m);
        }
        else
        {
            m.id = (_nextTweet++).ToString(CultureInfo.InvariantCulture);
            _tweets.Add(m);
        }
        return _Ok(O("list", new[] { _TweetJson(parent ?? m) }));
    }

    private JsonData _LikeTweet(User u, Req r)
    {
        Message m = _tweets.Find(it => it.id == r.S("msg_id"));
        if (m == null) return _Down(NoSuchTweet, "That message no longer exists.", null);
        if (r.I("type") != 1) return _Down(BadLikeType, "Unknown action.", null);
        if (m.likes.Contains(u.pid)) return _Down(AlreadyLiked, "You already liked this message.", null);
        m.likes.Add(u.pid);
        return _Ok(O("list", new[] { _TweetJson(m) }));
    }

    // ---- guilds: a join is an application that the owner audits

    // Status 0 open to this player, 1 applied or member, 2 full.
    private JsonData _GuildInfo(Guild g, User u)
    {
        int status = g.members.Contains(u.pid) || g.applies.Exists(it => it.Key == u.pid) ? 1 : g.members.Count >= GuildMaxMembers ? 2 : 0;
        return O("guild_id", g.id, "guild_name", g.name, "status", status, "max_cnt", GuildMaxMembers, "cur_cnt", g.members.Count);
    }

    private JsonData _Member(User m, string time)
    {
        var o = O("uid", m.uid, "nick", m.nick, "img", m.img, "level", m.level, "cj", m.cj);
        if (time != null) o["time"] = time;
        return o;
    }

    private JsonData _MyGuildInfo(Guild g)
    {
        return O("guild_id", g.id, "guild_name", g.name, "guild_notice", g.notice, "owner_id", g.owner, "max_cnt", GuildMaxMembers,
            "cur_cnt", g.members.Count, "list", g.members.Select(pid => _Member(_users[pid], null)));
    }

    private JsonData _AuditList(Guild g) => O("list", g.applies.Select(it => _Member(_users[it.Key], it.Value)));

    private JsonData _GuildMessages(Guild g) => O("list", Enumerable.Reverse(g.messages).Take(ListSize).Select(m => O("pid", m.pid, "msg", m.msg, "img", m.img, "nick", m.nick, "time", m.time, "identity", m.identity)));

    private void _GuildNote(Guild g, string text)
    {
        g.messages.Add(new Message { pid = string.Empty, msg = text, nick = string.Empty, time = _Stamp(), identity = -1 });
    }

    private void _DropApplications(User u)
    {
        foreach (var g in _guilds.Values) g.applies.RemoveAll(it => it.Key == u.pid);
    }

    // Runs action on the guild named by guild_id when the player is its member (or owner).
    private JsonData _GuildDo(User u, Req r, bool ownerOnly, Func<Guild, JsonData> action)
    {
        Guild g;
        if (!_guilds.TryGetValue(r.I("guild_id"), out g)) return _Down(NoSuchGuild, "That guild does not exist.", null);
        if (ownerOnly && g.owner != u.pid) return _Down(NotGuildOwner, "Only the guild leader can do this.", null);
        if (!g.members.Contains(u.pid)) return _Down(NotGuildMember, "You are not in this guild.", null);
        JsonData data = action(g);
        return data != null && data.ContainsKey("code") ? data : _Ok(data);
    }

    private JsonData _GuildLists(User u, Req r)
    {
        int page = Math.Max(0, r.I("page"));
        var all = _guilds.Values.OrderByDescending(g => g.members.Count).ThenBy(g => g.id).ToList();
        return _Ok(O("page", page + 1, "next", (page + 1) * PageSize < all.Count ? 1 : 0, "list", all.Skip(page * PageSize).Take(PageSize).Select(g => _GuildInfo(g, u))));
    }

    private Guild _GuildNamed(string name) => _guilds.Values.FirstOrDefault(it => string.Equals(it.name, name.Trim(), StringComparison.OrdinalIgnoreCase));

    private JsonData _GuildSearch(User u, Req r)
    {
        Guild g = _GuildNamed(r.S("guild_name") ?? string.Empty);
        return _Ok(g != null ? _GuildInfo(g, u) : O("guild_id", -1, "guild_name", r.S("guild_name"), "status", 1, "max_cnt", 0, "cur_cnt", 0));
    }

    private JsonData _GuildCreate(User u, Req r)
    {
        string name = (r.S("guild_name") ?? string.Empty).Trim();
        if (name.Length == 0 || name.Length > 16) return _Down(BadGuildName, "A guild name needs 1 to 16 characters.", null);
        if (_GuildNamed(name) != null) return _Down(GuildNameTaken, "That guild name is already taken.", null);
        if (u.guildId != 0) return _Down(AlreadyInGuild, "You are already in a guild.", null);
        var g = new Guild { id = _nextGuild++, name = name, notice = r.S("guild_notice") ?? string.Empty, owner = u.pid };
        g.members.Add(u.pid);
        _guilds[g.id] = g;
        u.guildId = g.id;
        _DropApplications(u);
        _GuildNote(g, u.nick + " founded the guild.");
        return _Ok(_MyGuildInfo(g));
    }

    private JsonData _GuildJoin(User u, Req r)
    {
        Guild g;
        if (!_guilds.TryGetValue(r.I("guild_id"), out g)) return _Down(NoSuchGuild, "That guild does not exist.", null);
        if (u.guildId != 0) return _Down(AlreadyInGuild, "You are already in a guild.", null);
        if (g.applies.Exists(it => it.Key == u.pid)) return _Down(AlreadyApplied, "You have already applied to this guild.", null);
        if (g.members.Count >= GuildMaxMembers) return _Down(GuildFull, "This guild is full.", null);
        g.applies.Add(new KeyValuePair<string, string>(u.pid, _Stamp()));
        return _Ok(_GuildInfo(g, u));
    }

    // Without a guild: 108, guild_id 0, and once the news of why (declined, removed, dissolved).
    private JsonData _GuildMy(User u, Req r)
    {
        if (u.guildId != 0) return _Ok(_MyGuildInfo(_guilds[u.guildId]));
        string notice = u.notice ?? string.Empty;
        u.notice = null;
        return _Down(NoGuild, notice, O("guild_id", 0, "max_cnt", GuildMaxMembers, "cur_cnt", 0, "list", new JsonData[0]));
    }

    private JsonData _GuildAudit(User u, Req r)
    {
        return _GuildDo(u, r, true, g =>
        {
            User a;
            if (!_usersByUid.TryGetValue(r.L("audit_uid"), out a) || !g.applies.Exists(it => it.Key == a.pid)) return _Down(NoApplication, "That player has no application here.", null);
            bool approve = r.I("action") == 1;
            if (approve && a.guildId == 0 && g.members.Count >= GuildMaxMembers) return _Down(GuildFull, "This guild is full.", null);
            g.applies.RemoveAll(it => it.Key == a.pid);
            if (approve && a.guildId != 0) return _Down(AlreadyInGuild, "That player has joined another guild.", null);
            if (approve)
            {
                _DropApplications(a);
                g.members.Add(a.pid);
                a.guildId = g.id;
                a.notice = null;
                _GuildNote(g, a.nick + " joined the guild.");
            }
            else
            {
                a.notice = "Your application to " + g.name + " was declined.";
            }
            return _GuildInfo(g, u);
        });
    }

    private JsonData _GuildSend(User u, Req r)
    {
        return _GuildDo(u, r, false, g =>
        {
            string text = (r.S("msg") ?? string.Empty).Trim();
            if (text.Length == 0) return _Down(EmptyMessage, "The message is empty.", null);
            g.messages.Add(new Message { pid = u.pid, msg = text, img = u.img, nick = u.nick, time = _Stamp(), identity = g.owner == u.pid ? 1 : 0 });
            return _GuildMessages(g);
        });
    }

    private JsonData _GuildKick(User u, Req r)
    {
        return _GuildDo(u, r, true, g =>
        {
            User m;
            if (!_usersByUid.TryGetValue(r.L("kick_uid"), out m) || !g.members.Contains(m.pid)) return _Down(NotGuildMember, "That player is not in this guild.", null);
            if (m == u) return _Down(KickSelf, "The leader cannot remove themselves.", null);
            g.members.Remove(m.pid);
            m.guildId = 0;
            m.notice = "You were removed from " + g.name + ".";
            _GuildNote(g, m.nick + " was removed from the guild.");
            return _AuditList(g);
        });
    }

    private JsonData _GuildQuit(User u, Req r)
    {
        return _GuildDo(u, r, false, g =>
        {
            if (g.owner == u.pid) return _Down(OwnerCannotQuit, "The leader cannot leave; dissolve the guild instead.", null);
            g.members.Remove(u.pid);
            u.guildId = 0;
            _GuildNote(g, u.nick + " left the guild.");
            return null;
        });
    }

    private JsonData _GuildDissolve(User u, Req r)
    {
        return _GuildDo(u, r, true, g =>
        {
            foreach (string pid in g.members)
            {
                _users[pid].guildId = 0;
                _users[pid].notice = pid == u.pid ? null : "The guild " + g.name + " was dissolved.";
            }
            _guilds.Remove(g.id);
            return null;
        });
    }

    // ---- rankings: "sales" is put by each player per week; "guild" sums its members' sales

    private List<KeyValuePair<string, Score>> _Board(string name, long week)
    {
        Dictionary<string, Score> sales;
        if (!_sales.TryGetValue(week, out sales)) sales = new Dictionary<string, Score>();
        IEnumerable<KeyValuePair<string, Score>> rows = sales;
        if (name == "guild")
        {
            rows = _guilds.Values.Select(g => new KeyValuePair<string, Score>(g.id.ToString(CultureInfo.InvariantCulture), new Score
            {
                value = g.members.Sum(pid => sales.ContainsKey(pid) ? sales[pid].value : 0),
                extras = O("name", g.name, "avatar", 0).ToJson(),
                seq = g.id,
            }));
        }
        return rows.Where(it => it.Value.value > 0).OrderByDescending(it => it.Value.value).ThenBy(it => it.Value.seq).ToList();
    }

    private int _LastWeekRank(string pid) => _Board("sales", _Week(_Now()) - 7).FindIndex(it => it.Key == pid) + 1;

    private JsonData _RankingList(User u, Req r)
    {
        string name = r.S("name"), type = r.S("type");
        if ((name != "sales" && name != "guild") || (type != "weekly" && type != "last_week")) return _Down(BadBoard, "Unknown ranking.", null);
        var board = _Board(name, _Week(_Now()) - (type == "weekly" ? 0 : 7));
        bool sales = name == "sales";
        Func<KeyValuePair<string, Score>, int, JsonData> item = (it, i) =>
            O("pid", sales ? _users[it.Key].uid : long.Parse(it.Key, CultureInfo.InvariantCulture), "rank", i + 1, "value", it.Value.value, "extras", it.Value.extras);
        string myKey = sales ? u.pid : u.guildId.ToString(CultureInfo.InvariantCulture);
        int index = board.FindIndex(it => it.Key == myKey);
        JsonData my = index >= 0 ? item(board[index], index) : O("pid", sales ? u.uid : u.guildId, "rank", -1, "value", 0,
            "extras", O("name", sales ? u.nick : u.guildId != 0 ? _guilds[u.guildId].name : string.Empty, "avatar", sales ? u.img : 0).ToJson());
        return _Ok(O("ctime", _ClientTime(_Now()), "my_ranking", my, "ranking_list", board.Take(ListSize).Select(item)));
    }

    // Stores the player's running total for this week (the client sends its total, not a delta).
    private JsonData _RankingPut(User u, Req r)
    {
        JsonData ctime = O("ctime", _ClientTime(_Now()));
        if (r.S("name") != "sales" || r.S("type") != "weekly") return _Down(BadBoard, "Unknown ranking.", ctime);
        int value = r.I("value");
        if (value < 0) return _Down(BadScore, "The score is not valid.", ctime);
        long week = _Week(_Now());
        if (!_sales.ContainsKey(week)) _sales[week] = new Dictionary<string, Score>();
        Score s;
        if (!_sales[week].TryGetValue(u.pid, out s)) _sales[week][u.pid] = s = new Score();
        if (s.value != value) s.seq = ++_seq;
        s.value = value;
        s.extras = r.S("extras") ?? O("name", u.nick, "avatar", u.img).ToJson();
        return _Ok(ctime);
    }

    private JsonData _RankingRewards(User u, Req r)
    {
        if (r.S("name") != "sales" || r.S("type") != "last_week") return _Down(BadBoard, "Unknown ranking.", null);
        int rank = _LastWeekRank(u.pid);
        Func<int[], JsonData[]> hearts = it => new[] { O("id", 1, "count", it[2]) };
        var rules = _rewardRules.Select(it => O("ranking", it[0] == it[1] ? it[0].ToString(CultureInfo.InvariantCulture)
            : it[1] == int.MaxValue ? it[0] + "+" : it[0] + "-" + it[1], "rewards", hearts(it)));
        var rewards = _rewardRules.Where(it => rank >= it[0] && rank <= it[1]).SelectMany(hearts);
        return _Ok(O("reward_icon", rank > 0, "rewards", rewards, "rules", rules, "ctime", _ClientTime(_Now())));
    }

    // ---- red packets: 2000 points make 1 yuan; money is kept and answered in cents, the pool is all exchanged

    private JsonData _Red(User u) => _Ok(O("score", u.score, "balance", (double)u.balanceCents));

    private JsonData _RedSend(User u, Req r)
    {
        int points = r.I("score");
        JsonData refused = _ClockRefusal(r);
        if (refused != null) return refused;
        if (points <= 0 || points > 10000) return _Down(BadPoints, "The points are not valid.", null);
        u.score += points;
        return _Red(u);
    }

    private JsonData _RedExchange(User u, Req r)
    {
        int points = r.I("score");
        JsonData refused = _ClockRefusal(r);
        if (refused != null) return refused;
        if (points < 20) return _Down(BadPoints, "The points are not valid.", null);
        if (points > u.score) return _Down(NotEnoughPoints, "Not enough points.", null);
        u.score -= points;
        u.balanceCents += points / 20;
        u.poolCents += points / 20;
        return _Red(u);
    }

    private JsonData _RedWithdraw(User u, Req r)
    {
        JsonData refused = _ClockRefusal(r);
        if (refused != null) return refused;
        if (string.IsNullOrEmpty(u.openid) || u.openid != r.S("openid")) return _Down(NotBound, "Bind a WeChat account first.", null);
        if (u.balanceCents < 30) return _Down(TooLittleToWithdraw, "At least 0.3 yuan is needed to withdraw.", null);
        u.balanceCents = 0;
        return _Red(u);
    }

    // Status "false" when the account is bound to another player.
    private JsonData _RedBind(User u, Req r)
    {
        string openid = r.S("openid"), owner;
        if (string.IsNullOrEmpty(openid)) return _Down(NoOpenId, "No WeChat account given.", null);
        if (_openIds.TryGetValue(openid, out owner) && owner != u.pid) return _Ok(O("status", "false"));
        if (u.openid != null) _openIds.Remove(u.openid);
        _openIds[openid] = u.pid;
        u.openid = openid;
        return _Ok(O("status", "true"));
    }
}
