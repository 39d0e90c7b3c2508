using System;
using System.Collections.Generic;
using System.Linq;
using BraroVel.Common;

namespace BraroVel.Common
{
    /// <summary>
    /// 股票信息工厂
    /// </summary>
    public partial class StockInfoData
    {
        private Dictionary<string, StockInfo> data;


        /// <summary>
        /// 查询信息
        /// </summary>
        /// <param name="key">查询的关键词</param>
        public List<StockInfo> Query(string key)
        {
            List<StockInfo> rtn = new List<StockInfo>();
            ensure();
            foreach (KeyValuePair<string, StockInfo> item in data)
            {
                // Substring match, case-sensitive under ordinal rules; an empty key matches every
                // entry, and a null key throws ArgumentNullException.
                if (item.Key.Contains(key))
                {
                    rtn.Add(item.Value);
                }
            }
            return rtn;
        }

        /// <summary>
        /// 保证可用
        /// </summary>
        private void ensure()
        {
            if (data == null)
            {
                // The dictionary is assigned before loading, so a load that throws leaves it
                // non-null and later calls skip loading.
                data = new Dictionary<string, StockInfo>();
                loadLocalData();
                loadRemoteData();
            }
        }

        /// <summary>
        /// Empty: only local data is loaded.
        /// </summary>
        private void loadRemoteData()
        {
        }
    }
}
