/*
 * Carries an error code and its description, both as strings.
 */
using System;

namespace BraroVel {
    public class Error {
        public String error_code { get; set; }
        public String error_description { get; set; }
    }
}
