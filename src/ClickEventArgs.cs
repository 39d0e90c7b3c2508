/*
 * Carries a name and an untyped argument object as one value, set directly or through the
 * two-argument constructor.
 */
using System;
using System.Runtime.CompilerServices;

namespace BraroVel {
    public class ClickEventArgs {
        public String Name { get; set; }
        public Object Args { get; set; }

        public ClickEventArgs() { }

        public ClickEventArgs(String name, Object args) {
            Name = name;
            Args = args;
        }
    }
}
