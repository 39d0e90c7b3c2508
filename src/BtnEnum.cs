/*
 * Declares two enumerations: one for the window control buttons, and one for the display states
 * such as list or minimized.
 */
namespace BraroVel
{
    public enum BtnEnums
    {
        /// <summary>按钮关闭</summary>
        BTN_CLOSE,
        /// <summary>按钮最小化</summary>
        BTN_MIN,
        /// <summary>按钮最大化</summary>
        BTN_MAX
    }

    public enum StateEnum
    {
        /// <summary>列表状态</summary>
        LIST,
        /// <summary>最小化状态</summary>
        MIN,
        TASK
    }
}
