/*
 * Holds version-check fields as strings, carried in SystemInitResult.Version.
 */
using System;

namespace BraroVel {
    public class CsVersion {
        public String code { get; set; }

        public String state { get; set; }

        public String content { get; set; }

        public String time { get; set; }
    }
}
