using System;
using System.Windows.Media;

namespace BraroVel {
    /// <summary>
    /// 自选股（列表中的一行）
    /// </summary>
    public class FollowerInfo : StockInfo {
        public String id { get; set; }

        public String alias { get; set; }

        public Int32 index { get; set; }

        public Double price { get; set; }

        public Double yesterdayPrice { get; set; }

        public Double priceAbove { get; set; }

        public Double priceBelow { get; set; }

        public Double percentAbove { get; set; }

        public Double percentBelow { get; set; }

        public String NoticeTitle { get; private set; }

        public String NoticeMsg { get; private set; }

        private bool known() {
            return price != Constant.UnKnowePrice;
        }

        private double incremen() {
            return price - yesterdayPrice;
        }

        private double incremenPer() {
            return yesterdayPrice == 0 ? 0 : incremen() / yesterdayPrice * 100;
        }

        public String priceStr() {
            return known() ? price.ToString("0.00") : "--";
        }

        public String incremenStr() {
            return known() ? incremen().ToString("0.00") : "--";
        }

        public String incremenPerStr() {
            return known() ? incremenPer().ToString("0.00") + "%" : "--";
        }

        public Brush color() {
            return UcConfigCache.fontColor(known() ? incremen() : Constant.UnKnowePrice, price);
        }

        /// <summary>
        /// 价格或涨跌幅达到已设置（非 0）的提醒值时为 true，并给出提醒标题与内容
        /// </summary>
        public bool ToAlert() {
            if (!known()) {
                return false;
            }
            double per = incremenPer();
            if (priceAbove != 0 && price >= priceAbove) {
                return alert(string.Format("价格{0}已高于{1}", priceStr(), priceAbove));
            }
            if (priceBelow != 0 && price <= priceBelow) {
                return alert(string.Format("价格{0}已低于{1}", priceStr(), priceBelow));
            }
            if (percentAbove != 0 && per >= percentAbove) {
                return alert(string.Format("涨跌幅{0}已高于{1}%", incremenPerStr(), percentAbove));
            }
            if (percentBelow != 0 && per <= percentBelow) {
                return alert(string.Format("涨跌幅{0}已低于{1}%", incremenPerStr(), percentBelow));
            }
            return false;
        }

        private bool alert(String msg) {
            NoticeTitle = string.Format("{0}({1})提醒", name, code);
            NoticeMsg = msg;
            return true;
        }

        public FollowerData ToData() {
            return new FollowerData {
                id = id,
                code = code,
                name = name,
                alias = alias,
                sortOrder = index,
                market = market,
                priceAbove = priceAbove,
                priceBelow = priceBelow,
                percentAbove = percentAbove,
                percentBelow = percentBelow
            };
        }
    }
}
