/*
 * Extends StockInfo with a followed stock's user data and alert thresholds, and converts it into a
 * FollowerInfo.
 */
using System;
using System.Runtime.CompilerServices;

namespace BraroVel {
    public class FollowerData : StockInfo {
        public String id { get; set; }

        public String alias { get; set; }

        /// <summary>
        /// Takes Constant.uid at construction, so an instance created before uid is set keeps the
        /// earlier value.
        /// </summary>
        public string uid { get; set; } = Constant.uid;

        public String groupName { get; set; }

        public Int32 sortOrder { get; set; }

        public Double priceAbove { get; set; }

        public Double priceBelow { get; set; }

        public Double percentAbove { get; set; }

        public Double percentBelow { get; set; }

        /// <summary>
        /// sortOrder becomes index and price starts at the Constant.UnKnowePrice sentinel;
        /// groupName and uid are not copied.
        /// </summary>
        public FollowerInfo ToInfo() {
            return new FollowerInfo {
                id = id,
                code = code,
                name = name,
                alias = alias,
                index = sortOrder,
                price = Constant.UnKnowePrice,
                priceAbove = priceAbove,
                market=market,
                priceBelow = priceBelow,
                percentAbove = percentAbove,
                percentBelow = percentBelow
            };

        }
    }
}
