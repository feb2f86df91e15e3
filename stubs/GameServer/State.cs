// Stand-in for the game server's logic: one handler a request class, over the state loaded from server-state.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class State
    {
        private readonly JObject data;
        private readonly Dictionary<string, Func<JObject, JObject, JObject>> handlers;

        public State(JObject data)
        {
            this.data = data;
            this.handlers = new Dictionary<string, Func<JObject, JObject, JObject>>
            {
                ["JoinRequest"] = this.Join,
                ["LoginRequest"] = this.Login,
                ["PlatformLinkRequest"] = this.PlatformLink,
                ["UserDataRequest"] = (a, r) => new JObject { ["userInfo"] = Info(a), ["dungeonClearInfos"] = List(a, "dungeonClearInfos"), ["decks"] = a["decks"] ?? new JObject(), ["spinboards"] = List(a, "spinboards") },
                ["MissionDataRequest"] = (a, r) => new JObject { ["missions"] = List(a, "missions") },
                ["MyGuildRequest"] = this.MyGuild,
                ["GuildMemberRequest"] = (a, r) => Users(this.Accounts.Where(o => this.Guild((ulong)o["uid"])?["guildId"]?.Value<ulong>() == (ulong)r["guildId"])),
                ["FriendDataRequest"] = (a, r) => Users(this.Friends(a)),
                ["DungeonHelperRequest"] = (a, r) => Users(this.Friends(a).Concat(this.Accounts).Where(o => o != a).Distinct().Take(5)),
                ["ShopDataRequest"] = this.ShopData,
                ["ExploreDataRequest"] = (a, r) => new JObject { ["explores"] = new JArray(List(a, "explores").Select(e => new JObject { ["exploreId"] = e["exploreId"], ["endTimestamp"] = At(e["endHours"]) })) },
                ["BattleFieldRaidDataRequest"] = this.FieldRaidData,
                ["BattleWeekDataRequest"] = (a, r) => new JObject((JObject)this.data["week"]) { ["startDate"] = ThisMonday() },
                ["BattleInfiniteDataRequest"] = (a, r) => new JObject { ["bestFloor"] = Score(a, "infinite.bestFloor"), ["currentFloor"] = Score(a, "infinite.currentFloor") },
                ["PvPDataRequest"] = (a, r) => new JObject { ["point"] = Score(a, "pvp.point"), ["win"] = Score(a, "pvp.win"), ["lose"] = Score(a, "pvp.lose") },
                ["PvPMatchRequest"] = this.PvPMatch,
                ["RankingRequest"] = this.Ranking,
                ["MonsterCardEquipAllRequest"] = this.EquipAll,
                ["CouponUseRequest"] = this.CouponUse,
                ["SpinboardEquipRequest"] = this.SpinboardEquip,
                ["AssetBundleManifestRequest"] = (a, r) => (JObject)this.data["manifest"],
                ["AssetBundleRequest"] = (a, r) => (JObject)this.data["manifest"]["bundles"].FirstOrDefault(b => (string)b["name"] == (string)r["name"]) ?? Error("BUNDLE_ERROR_NONE"),
            };
        }

        private IEnumerable<JObject> Accounts { get { return this.data["accounts"].Children<JObject>(); } }

        public static JObject Error(string name)
        {
            return new JObject { ["error"] = name };
        }

        /// <summary>Answers one request: the endpoint's handler with the account of the X-Uid (Join, Login and the asset bundles need none).</summary>
        public JObject Handle(string name, string uid, string body)
        {
            Func<JObject, JObject, JObject> handler;
            if (!this.handlers.TryGetValue(name, out handler))
            {
                return Error("UNKNOWN_REQUEST");
            }
            JObject account = this.Accounts.FirstOrDefault(o => (string)o["uid"] == uid);
            if (account == null && name != "JoinRequest" && name != "LoginRequest" && !name.StartsWith("AssetBundle"))
            {
                return Error("SESSION_ERROR");
            }
            return handler(account, string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body));
        }

        private JObject Join(JObject account, JObject request)
        {
            string nickname = (string)request["nickname"] ?? string.Empty;
            if (!Regex.IsMatch(nickname, "^[A-Za-z0-9_]{2,12}$"))
            {
                return Error("JOIN_ERROR_INPUT");
            }
            if (this.ByPlatformId((string)request["platformId"]) != null)
            {
                return Error("JOIN_ERROR_GUEST_USER_AUTHENTICATED");
            }
            if (this.Accounts.Any(o => string.Equals((string)o["nickname"], nickname, StringComparison.OrdinalIgnoreCase)))
            {
                return Error("JOIN_ERROR_ID");
            }
            ulong uid = this.Accounts.Select(o => (ulong)o["uid"]).DefaultIfEmpty(1000UL).Max() + 1;
            ulong spinboardId = this.Accounts.SelectMany(o => List(o, "spinboards")).Select(s => (ulong)s["spinboardId"]).DefaultIfEmpty(5000UL).Max() + 1;
            ((JArray)this.data["accounts"]).Add(new JObject
            {
                ["uid"] = uid, ["nickname"] = nickname, ["platformType"] = request["platformType"], ["platformId"] = request["platformId"],
                ["helpId"] = "NEW" + uid, ["level"] = 1, ["vipLevel"] = 0, ["vipPoint"] = 0,
                ["spinboards"] = new JArray(new JObject { ["spinboardId"] = spinboardId, ["dataId"] = 1, ["level"] = 1, ["equipped"] = true }),
            });
            return new JObject();
        }

        private JObject Login(JObject account, JObject request)
        {
            account = this.ByPlatformId((string)request["platformId"]);
            if (account == null)
            {
                return Error("LOGIN_ERROR_ACCOUNT");
            }
            if (account["loginError"] != null)
            {
                return Error((string)account["loginError"]);
            }
            return new JObject { ["uid"] = account["uid"], ["helpId"] = account["helpId"] };
        }

        private JObject PlatformLink(JObject account, JObject request)
        {
            JObject owner = this.ByPlatformId((string)request["platformId"]);
            if (owner != null && owner != account)
            {
                return Error("LINK_ERROR_USED");
            }
            account["platformType"] = request["platformType"];
            account["platformId"] = request["platformId"];
            return new JObject();
        }

        private JObject MyGuild(JObject account, JObject request)
        {
            JToken guild = this.Guild((ulong)request["uid"]);
            return new JObject
            {
                ["guild"] = guild == null ? null : new JObject { ["guildId"] = guild["guildId"], ["name"] = guild["name"], ["point"] = guild["point"] },
                ["guildRaid"] = guild?["raid"],
            };
        }

        private JObject ShopData(JObject account, JObject request)
        {
            string storeType = (string)request["storeType"];
            if (storeType == "kGuild" && this.Guild((ulong)account["uid"]) == null)
            {
                return Error("GUILD_ERROR_NONE");
            }
            IEnumerable<JToken> stores = this.data["stores"][storeType ?? string.Empty] ?? new JArray();
            return new JObject { ["stores"] = new JArray(stores.Select(s => new JObject { ["storeId"] = s["storeId"], ["refreshTimestamp"] = At(s["refreshHours"]), ["productIds"] = s["productIds"] })) };
        }

        private JObject FieldRaidData(JObject account, JObject request)
        {
            JArray clears = List(account, "fieldRaidClears");
            return new JObject
            {
                ["infos"] = new JArray(this.data["fieldRaids"].Select(f => new JObject
                {
                    ["raidId"] = f["raidId"], ["scheduleId"] = f["scheduleId"], ["isClear"] = clears.Any(c => (uint)c == (uint)f["scheduleId"]),
                    ["startTimestamp"] = At(f["startHours"]), ["endTimestamp"] = At(f["endHours"]),
                })),
            };
        }

        /// <summary>The opponent is the other account closest in pvp points; a refresh moves to the next closest.</summary>
        private JObject PvPMatch(JObject account, JObject request)
        {
            int point = Score(account, "pvp.point");
            List<JObject> others = this.Accounts.Where(o => o != account).OrderBy(o => Math.Abs(Score(o, "pvp.point") - point)).ThenBy(o => (ulong)o["uid"]).ToList();
            int index = ((int?)account["matchIndex"] ?? 0) + ((bool?)request["refresh"] == true ? 1 : 0);
            account["matchIndex"] = index;
            return new JObject { ["opponent"] = others.Count == 0 ? null : Info(others[index % others.Count]) };
        }

        private JObject Ranking(JObject account, JObject request)
        {
            string path = (string)request["board"] == "pvp" ? "pvp.point" : (string)request["board"] == "infinite" ? "infinite.bestFloor" : null;
            List<ulong> uids = (request["uids"] ?? new JArray()).Select(u => (ulong)u).ToList();
            var rankers = this.Accounts.Where(o => path != null && o.SelectToken(path) != null).OrderByDescending(o => Score(o, path)).ThenBy(o => (ulong)o["uid"])
                .Select((o, i) => new JObject { ["uid"] = o["uid"], ["nickname"] = o["nickname"], ["rank"] = i + 1, ["score"] = Score(o, path) })
                .Where(o => uids.Count == 0 || uids.Contains((ulong)o["uid"]));
            return new JObject { ["rankers"] = new JArray(uids.Count == 0 ? rankers.Take(10) : rankers) };
        }

        private JObject EquipAll(JObject account, JObject request)
        {
            JObject decks = (JObject)(account["decks"] ??= new JObject());
            decks[request["deckId"].ToString()] = request["cardIds"] ?? new JArray();
            return new JObject();
        }

        private JObject CouponUse(JObject account, JObject request)
        {
            string coupon = (string)request["coupon"];
            if (!this.data["coupons"].Any(c => (string)c == coupon))
            {
                return Error("COUPON_ERROR_INVALID");
            }
            JArray used = (JArray)(account["usedCoupons"] ??= new JArray());
            if (used.Any(c => (string)c == coupon))
            {
                return Error("COUPON_ERROR_USED");
            }
            used.Add(coupon);
            return new JObject();
        }

        private JObject SpinboardEquip(JObject account, JObject request)
        {
            ulong id = (ulong)request["spinboardId"];
            JArray spinboards = List(account, "spinboards");
            if (!spinboards.Any(s => (ulong)s["spinboardId"] == id))
            {
                return Error("SPINBOARD_ERROR_NONE");
            }
            foreach (JToken spinboard in spinboards)
            {
                spinboard["equipped"] = (ulong)spinboard["spinboardId"] == id;
            }
            return new JObject();
        }

        private JObject ByPlatformId(string platformId)
        {
            return this.Accounts.FirstOrDefault(o => (string)o["platformId"] == platformId);
        }

        private JToken Guild(ulong uid)
        {
            return this.data["guilds"].FirstOrDefault(g => g["members"].Any(m => (ulong)m == uid));
        }

        private IEnumerable<JObject> Friends(JObject account)
        {
            return List(account, "friends").Select(f => this.Accounts.FirstOrDefault(o => (ulong)o["uid"] == (ulong)f)).Where(o => o != null);
        }

        private static JArray List(JObject account, string key)
        {
            return (JArray)account[key] ?? new JArray();
        }

        private static int Score(JObject account, string path)
        {
            return (int?)account.SelectToken(path) ?? 0;
        }

        private static JObject Info(JObject account)
        {
            return new JObject
            {
                ["uid"] = account["uid"], ["nickname"] = account["nickname"], ["level"] = (int?)account["level"] ?? 1,
                ["vipLevel"] = (int?)account["vipLevel"] ?? 0, ["vipPoint"] = (int?)account["vipPoint"] ?? 0,
            };
        }

        private static JObject Users(IEnumerable<JObject> accounts)
        {
            return new JObject { ["users"] = new JArray(accounts.Select(Info)) };
        }

        /// <summary>Unix seconds (UTC) of now plus an offset in hours from the state.</summary>
        private static long At(JToken hours)
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)((double)hours * 3600);
        }

        private static long ThisMonday()
        {
            DateTime today = DateTime.UtcNow.Date;
            return new DateTimeOffset(today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), TimeSpan.Zero).ToUnixTimeSeconds();
        }
    }
}
