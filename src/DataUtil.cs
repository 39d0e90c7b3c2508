using System;
using System.Collections.Generic;
using System.Linq;
using BraroVel.Common;
using GalneTor.Common.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static BraroVel.APIConstant;

namespace BraroVel {
    /// <summary>
    /// 服务端接口：登录、初始化、自选股、积分与用户信息
    /// </summary>
    public static class DataUtil {
        private const string FORM = "application/x-www-form-urlencoded";
        private const string NO_SERVER = "无法连接服务器，请稍后再试！";
        private static readonly StockInfoData stockInfoData = new StockInfoData();

        #region 登录
        /// <summary>
        /// 账号密码登录
        /// </summary>
        public static Token getToken(string account, string password, out Error error) {
            return token(GET_TOKEN_ACCOUNT, form("grant_type", "password", "username", account, "password", password), out error);
        }

        /// <summary>
        /// 手机号验证码登录，referrerId 为推荐人（可空）
        /// </summary>
        public static Token getToken(string phone, string code, string referrerId, out Error error) {
            return token(GET_TOKEN, form("phone", phone, "code", code, "referrerId", referrerId), out error);
        }

        private static Token token(string url, string data, out Error error) {
            error = null;
            string reply = HttpUtil.Post(url, data, FORM, DEFAULT_HEADER);
            if (reply == null) {
                error = new Error { error_code = "-1", error_description = NO_SERVER };
                return null;
            }
            if (reply.Contains("error_code")) {
                error = JsonConvert.DeserializeObject<Error>(reply);
                return null;
            }
            return JsonConvert.DeserializeObject<Token>(reply);
        }

        /// <summary>
        /// 发送短信验证码：1 已发送，2 太频繁，3 今日太多，0 失败
        /// </summary>
        public static int sendMsg(string phone) {
            int status;
            int.TryParse(HttpUtil.Post(SEND_MSG, form("phone", phone), FORM, DEFAULT_HEADER), out status);
            return status;
        }

        /// <summary>
        /// 微信扫码登录：返回服务端的应答文本，成功时保存 token
        /// </summary>
        public static string getTokenWx(string state) {
            string reply = HttpUtil.Get(GET_TOKEN_WX + state, DEFAULT_HEADER);
            if (reply != null && !reply.Contains("error")) {
                Constant.AccessToken = JsonConvert.DeserializeObject<Token>(reply).access_token;
                SetToken(Constant.AccessToken);
            }
            return reply;
        }
        #endregion

        /// <summary>
        /// 登录后初始化：用户状态、自选股、公告与新版本；config 为保存的显示配置。失败时抛出原因
        /// </summary>
        public static SystemInitResult init(out string config) {
            JObject start = post(START_API, form("mac", Mac, "version", Constant.Version));
            if (code(start) != 200) {
                throw new Exception(message(start) ?? NO_SERVER);
            }
            JToken user = start["data"];
            Constant.uid = (string)user["uid"];
            Constant.vip = (bool)user["vip"];
            Constant.vipExp = (string)user["vipExp"];
            Constant.TradeDay = (bool)user["tradeDay"];

            List<FollowerData> followers = data<List<FollowerData>>(post(IpRoot + GET_FOLLOWER, "")) ?? new List<FollowerData>();
            SystemInitResult res = new SystemInitResult(200, followers.Select(f => f.ToInfo()).ToList(), data<NoticeInfo>(post(IpRoot + NOTICE_API, "")));
            res.Version = data<CsVersion>(post(CHECK_VERSION, form("version", Constant.Version)));
            config = queryUserInfo()?[1];
            return res;
        }

        /// <summary>
        /// 按代码查询股票（本地股票列表）
        /// </summary>
        public static List<StockInfo> queryStock(string code) {
            lock (stockInfoData) {
                return stockInfoData.Query(code);
            }
        }

        public static bool deleteFollower(string id) {
            return code(post(IpRoot + DELETE_FOLLOWER, form("id", id))) == 200;
        }

        /// <summary>
        /// 积分信息：type 1 自己的积分与兑换记录，0 推广（邀请人数与邀请记录）；无数据时 msg 为服务端的说明
        /// </summary>
        public static PointList queryPointList(int type, out string msg) {
            JObject res = post(IpRoot + GET_POINT_LIST, form("type", type.ToString()));
            msg = message(res);
            return data<PointList>(res);
        }

        /// <summary>
        /// 积分兑换会员：200 成功，300 积分不够，其它失败
        /// </summary>
        public static int point2Member(int months, out string rst) {
            JObject res = post(IpRoot + POINT_MEMBER, form("month", months.ToString()));
            rst = message(res);
            return code(res);
        }

        /// <summary>
        /// 用户信息：[推广ID, 配置信息]
        /// </summary>
        public static string[] queryUserInfo() {
            UserInfo info = data<UserInfo>(post(IpRoot + GET_USER_INFO, ""));
            return info == null ? null : new string[] { info.promotionUid, info.cfgContent };
        }

        #region 请求与应答 {code, msg, data}
        private static JObject post(string url, string body) {
            string reply = HttpUtil.Post(url, body, FORM, DEFAULT_HEADER);
            try {
                return reply == null ? null : JObject.Parse(reply);
            } catch (JsonException) {
                return null;
            }
        }

        private static int code(JObject res) {
            return res == null ? 0 : (int)res["code"];
        }

        private static string message(JObject res) {
            return (string)res?["msg"];
        }

        private static T data<T>(JObject res) where T : class {
            JToken data = res?["data"];
            return data == null || data.Type == JTokenType.Null ? null : data.ToObject<T>();
        }

        private static string form(params string[] pairs) {
            List<string> fields = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2) {
                fields.Add(pairs[i] + "=" + Uri.EscapeDataString(pairs[i + 1] ?? ""));
            }
            return string.Join("&", fields);
        }
        #endregion
    }
}
