using System;

namespace BraroVel {
    public class NoticeInfo {
        public String title { get; set; }

        public String content { get; set; }

        public String link { get; set; }
    }
}
