/*
 * Integration tests that drive the program's own DataUtil and HttpUtil calls against a StubServer
 * in the same process. All classes in the "server" collection share one server, so accounts and
 * phone numbers persist between tests and each test uses names of its own. The signed-in user
 * lives in static state (Constant.AccessToken and the token given to APIConstant.SetToken), so
 * each test signs in or sets a token before its calls.
 */
using BraroVel.Stubs;
using GalneTor.Common.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BraroVel.Tests
{
    /// <summary>
    /// Starts the stub server on a free loopback port and points the program's settings at it,
    /// as App does at startup, before APIConstant loads.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly StubServer Server;

        public ServerFixture()
        {
            // Binding port 0 lets the system pick a free loopback port. It is read back and
            // released so StubServer can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StubServer(port, "1.0.1", "修复问题;提升速度", "欢迎使用");
            Server.Start();
            Constant.ServerURL = "http://localhost:" + port;
            // The program fills {0} with comma-separated symbols, which matches the stub's
            // "/list=" path.
            APIConstant.SinaUrl = Constant.ServerURL + "/list={0}";
            APIConstant.IpRoot = APIConstant.BaseURL;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// xUnit makes one ServerFixture for every class in this collection and disposes it after the
    /// last test.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    [Collection("server")]
    public class ServerTests
    {
        private readonly StubServer server;

        public ServerTests(ServerFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>Registers as Registration does and signs in as Login does.</summary>
        private static void SignUpAndLogin(string name)
        {
            // "2" is the stub's reply for a new account. A second registration of the same name
            // gets "1", so each test needs a fresh name.
            var user = new UserRegister { userName = name, password = "abc123", securityQuestion = "您的出生地是哪里？", securityAnswer = "上海", tenantId = APIConstant.TenantId };
            Assert.Equal("2", HttpUtil.Post(APIConstant.USER_REGISTER, JsonConvert.SerializeObject(user), null, APIConstant.DEFAULT_HEADER));
            UseToken(DataUtil.getToken(name, "abc123", out Error error));
            Assert.Null(error);
        }

        private static void UseToken(Token token)
        {
            // Both are static, so the token stays in force for later calls, and later tests, until
            // replaced.
            Constant.AccessToken = token.access_token;
            APIConstant.SetToken(Constant.AccessToken);
        }

        /// <summary>Signs in as Login2 does: an SMS code, then the phone, the code and the referrer.</summary>
        private Token PhoneLogin(string phone, string referrer)
        {
            // 1 means a code was issued. It is taken from the server's SmsCodes because nothing
            // else delivers it.
            Assert.Equal(1, DataUtil.sendMsg(phone));
            Token token = DataUtil.getToken(phone, server.SmsCodes[phone], referrer, out Error error);
            Assert.Null(error);
            return token;
        }

        private static SystemInitResult Init()
        {
            return DataUtil.init(out string config);
        }

        private static void SaveFollowers(params FollowerInfo[] infos)
        {
            string body = JsonConvert.SerializeObject(infos.Select(i => i.ToData()).ToList());
            // The server replaces the whole watchlist with this list, and the reply is ignored.
            HttpUtil.Post(APIConstant.IpRoot + APIConstant.UPDATE_FOLLOWER, body, null, APIConstant.DEFAULT_HEADER);
        }

        [Fact]
        public void AccountLogin_WrongPasswordSaysSo_AndATakenNameIsRefused()
        {
            SignUpAndLogin("account1");
            Assert.False(string.IsNullOrEmpty(Constant.AccessToken));

            Assert.Null(DataUtil.getToken("account1", "wrong1", out Error error));
            Assert.Equal("用户名或密码不正确", error.error_description);
            Assert.NotNull(error.error_code);

            // The name is refused before anything else is checked, so the missing question and
            // answer do not matter.
            var again = new UserRegister { userName = "account1", password = "abc123" };
            Assert.Equal("1", HttpUtil.Post(APIConstant.USER_REGISTER, JsonConvert.SerializeObject(again), null, APIConstant.DEFAULT_HEADER));
        }

        [Fact]
        public void PhoneLogin_WithSmsCodeAndReferrer_EarnsTheReferrerAnInvite()
        {
            SignUpAndLogin("referrer1");
            Init();
            string referrer = Constant.uid;
            string referrerToken = Constant.AccessToken;

            // No code has been requested for this phone yet, so any code is wrong.
            Assert.Null(DataUtil.getToken("13900000001", "000000", referrer, out Error wrong));
            Assert.NotNull(wrong.error_code);

            UseToken(PhoneLogin("13900000001", referrer));
            // A second request for the same phone within a minute gets 2.
            Assert.Equal(2, DataUtil.sendMsg("13900000001"));
            Init();
            string invitee = Constant.uid;
            Assert.NotEqual(referrer, invitee);

            // Back to the referrer's token. Type 0 lists referrals, so the invitee's sign-up
            // appears as the single entry.
            APIConstant.SetToken(referrerToken);
            PointList list = DataUtil.queryPointList(0, out string msg);
            Assert.Equal(1, list.person);
            Assert.Equal(invitee, list.detail.Single().uid);
        }

        [Fact]
        public void WeChatLogin_StoresTheToken_AndTheFirstLoginEarnsAMonth()
        {
            // Cleared so the next assertion shows getTokenWx stored a new token.
            Constant.AccessToken = null;
            string first = DataUtil.getTokenWx("pc_AABBCCDDEEFF_abcdefghij");
            Assert.Contains("first", first);
            Assert.NotNull(Constant.AccessToken);
            Init();
            Assert.True(Constant.vip);

            // The same MAC with a new random part finds the existing account, so "first" is
            // absent. A state not of the pc_MAC_random shape gets an error.
            Assert.DoesNotContain("first", DataUtil.getTokenWx("pc_AABBCCDDEEFF_klmnopqrst"));
            Assert.Contains("error", DataUtil.getTokenWx("bad"));
        }

        [Fact]
        public void SessionLoad_BringsWatchlistNoticeVersionTradeDayAndConfig()
        {
            SignUpAndLogin("session1");
            SaveFollowers(new FollowerInfo { id = "a", code = "600000", name = "浦发银行", market = "sh", alias = "浦发", index = 1 },
                new FollowerInfo { id = "b", code = "000001", name = "平安银行", market = "sz", alias = "平安", index = 0 });
            // The config is opaque text, stored and returned as sent.
            HttpUtil.Post(APIConstant.IpRoot + APIConstant.SAVE_CONFIG, "MRow:3;UpC:#FFFF0000", null, APIConstant.DEFAULT_HEADER);

            SystemInitResult res = DataUtil.init(out string config);

            // Entries come back in saved order, not sorted by index, hence indexes 1 then 0.
            Assert.Equal(new[] { "600000", "000001" }, res.FollowerInfos.Select(f => f.code));
            Assert.Equal(new[] { 1, 0 }, res.FollowerInfos.Select(f => f.index));
            // No quotes have been pulled, so every price still shows dashes.
            Assert.All(res.FollowerInfos, f => Assert.Equal("--", f.priceStr()));
            Assert.Equal("欢迎使用", res.Notice.content);
            Assert.Equal("1.0.1", res.Version.code);
            Assert.Equal("MRow:3;UpC:#FFFF0000", config);
            Assert.False(Constant.vip);
            DayOfWeek day = DateTime.Now.DayOfWeek;
            // The server counts every weekday as a trade day.
            Assert.Equal(day != DayOfWeek.Saturday && day != DayOfWeek.Sunday, Constant.TradeDay);
        }

        [Fact]
        public void SessionLoad_WithoutALoginShowsWhy()
        {
            APIConstant.SetToken("none");
            // The unknown token gets a 401, and init surfaces the server's message as the
            // exception text.
            Assert.Equal("请先登录", Assert.Throws<Exception>(() => Init()).Message);
        }

        [Fact]
        public void DeleteFollower_RemovesTheEntryOnTheServer()
        {
            SignUpAndLogin("delete1");
            SaveFollowers(new FollowerInfo { id = "x", code = "600519", market = "sh" }, new FollowerInfo { id = "y", code = "000858", market = "sz" });

            Assert.True(DataUtil.deleteFollower("x"));

            Assert.Equal(new[] { "000858" }, Init().FollowerInfos.Select(f => f.code));
        }

        [Fact]
        public void PullRTData_TargetsSetAfterStart_AreQuotedLongBeforeTheInterval()
        {
            var pull = new PullRTData();
            var received = new ManualResetEventSlim();
            Dictionary<string, FollowerInfo> data = null;
            pull.DataChanged += d => { data = d; received.Set(); };
            // These statics may have been changed by other tests, so they are set here.
            // HasPullData starts false so the final assertion shows this pull set it.
            Constant.vip = false;
            Constant.NeedPullData = true;
            Constant.HasPullData = false;

            // As the list does: the loop starts before login, with no targets, and waits.
            pull.Start();
            // Gives the loop time to reach its wait with no targets before they arrive.
            Thread.Sleep(500);
            pull.SetTarget(new List<FollowerInfo> {
                new FollowerInfo { code = "600000", market = "sh", price = Constant.UnKnowePrice, priceAbove = 0.01 },
                new FollowerInfo { code = "999999", market = "sh", price = Constant.UnKnowePrice } });

            Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
            FollowerInfo quote = data["600000"];
            Assert.True(quote.price > 0 && quote.yesterdayPrice > 0);
            // A priceAbove of 0.01 is reached by any positive price.
            Assert.True(quote.ToAlert());
            // 999999 is not in the server's stock list, so its quote is empty and it is left out
            // of the result.
            Assert.False(data.ContainsKey("999999"));
            Assert.True(Constant.HasPullData);
        }

        [Fact]
        public void Points_ExchangeForMembership_200ThenShortIs300()
        {
            SignUpAndLogin("points1");
            Init();
            string owner = Constant.uid;
            string ownerToken = Constant.AccessToken;
            // This new phone signs up with the owner's uid, earning the owner the invite points.
            PhoneLogin("13900000002", owner);
            APIConstant.SetToken(ownerToken);

            // One month costs Constant.POINT_2_VIP. With the stub's 10 invite points and 10-point
            // price, points go 10 → 0 and subPoints 0 → 10.
            Assert.Equal(200, DataUtil.point2Member(1, out string rst));
            // Type 1 lists exchanges rather than referrals.
            PointList list = DataUtil.queryPointList(1, out string msg);
            Assert.Equal(new[] { 0.0, Constant.POINT_2_VIP }, new[] { list.points, list.subPoints });
            Assert.Equal(Constant.POINT_2_VIP, list.detail.Single().points);
            Init();
            Assert.True(Constant.vip);

            // With 0 points left the same exchange is refused with 300.
            Assert.Equal(300, DataUtil.point2Member(1, out rst));
        }
    }
}
