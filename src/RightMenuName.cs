/*
 * Holds the display texts for context-menu commands as static strings: delete, rename, move up,
 * move down, move to top, move to bottom and alert settings.
 */
using System;

namespace BraroVel {
    public class RightMenuName {
        public RightMenuName() { }
        public static String Del = "删除";
        public static String Rename = "重命名";
        public static String Up = "上移";
        public static String Down = "下移";
        public static String Top = "置顶";
        public static String Bottom = "置底";
        public static String Alert = "提醒设置";
    }
}
