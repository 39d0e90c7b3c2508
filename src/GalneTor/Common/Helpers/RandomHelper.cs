using System;
using System.Text;

namespace GalneTor.Common.Helpers {
    public class RandomHelper {
        private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Digits = "0123456789";
        private static readonly Random random = new Random();

        /// <summary>
        /// 随机字符串：字母，useNumber 时加上数字
        /// </summary>
        public static string RandomString(int length, bool useNumber) {
            string chars = useNumber ? Letters + Digits : Letters;
            StringBuilder sb = new StringBuilder(length);
            lock (random) {
                for (int i = 0; i < length; i++) {
                    sb.Append(chars[random.Next(chars.Length)]);
                }
            }
            return sb.ToString();
        }
    }
}
