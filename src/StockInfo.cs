using System;

namespace BraroVel {
    public class StockInfo {
        public String code { get; set; }

        public String name { get; set; }

        /// <summary>
        /// 市场：sh 或 sz
        /// </summary>
        public String market { get; set; }
    }
}
