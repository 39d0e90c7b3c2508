// Stand-in for the BraroVel back end (the service at Constant.ServerURL), the quote service
// (APIConstant.SinaUrl) and the WeChat sign-in pages, kept in memory. It answers the requests
// that the program sends (APIConstant's endpoints) in the forms that DataUtil, Registration,
// ChangePwd, AlertSet, Suggest, StockList, UcConfigCache, PullRTData, LoginWin and NewVersion read.
// Usage: BraroVel.StubServer [port] [newest version] [its notes, ';' between them] [notice]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraroVel.Stubs
{
    public class User
    {
        public string uid, userName, password, question, answer, phone, wxMac, config;
        public double points, subPoints;
        public DateTime vipExp = DateTime.MinValue;
        public JArray followers = new JArray();
        public JArray invites = new JArray();
        public JArray exchanges = new JArray();
    }

    public class StubServer
    {
        /// <summary>Points for one month of membership (Constant.POINT_2_VIP).</summary>
        const double POINT_2_VIP = 10;
        /// <summary>Points a referrer earns for each user who signs up with its id.</summary>
        const double INVITE_POINTS = 10;
        const int SMS_PER_DAY = 5;
        /// <summary>The price of a month of membership (Constant.PRICE_MONTH).</summary>
        const double PRICE_MONTH = 9.9;

        readonly HttpListener listener = new HttpListener();
        readonly string version, notes, notice;
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        /// <summary>The last SMS code sent to each phone number.</summary>
        public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        readonly Dictionary<string, List<DateTime>> smsSent = new Dictionary<string, List<DateTime>>();
        readonly Dictionary<string, string> stocks = new Dictionary<string, string>();
        readonly Dictionary<string, double> prices = new Dictionary<string, double>();
        readonly List<JObject> suggestions = new List<JObject>();
        readonly Random random = new Random();

        public StubServer(int port, string version, string notes, string notice)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/");
            this.version = version;
            this.notes = notes;
            this.notice = notice;
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stocks.txt")))
            {
                string[] f = line.Split(',');
                if (f.Length == 3) stocks[f[2] + f[0]] = f[1];
            }
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            StubServer server = new StubServer(port, args.Length > 1 ? args[1] : "1.0.0",
                args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : null);
            server.Start();
            Console.WriteLine("stub server on http://localhost:" + port + "/ (Ctrl+C to stop)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    try { Handle(ctx); }
                    catch (Exception ex) { Reply(ctx, 500, R(500, null, ex.Message)); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl);

            if (path.StartsWith("/list="))
            {
                Reply(ctx, 200, Quotes(path.Substring(6)), "text/javascript; charset=utf-8");
                return;
            }
            if (path == "/weiding.zip")
            {
                ReplyBytes(ctx, "application/zip", Archive());
                return;
            }
            if (path.StartsWith("/cs/mars-auth/oauth/render/WECHAT_OPEN/"))
            {
                ctx.Response.Redirect("/cs/mars-auth/oauth/qrcode/" + path.Substring(39) + ".png");
                ctx.Response.Close();
                return;
            }
            if (path.StartsWith("/cs/mars-auth/oauth/qrcode/"))
            {
                ReplyBytes(ctx, "image/png", Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
                return;
            }
            if (path.StartsWith("/cs/mars-auth/oauth/token/"))
            {
                WeChat(ctx, path.Substring(26));
                return;
            }
            switch (path)
            {
                case "/cs/stock/start/register": Reply(ctx, 200, Register(JObject.Parse(body))); return;
                case "/cs/stock/start/change/pwd": Reply(ctx, 200, ChangePwd(JObject.Parse(body))); return;
                case "/cs/stock/start/phone/code": Reply(ctx, 200, SendCode(form["phone"])); return;
                case "/cs/mars-auth/oauth/token":
                    User account = users.FirstOrDefault(u => u.userName == form["username"] && u.password == form["password"]);
                    Token(ctx, account, "用户名或密码不正确");
                    return;
                case "/cs/mars-auth/oauth/phone/token": PhoneLogin(ctx, form); return;
                // The pages the program opens in the browser, which sends no Mars-Auth header.
                case "/":
                    User owner;
                    Page(ctx, tokens.TryGetValue(ctx.Request.QueryString["token"] ?? "", out owner)
                        ? "已登录：" + (owner.userName ?? owner.phone ?? "微信用户") + "（uid " + owner.uid + "）" : "未登录");
                    return;
                case "/index.html": Page(ctx, "会员价格：" + PRICE_MONTH + " 元/月。此处不提供支付，会员状态不会改变。"); return;
                case "/promotion.html": Page(ctx, "推广：新用户以手机号登录时填写您的推广 ID，您即获得 " + INVITE_POINTS + " 积分，积分可兑换会员。"); return;
            }

            User user;
            string auth = ctx.Request.Headers["Mars-Auth"] ?? "";
            if (!tokens.TryGetValue(auth.Replace("bearer ", ""), out user))
            {
                Reply(ctx, 401, R(401, null, "请先登录"));
                return;
            }
            Reply(ctx, 200, Member(user, path, body, form));
        }

        /// <summary>The requests of a signed-in user.</summary>
        string Member(User user, string path, string body, NameValueCollection form)
        {
            switch (path)
            {
                case "/cs/stock/start/check":
                    DayOfWeek day = DateTime.Now.DayOfWeek;
                    return R(200, new { uid = user.uid, vip = Vip(user), vipExp = Vip(user) ? user.vipExp.ToString("yyyy-MM-dd") : null,
                        tradeDay = day != DayOfWeek.Saturday && day != DayOfWeek.Sunday });
                case "/cs/stock/start/version/check":
                    return R(200, new { code = version, state = "available", content = notes, time = DateTime.Now.ToString("yyyy-MM-dd") });
                case "/cs/stock/notice/pull":
                    return R(200, notice == null ? null : new { title = "公告", content = notice, link = "" });
                case "/cs/stock/follower/get":
                    return R(200, user.followers);
                case "/cs/stock/follower/update":
                    user.followers = JArray.Parse(body);
                    return R(200);
                case "/cs/stock/follower/update-alert":
                    JObject alert = JObject.Parse(body);
                    JToken entry = user.followers.FirstOrDefault(f => (string)f["code"] == (string)alert["code"]);
                    if (entry == null) return R(404, null, "没有该自选股");
                    foreach (string key in new[] { "priceAbove", "priceBelow", "percentAbove", "percentBelow" }) entry[key] = alert[key];
                    return R(200);
                case "/cs/stock/follower/delete":
                    foreach (JToken f in user.followers.Where(f => (string)f["id"] == form["id"]).ToList()) f.Remove();
                    return R(200);
                case "/cs/stock/user-info/get":
                    return R(200, new { cfgContent = user.config, promotionUid = user.uid, points = user.points, subPoints = user.subPoints,
                        membershipLevel = Vip(user) ? 1 : 0, membershipStatus = Vip(user) ? 1 : 0,
                        membershipExpire = Vip(user) ? user.vipExp.ToString("yyyy-MM-dd") : null });
                case "/cs/stock/user-info/config/update":
                    user.config = body;
                    return R(200);
                case "/cs/stock/points/list":
                    bool referrals = form["type"] == "0";
                    return R(200, new { points = user.points, subPoints = user.subPoints, person = user.invites.Count,
                        detail = referrals ? user.invites : user.exchanges });
                case "/cs/stock/points/change/member":
                    int months;
                    if (!int.TryParse(form["month"], out months) || months <= 0) return R(400, null, "兑换月数不正确");
                    double cost = months * POINT_2_VIP;
                    if (user.points < cost) return R(300, null, "积分不够");
                    user.points -= cost;
                    user.subPoints += cost;
                    user.vipExp = (Vip(user) ? user.vipExp : DateTime.Now).AddMonths(months);
                    user.exchanges.Add(JObject.FromObject(new { date = Today(), points = cost, uid = user.uid, sourceType = "积分", changeType = "兑换会员" }));
                    return R(200);
                case "/cs/mars-system/suggestion/save":
                    JObject suggestion = JObject.Parse(body);
                    suggestions.Add(suggestion);
                    Console.WriteLine("suggestion from " + user.uid + ": " + suggestion.ToString(Formatting.None));
                    return R(200);
            }
            return R(404, null, "没有该接口");
        }

        #region 账号
        /// <summary>0 failure, 1 the name is taken, 2 registered.</summary>
        string Register(JObject req)
        {
            string name = (string)req["userName"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty((string)req["password"])) return "0";
            if (users.Any(u => u.userName == name)) return "1";
            User user = NewUser();
            user.userName = name;
            user.password = (string)req["password"];
            user.question = (string)req["securityQuestion"];
            user.answer = (string)req["securityAnswer"];
            return "2";
        }

        /// <summary>2 changed, 1 no such user or a wrong answer.</summary>
        string ChangePwd(JObject req)
        {
            User user = users.FirstOrDefault(u => u.userName == (string)req["userName"]
                && u.question == (string)req["securityQuestion"] && u.answer == (string)req["securityAnswer"]);
            if (user == null) return "1";
            user.password = (string)req["password"];
            return "2";
        }

        /// <summary>1 sent, 2 again within a minute, 3 too many today.</summary>
        string SendCode(string phone)
        {
            List<DateTime> sent;
            if (!smsSent.TryGetValue(phone ?? "", out sent)) smsSent[phone ?? ""] = sent = new List<DateTime>();
            sent.RemoveAll(t => t.Date != DateTime.Today);
            if (sent.Count > 0 && DateTime.Now - sent.Last() < TimeSpan.FromMinutes(1)) return "2";
            if (sent.Count >= SMS_PER_DAY) return "3";
            sent.Add(DateTime.Now);
            // The stub sends no text message: the six-digit code is only written to the console
            // and kept in SmsCodes, which is where tests read it.
            SmsCodes[phone] = random.Next(100000, 1000000).ToString();
            Console.WriteLine("SMS to " + phone + ": " + SmsCodes[phone]);
            return "1";
        }

        void PhoneLogin(HttpListenerContext ctx, NameValueCollection form)
        {
            string phone = form["phone"], code;
            if (!SmsCodes.TryGetValue(phone ?? "", out code) || code != form["code"])
            {
                Token(ctx, null, "验证码不正确");
                return;
            }
            SmsCodes.Remove(phone);
            User user = users.FirstOrDefault(u => u.phone == phone);
            if (user == null)
            {
                user = NewUser();
                user.phone = phone;
                User referrer = users.FirstOrDefault(u => u.uid == form["referrerId"] && u != user);
                if (referrer != null)
                {
                    referrer.points += INVITE_POINTS;
                    referrer.invites.Add(JObject.FromObject(new { date = Today(), points = INVITE_POINTS, uid = user.uid, sourceType = "推广", changeType = "" }));
                }
            }
            Token(ctx, user, null);
        }

        /// <summary>The state is pc_{MAC}_{random}: the WeChat user of that machine has scanned the code.</summary>
        void WeChat(HttpListenerContext ctx, string state)
        {
            // No scan takes place here: any state of the right shape signs in at once, whatever
            // its random part.
            string[] parts = state.Split('_');
            if (parts.Length != 3 || parts[0] != "pc" || parts[1].Length == 0)
            {
                Token(ctx, null, "二维码已失效");
                return;
            }
            User user = users.FirstOrDefault(u => u.wxMac == parts[1]);
            bool first = user == null;
            if (first)
            {
                user = NewUser();
                user.wxMac = parts[1];
                user.vipExp = DateTime.Now.AddMonths(1);
            }
            string token = NewToken(user);
            Reply(ctx, 200, first
                ? JsonConvert.SerializeObject(new { access_token = token, token_type = "bearer", expires_in = 7200, login = "first" })
                : JsonConvert.SerializeObject(new { access_token = token, token_type = "bearer", expires_in = 7200 }));
        }

        void Token(HttpListenerContext ctx, User user, string error)
        {
            if (user == null)
            {
                Reply(ctx, 400, JsonConvert.SerializeObject(new { error_code = "400", error_description = error }));
                return;
            }
            Reply(ctx, 200, JsonConvert.SerializeObject(new { access_token = NewToken(user), token_type = "bearer", expires_in = 7200 }));
        }

        User NewUser()
        {
            User user = new User { uid = (100000 + users.Count + 1).ToString() };
            users.Add(user);
            return user;
        }

        string NewToken(User user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return token;
        }

        static bool Vip(User user)
        {
            return user.vipExp > DateTime.Now;
        }
        #endregion

        /// <summary>var hq_str_sh600000="name,open,previous close,price,high,low,date,time"; the price moves on every request.</summary>
        string Quotes(string list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string symbol in list.Split(','))
            {
                string name;
                if (!stocks.TryGetValue(symbol, out name))
                {
                    sb.AppendLine("var hq_str_" + symbol + "=\"\";");
                    continue;
                }
                // The quotes are made up. Previous close is fixed per symbol from its hash code
                // and also reported as the open. Each request moves the price at random by up to
                // 1%, held within 10% of that close.
                double close = 5 + Math.Abs(symbol.GetHashCode() % 9500) / 100.0;
                double price;
                if (!prices.TryGetValue(symbol, out price)) price = close;
                price = Math.Round(Math.Min(close * 1.1, Math.Max(close * 0.9, price * (1 + (random.NextDouble() - 0.5) / 50))), 2);
                prices[symbol] = price;
                sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "var hq_str_{0}=\"{1},{2:0.00},{2:0.00},{3:0.00},{4:0.00},{5:0.00},{6:yyyy-MM-dd},{6:HH:mm:ss}\";",
                    symbol, name, close, price, Math.Max(close, price), Math.Min(close, price), DateTime.Now));
            }
            return sb.ToString();
        }

        /// <summary>The update archive of the newest version.</summary>
        byte[] Archive()
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("version.txt").Open()))
            {
                writer.Write(version + "\n" + notes);
            }
            return ms.ToArray();
        }

        static string Today()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        static string R(int code, object data = null, string msg = "操作成功")
        {
            return JsonConvert.SerializeObject(new { code, msg, data });
        }

        static void Reply(HttpListenerContext ctx, int status, string text, string contentType = "application/json; charset=utf-8")
        {
            ctx.Response.StatusCode = status;
            ReplyBytes(ctx, contentType, Encoding.UTF8.GetBytes(text));
        }

        static void Page(HttpListenerContext ctx, string text)
        {
            Reply(ctx, 200, "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>BraroVel</title></head><body><p>"
                + HttpUtility.HtmlEncode(text) + "</p></body></html>", "text/html; charset=utf-8");
        }

        static void ReplyBytes(HttpListenerContext ctx, string contentType, byte[] bytes)
        {
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
