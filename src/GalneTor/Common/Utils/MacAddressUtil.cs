using System.Linq;
using System.Net.NetworkInformation;

namespace GalneTor.Common.Utils {
    public class MacAddressUtil {
        /// <summary>
        /// 第一块工作中的非回环网卡的 MAC 地址，形如 AA-BB-CC-DD-EE-FF；没有时为空字符串
        /// </summary>
        public static string getMac() {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
            if (nic == null) {
                return string.Empty;
            }
            return string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
