/*
 * Validates a phone number by matching a value's text against an anchored regular expression,
 * returning false for null.
 */
using System.Text.RegularExpressions;

namespace BraroVel.Common
{
    public class StrUtil
    {
        /**
        * 手机号验证
        */
        static string tel_phone_pattern = "^1[3-9]\\d{9}$";
 
        public static bool IsTelPhone(object obj)
        {
            if (obj == null)
            {
                return false;

            }
            // Needs exactly 11 digits: 1, then 3 to 9, then nine more; 13912345678 matches,
            // 12912345678 fails.
            return Regex.IsMatch(obj.ToString(), tel_phone_pattern);
        }
    }
}
