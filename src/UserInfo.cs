/*
 * Holds the user record: config text, promotion id, points, and membership level, status and
 * expiry.
 */
using System;

namespace BraroVel
{
    public class UserInfo
    {
        public string cfgContent { get; set; }

        public String promotionUid { get; set; }

        public Double points { get; set; }

        public Double subPoints { get; set; }

        public Int32 membershipLevel { get; set; }

        public Int32 membershipStatus { get; set; }

        public String membershipExpire { get; set; }

    }
}
