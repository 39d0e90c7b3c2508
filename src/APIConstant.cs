/*
 * Holds the server endpoint addresses and the default HTTP headers the client sends. Some
 * constants are full URLs built from BaseURL during type initialization, while others are bare
 * paths that a caller joins to a root, as UcConfigCache.Save does with IpRoot and SAVE_CONFIG. The
 * static constructor fills DEFAULT_HEADER and stores the machine's MAC address encrypted with
 * Constant.PublicKey. SetToken later replaces the Mars-Auth header with a bearer token, so
 * requests that pass DEFAULT_HEADER after that call carry it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using BraroVel.GalneTor.Common.Crypto;
using GalneTor.Common.Utils;

namespace BraroVel {
    public class APIConstant {
        /// <summary>
        /// Evaluated on each read, but the readonly fields below copy its value once at type
        /// initialization, so a later change to Constant.ServerURL does not reach them.
        /// </summary>
        public static String BaseURL {
            get {
                return Constant.ServerURL + "/cs";
            }
        }

        /// <summary>
        /// Not assigned here; Save prepends it to a bare path, so it must be set before those
        /// requests are sent.
        /// </summary>
        public static String IpRoot;

        /// <summary>
        /// Composite format string whose {0} slot is filled by the caller through String.Format.
        /// </summary>
        public static String SinaUrl = "http://hq.sinajs.cn/list={0}";

        public static String SinaReferer = "http://finance.sina.com.cn";

        #region 登录

        // 获取token(手机号)
        public static readonly String GET_TOKEN = BaseURL + "/mars-auth/oauth/phone/token";

        // 获取token(账号)
        public static readonly String GET_TOKEN_ACCOUNT = BaseURL + "/mars-auth/oauth/token";

        // 发送短信
        public static readonly String SEND_MSG = BaseURL + "/stock/start/phone/code";

        // 微信登录
        public static readonly String GET_TOKEN_WX = BaseURL + "/mars-auth/oauth/token/";

        public static readonly String CHECK_VERSION = BaseURL + "/stock/start/version/check";

        #endregion

        #region 初始化

        // 初始化
        public static readonly String START_API = BaseURL + "/stock/start/check";

        // 注册新账号
        public static readonly String USER_REGISTER = BaseURL + "/stock/start/register";

        // 修改密码
        public static readonly String USER_CHANGE_PWD = BaseURL + "/stock/start/change/pwd";

        #endregion

        #region 公告
        // 公告
        public static readonly String NOTICE_API = "/stock/notice/pull";

        // 行情查询
        public static readonly String INFO_QUERY = "/stock/info/query";
        #endregion

        #region 关注
        /// <summary>
        /// These follower paths, like the notice, config and points paths around them, have no
        /// BaseURL prefix; the caller must join them to a root such as IpRoot.
        /// </summary>
        public static readonly String GET_FOLLOWER = "/stock/follower/get";       // 获取关注股票

        public static readonly String UPDATE_FOLLOWER = "/stock/follower/update";  // 修改关注股票

        public static readonly String UPDATE_FOLLOWER_ALERT = "/stock/follower/update-alert";  // 修改关注股票提醒

        public static readonly String DELETE_FOLLOWER = "/stock/follower/delete";  // 删除关注股票
        #endregion

        /// <summary>
        /// 保存配置信息，包括列表列配置，MiniStock的列配置、行配置、动画选项
        /// </summary>
        public static readonly String SAVE_CONFIG = "/stock/user-info/config/update";

        /// <summary>
        /// 获取用户信息，包括：推广ID，配置信息
        /// </summary>
        public static readonly String GET_USER_INFO = "/stock/user-info/get";

        #region 积分兑换会员
        // 获取积分信息
        public static readonly String GET_POINT_LIST = "/stock/points/list";
        // 用户操作积分兑换会员
        public static readonly String POINT_MEMBER = "/stock/points/change/member";
        #endregion

        /// <summary>
        /// Filled by the static constructor; SetToken overwrites its Mars-Auth entry in place, so
        /// every holder of this one shared dictionary sees the change.
        /// </summary>
        public static Dictionary<String, String> DEFAULT_HEADER;
        /// <summary>
        /// Base64 RSA ciphertext of the local MAC address, computed once in the static constructor.
        /// </summary>
        public static String Mac;

        /// <summary>
        /// Copied into both the Tenant-Id and the initial Mars-Auth header, so changing it later
        /// does not update DEFAULT_HEADER.
        /// </summary>
        public static String TenantId = "000000";

        public static readonly String POST_SUGGEST = BaseURL + "/mars-system/suggestion/save";

        /// <summary>
        /// Runs after all static field initializers, so TenantId and the readonly URLs already hold
        /// their values here; Mars-Auth starts as the tenant id until SetToken replaces it.
        /// </summary>
        static APIConstant() {
            DEFAULT_HEADER = new Dictionary<String, String>();
            DEFAULT_HEADER.Add("Authorization", "Basic <BASIC_AUTH_CREDENTIALS>");
            DEFAULT_HEADER.Add("Tenant-Id", TenantId);
            DEFAULT_HEADER.Add("Mars-Auth", TenantId);
            DEFAULT_HEADER.Add("User-Type", "PC");
            // If the encryption throws here, the type initializer fails and every later use of
            // APIConstant fails with it.
            Mac = RSA.EncryptToBase64(Constant.PublicKey, MacAddressUtil.getMac());
        }

        /// <summary>
        /// Example: SetToken("abc") sets Mars-Auth to "bearer abc"; a second call replaces that
        /// value instead of adding another header.
        /// </summary>
        public static void SetToken(string token) {
            DEFAULT_HEADER["Mars-Auth"] = "bearer " + token;
        }
    }
}
