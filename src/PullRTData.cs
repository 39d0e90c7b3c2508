using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GalneTor.Common.Http;

namespace BraroVel {
    /// <summary>
    /// 行情拉取：后台循环按会员等级的间隔向行情服务查询自选股价格
    /// </summary>
    public class PullRTData {
        public delegate void DataChangedHandler(Dictionary<string, FollowerInfo> data);
        public event DataChangedHandler DataChanged;

        private List<FollowerInfo> _targets = new List<FollowerInfo>();
        private bool _started;
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);

        public void SetTarget(List<FollowerInfo> targets) {
            _targets = new List<FollowerInfo>(targets);
            _wake.Set();
        }

        public void Start() {
            if (_started) {
                return;
            }
            _started = true;
            Task.Run(() => {
                while (true) {
                    try {
                        // 交易时间内持续拉取；非交易时间只为新的目标拉取一次
                        if (Constant.NeedPullData && (!Constant.HasPullData || StockTradingTimeHelper.IsStockTradingTime())) {
                            Pull();
                        }
                    } catch (Exception ex) {
                        Console.WriteLine(ex.Message);
                    }
                    _wake.WaitOne(Constant.vip ? Constant.VIP_TIME : Constant.UN_VIP_TIME);
                }
            });
        }

        /// <summary>
        /// 每行形如 var hq_str_sh600000="名称,今开,昨收,现价,…";
        /// </summary>
        private void Pull() {
            List<FollowerInfo> targets = _targets;
            if (targets.Count == 0) {
                return;
            }
            string list = string.Join(",", targets.Select(t => t.market + t.code));
            string reply = HttpUtil.Get(string.Format(APIConstant.SinaUrl, list), null, APIConstant.SinaReferer);
            if (reply == null) {
                return;
            }
            Dictionary<string, FollowerInfo> data = new Dictionary<string, FollowerInfo>();
            foreach (FollowerInfo target in targets) {
                string[] fields = Regex.Match(reply, "hq_str_" + target.market + target.code + "=\"([^\"]*)\"").Groups[1].Value.Split(',');
                double yesterdayPrice, price;
                if (fields.Length > 3
                    && double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out yesterdayPrice)
                    && double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out price)) {
                    FollowerInfo info = target.ToData().ToInfo();
                    info.yesterdayPrice = yesterdayPrice;
                    info.price = price;
                    data[target.code] = info;
                }
            }
            Constant.HasPullData = true;
            DataChanged?.Invoke(data);
        }
    }
}
