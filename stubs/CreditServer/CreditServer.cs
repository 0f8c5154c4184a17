// Stands in for the game's credit server: accounts, coins, missions, withdraws, invites and a user store,
// answering the JSON requests of Ixberex.CreditHttpHandler with {code, msg, data}. In memory, loopback only;
// given a state file, its accounts outlive a restart, as the real server's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace CreditServerStub
{
    public class CreditServer
    {
        class Record
        {
            public string id, missionId;
            public int delta, multiple = 1;
            public long time;
            public bool multiplied;
            public JsonObject Json() => new JsonObject { ["id"] = id, ["mission_id"] = missionId, ["coin_delta"] = delta, ["multiple"] = multiple, ["time"] = time };
        }

        class Account
        {
            public string id, deviceId, openId, name, inviteCode, invitedBy;
            public int coin;
            public List<Record> records = new List<Record>();
            public Dictionary<string, string> store = new Dictionary<string, string>();
            public JsonObject Json() => new JsonObject { ["id"] = id, ["wechat_openid"] = openId ?? "", ["name"] = name, ["head_img"] = "", ["invite_code"] = inviteCode, ["coin"] = coin };
        }

        class Fail : Exception
        {
            public int code;
            public Fail(int c, string m) : base(m) { code = c; }
        }

        const int INVITE_AWARD = 100;
        static readonly (string id, float cash, int need)[] Withdraws = { ("w0", 30f, 3000), ("w1", 100f, 10000), ("w2", 500f, 50000), ("w3", 1000f, 100000), ("w4", 2000f, 200000), ("w5", 5000f, 500000) };
        static readonly (string id, string name, int bonus, int limit)[] Missions = { ("first_bonus", "首个红包", 880, 1), ("daily_popcoin", "点击金币", 10, 10), ("single", "领取红包", 0, 0) };

        class State
        {
            public List<Account> accounts;
            public int nextId;
        }

        static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true };

        readonly List<Account> m_Accounts = new List<Account>();
        string m_StateFile;
        readonly object m_Lock = new object();
        HttpListener m_Listener;
        string m_BasePath = "/";
        int m_NextId = 10001;

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start(string prefix, string stateFile = null)
        {
            m_StateFile = stateFile;
            if (stateFile != null && File.Exists(stateFile))
            {
                var state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), StateJson);
                m_Accounts.AddRange(state.accounts);
                m_NextId = state.nextId;
            }
            var uri = new Uri(prefix);
            m_BasePath = uri.AbsolutePath.TrimEnd('/') + "/";
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            m_Listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "CreditServer" }.Start();
        }

        public void Stop()
        {
            try { m_Listener?.Stop(); m_Listener?.Close(); } catch (ObjectDisposedException) { }
        }

        void Loop()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var answer = new JsonObject();
            try
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                path = path.StartsWith(m_BasePath) ? path.Substring(m_BasePath.Length) : path.TrimStart('/');
                JsonObject req;
                try { req = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject; } catch (Exception) { req = null; }
                if (req == null) throw new Fail(-21, "bad request");
                lock (m_Lock)
                {
                    answer["data"] = Handle(path.Trim('/'), req);
                    if (m_StateFile != null)
                    {
                        File.WriteAllText(m_StateFile, JsonSerializer.Serialize(new State { accounts = m_Accounts, nextId = m_NextId }, StateJson));
                    }
                }
                answer["code"] = 0;
                answer["msg"] = "ok";
            }
            catch (Fail f)
            {
                answer = new JsonObject { ["code"] = f.code, ["msg"] = f.Message };
            }
            catch (Exception e)
            {
                answer = new JsonObject { ["code"] = -21, ["msg"] = "bad request: " + e.Message };
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static string Str(JsonObject o, string key) => o[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;
        static int Int(JsonObject o, string key) => o[key] is JsonValue v && v.TryGetValue(out int i) ? i : 0;
        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // An invitee counts once it has earned something beyond the invite award.
        static bool Valid(Account a) => a.records.Any(r => r.missionId != "invite_award");

        Account User(JsonObject req)
        {
            string id = Str(req, "user_id");
            return m_Accounts.Find(a => a.id == id) ?? throw new Fail(-1, "unknown user");
        }

        Account NewAccount(string deviceId)
        {
            var a = new Account { id = (m_NextId++).ToString(), deviceId = deviceId };
            a.name = "游客" + a.id;
            a.inviteCode = "C" + a.id;
            m_Accounts.Add(a);
            return a;
        }

        Record AddRecord(Account a, string missionId, int delta, int multiple)
        {
            var r = new Record { id = a.id + "_" + (a.records.Count + 1), missionId = missionId ?? "", delta = delta, multiple = multiple, time = Now() };
            a.records.Add(r);
            a.coin += delta;
            return r;
        }

        JsonNode Handle(string path, JsonObject req)
        {
            switch (path)
            {
                case "health":
                    return new JsonObject { ["timestamp"] = Now().ToString() };
                case "user/register":
                    return Register(req).Json();
                case "user/info":
                    return User(req).Json();
                case "user/ranking":
                    {
                        int count = Math.Max(1, Int(req, "count"));
                        var list = new JsonArray();
                        foreach (var a in m_Accounts.OrderByDescending(a => a.coin).Take(count))
                            list.Add(new JsonObject { ["name"] = a.name, ["value"] = a.coin.ToString() });
                        return new JsonObject { ["list"] = list };
                    }
                case "mission/info":
                    {
                        User(req);
                        var list = new JsonArray();
                        foreach (var m in Missions)
                            list.Add(new JsonObject { ["id"] = m.id, ["name"] = m.name, ["bonus"] = m.bonus, ["limit"] = m.limit });
                        return new JsonObject { ["missions"] = list };
                    }
                case "mission/submit":
                    {
                        var a = User(req);
                        int multiple = Math.Max(1, Int(req, "multiple"));
                        int delta = Int(req, "bonus") * multiple - Int(req, "cost");
                        if (a.coin + delta < 0) throw new Fail(-21, "金币不足");
                        var r = AddRecord(a, Str(req, "mission_id"), delta, multiple);
                        return new JsonObject { ["coin_delta"] = delta, ["current_coin"] = a.coin, ["record"] = r.Json() };
                    }
                case "mission/multiply":
                    {
                        var a = User(req);
                        string recordId = Str(req, "record_id");
                        var r = a.records.Find(x => x.id == recordId) ?? throw new Fail(-21, "记录不存在");
                        if (r.multiplied) throw new Fail(-21, "已经翻倍");
                        int multiple = Math.Max(1, Int(req, "multiple"));
                        int extra = r.delta * (multiple - 1);
                        r.multiplied = true;
                        r.multiple = multiple;
                        r.delta += extra;
                        a.coin += extra;
                        return new JsonObject { ["coin_delta"] = extra, ["current_coin"] = a.coin, ["record"] = r.Json() };
                    }
                case "mission/query":
                    {
                        var a = User(req);
                        string missionId = Str(req, "mission_id");
                        int days = Int(req, "days"), size = Math.Max(1, Int(req, "size")), index = Math.Max(1, Int(req, "index"));
                        long since = days > 0 ? Now() - days * 86400L : long.MinValue;
                        var found = a.records.Where(r => (string.IsNullOrEmpty(missionId) || r.missionId == missionId) && r.time >= since).ToList();
                        var list = new JsonArray();
                        foreach (var r in found.Skip((index - 1) * size).Take(size)) list.Add(r.Json());
                        return new JsonObject { ["total"] = found.Count, ["records"] = list };
                    }
                case "withdraw/info":
                    {
                        User(req);
                        var list = new JsonArray();
                        foreach (var w in Withdraws) list.Add(new JsonObject { ["id"] = w.id, ["cash"] = w.cash, ["need_coin"] = w.need });
                        return new JsonObject { ["today_exchange_rate"] = 100, ["missions"] = list };
                    }
                case "withdraw/request":
                case "withdraw/exchange":
                    {
                        var a = User(req);
                        string id = Str(req, "gift_id") ?? Str(req, "mission_id");
                        var w = Withdraws.FirstOrDefault(x => x.id == id);
                        if (w.id == null) throw new Fail(-21, "提现项不存在");
                        if (a.coin < w.cash) throw new Fail(-21, "金币不足");
                        var r = AddRecord(a, "withdraw_" + w.id, -(int)w.cash, 1);
                        return new JsonObject { ["current_coin"] = a.coin, ["order_id"] = r.id };
                    }
                case "invite/bind":
                    {
                        var a = User(req);
                        string code = Str(req, "code");
                        var inviter = m_Accounts.Find(x => x.inviteCode == code);
                        if (inviter == null || inviter == a) throw new Fail(-21, "邀请码无效");
                        if (a.invitedBy != null) throw new Fail(-21, "已经绑定过邀请码");
                        a.invitedBy = inviter.id;
                        AddRecord(a, "invite_award", INVITE_AWARD, 1);
                        return new JsonObject { ["user"] = a.Json(), ["current_coin"] = a.coin, ["award"] = INVITE_AWARD };
                    }
                case "invite/record":
                    {
                        var a = User(req);
                        var invitees = m_Accounts.Where(x => x.invitedBy == a.id).ToList();
                        var list = new JsonArray();
                        if (req["detail"] is JsonValue d && d.TryGetValue(out bool detail) && detail)
                            foreach (var x in invitees)
                                list.Add(new JsonObject { ["user_id"] = x.id, ["name"] = x.name, ["valid"] = Valid(x) });
                        return new JsonObject { ["total"] = invitees.Count, ["valid"] = invitees.Count(Valid), ["records"] = list };
                    }
                case "data/store":
                    {
                        var a = User(req);
                        string key = Str(req, "key") ?? throw new Fail(-21, "bad request: key");
                        a.store[key] = Str(req, "value") ?? "";
                        return new JsonObject { ["key"] = key, ["value"] = a.store[key] };
                    }
                case "data/retrieve":
                    {
                        var a = User(req);
                        string key = Str(req, "key") ?? throw new Fail(-21, "bad request: key");
                        return new JsonObject { ["key"] = key, ["value"] = a.store.TryGetValue(key, out string v) ? v : "" };
                    }
                default:
                    throw new Fail(-21, "bad request: " + path);
            }
        }

        // Guests are kept per device; a WeChat code (the login token JSON or any text) names the WeChat account.
        Account Register(JsonObject req)
        {
            string deviceId = Str(req, "device_id");
            if (Str(req, "type") != "wechat")
            {
                return (string.IsNullOrEmpty(deviceId) ? null : m_Accounts.Find(a => a.deviceId == deviceId && a.openId == null)) ?? NewAccount(deviceId);
            }
            string code = Str(req, "code");
            if (string.IsNullOrEmpty(code)) throw new Fail(-21, "bad request: code");
            string openId = code, nickname = null;
            try
            {
                if (JsonNode.Parse(code) is JsonObject token)
                {
                    openId = Str(token, "openId") ?? code;
                    nickname = Str(token, "nickname");
                }
            }
            catch (Exception) { }
            var acc = m_Accounts.Find(a => a.openId == openId)
                ?? (string.IsNullOrEmpty(deviceId) ? null : m_Accounts.Find(a => a.deviceId == deviceId && a.openId == null))
                ?? NewAccount(deviceId);
            acc.openId = openId;
            acc.name = nickname ?? acc.name;
            return acc;
        }
    }
}
