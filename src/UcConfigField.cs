/*
 * Defines the short keys under which UcConfigCache stores each display setting.
 */
using System;

namespace BraroVel {
    public class UcConfigField {
        public UcConfigField() { }

        public static String MinField = "MField";
        public static String MinRow = "MRow";

        public static String MinAni = "MAni";


        public static String LISTField = "LField";


        public static String UpColor = "UpC";
        public static String DownColor = "DownC";
    }
}
