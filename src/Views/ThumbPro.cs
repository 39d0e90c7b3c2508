/*
 * Both dragging and SetTopLeftByPercent go through MoveTo. MoveTo clamps the position to the room
 * left when the thumb's size is taken from its parent's, which must be a FrameworkElement. It then
 * sets the Canvas attached properties and raises ValueChanged with the fractions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BraroVel.Views
{
    /// <summary>
    /// 可在所在 Canvas 内拖动的滑块，以可移动范围的比例（0–1）报告位置
    /// </summary>
    public class ThumbPro : Thumb
    {
        public delegate void ValueChangedHandler(double xpercent, double ypercent);
        public event ValueChangedHandler ValueChanged;

        public ThumbPro()
        {
            // Drag changes are relative, so they are added to the current position, with an unset
            // Canvas.Left or Canvas.Top counted as 0.
            DragDelta += (s, e) => MoveTo(Left() + e.HorizontalChange, Top() + e.VerticalChange);
        }

        public void SetTopLeftByPercent(double x, double y)
        {
            MoveTo(x * RoomX(), y * RoomY());
        }

        private void MoveTo(double left, double top)
        {
            left = Clamp(left, RoomX());
            top = Clamp(top, RoomY());
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
            // With parent width 200 and thumb width 20 the room is 180, so left 90 reports 0.5. A
            // room of 0 or less reports 0 instead of dividing by it.
            ValueChanged?.Invoke(RoomX() > 0 ? left / RoomX() : 0, RoomY() > 0 ? top / RoomY() : 0);
        }

        private double Left()
        {
            double left = Canvas.GetLeft(this);
            return double.IsNaN(left) ? 0 : left;
        }

        private double Top()
        {
            double top = Canvas.GetTop(this);
            return double.IsNaN(top) ? 0 : top;
        }

        private double RoomX()
        {
            return Size((FrameworkElement)Parent, true) - Size(this, true);
        }

        private double RoomY()
        {
            return Size((FrameworkElement)Parent, false) - Size(this, false);
        }

        /// <summary>
        /// 设定的尺寸优先：弹出框刚打开时尚未布局
        /// </summary>
        private static double Size(FrameworkElement element, bool width)
        {
            double size = width ? element.Width : element.Height;
            return double.IsNaN(size) ? (width ? element.ActualWidth : element.ActualHeight) : size;
        }

        private static double Clamp(double value, double max)
        {
            return value < 0 ? 0 : value > max ? max : value;
        }
    }
}
