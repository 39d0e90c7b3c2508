/*
 * Bundles a start-up result code with the followed stocks, a notice and version information.
 */
using System;
using System.Collections.Generic;

namespace BraroVel {
    public class SystemInitResult {
        public SystemInitResult() {

        }

        public SystemInitResult(Int32 code) {
            Code = code;
        }

        /// <summary>
        /// Each longer constructor chains to the shorter one, so Code is set first; Version has no
        /// constructor parameter and stays null until assigned.
        /// </summary>
        public SystemInitResult(Int32 code, List<FollowerInfo> followerInfos) : this(code) {
            this.FollowerInfos = followerInfos;
        }

        public SystemInitResult(Int32 code, List<FollowerInfo> followerInfos, NoticeInfo notice) : this(code, followerInfos) {
            this.Notice = notice;
        }

        public Int32 Code { get; set; }
        public List<FollowerInfo> FollowerInfos { get; set; }
        public NoticeInfo Notice { get; set; }
        public CsVersion Version { get; set; }
    }
}
