/*
 * Keeps process-wide settings and session state in static members shared across the client: server
 * address, login token, membership flags, refresh intervals and a price sentinel.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace BraroVel {
    public class Constant {
        public static String ServerURL = "http://www.server.example";

        public static String Version = "1.0.0";

        public static String ConfigKey = "Default";

        /// <summary>
        /// Sentinel for a price that is not known; FollowerData.ToInfo assigns it and
        /// UcConfigCache.fontColor paints it gray.
        /// </summary>
        public static double UnKnowePrice = -99999;

        /// <summary>
        /// Read by StockTradingTimeHelper, which reports no trading time at all while this is
        /// false.
        /// </summary>
        public static Boolean TradeDay { get; set; } = false;


        public static string AccessToken { get; set; }

        /// <summary>
        /// 是否需要拉取数据
        /// 1. 当交易日交易时间
        /// </summary>
        public static Boolean NeedPullData { get; set; } = true;

        public static String Available = "available";

        public static String uid { get; set; }

        public static StateEnum State { get; set; }

        /// <summary>
        /// Built on each read from the current ServerURL and AccessToken; a null token concatenates
        /// as an empty string.
        /// </summary>
        public static String HomeUrl {
            get { return Constant.ServerURL + "?token=" + Constant.AccessToken; }
        }

        public static int VIP_COUNT = 10;

        public static int UN_VIP_COUNT = 5;

        public static bool vip = false;

        public static bool HasPullData = false;

        public static String vipExp;

        public static int VIP_TIME = 10000;

        public static int UN_VIP_TIME = 60000;

        public static string PublicKey = "MFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBAJJvusMxvYKuS+sFU1kXv9dUf0rSqmJxT+pG5snGWfpl9xa5xHcJ84tUhlKBZja40k8yZI86TYEioKd6shaaND0CAwEAAQ==";

        /// <summary>
        /// VIP会员价格
        /// </summary>
        public static double PRICE_MONTH = 9.9;

        /// <summary>
        /// 1积分兑换会员天数
        /// </summary>
        public static double POINT_2_VIP = 10;
    }
}
