/*
 * Lazily builds a dictionary of stock records from a comma-separated file beside the executable,
 * keyed by market plus code, and answers substring searches over those keys. The first Query
 * triggers the load, and later calls reuse the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraroVel.Common;

namespace BraroVel.Common
{
    /// <summary>
    /// 股票信息工厂
    /// </summary>
    public partial class StockInfoData
    {
        /// <summary>
        /// Null until first use; ensure fills it once.
        /// </summary>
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
                // Matching is case-sensitive and checks only the key, never the name.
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
                // Assigned before loading, so a load that throws leaves a non-null, partly filled
                // dictionary that is never reloaded.
                data = new Dictionary<string, StockInfo>();
                loadLocalData();
                loadRemoteData();
            }
        }

        /// <summary>
        /// 读取随程序发布的股票列表（每行：代码,名称,市场），以市场加代码为键
        /// </summary>
        private void loadLocalData()
        {
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stocks.txt")))
            {
                string[] fields = line.Split(',');
                // Lines without exactly three fields are skipped, and a later line with the same
                // key overwrites an earlier one.
                if (fields.Length == 3)
                {
                    // For example, the line "600000,X,SH" gives the key "SH600000", which a query
                    // for "600" matches.
                    data[fields[2] + fields[0]] = new StockInfo { code = fields[0], name = fields[1], market = fields[2] };
                }
            }
        }

        private void loadRemoteData()
        {
        }
    }
}
