/*
 * Implements a popup color picker. A hue thumb and a saturation/brightness thumb build an HSB
 * color, while the R, G, B, A and hex text boxes let the user type a color directly. Each input
 * path sets SelectColor, which raises PropertyChanged. The thumb handlers also call ColorChange to
 * rewrite the text boxes. Clicking btn opens the popup, starts from the button's background color,
 * and places both thumbs from its HSB values.
 */
using BraroVel.GalneTor.Common.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraroVel.Views
{
    /// <summary>
    /// ColorPicker.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// H is in degrees 0–360; S and B are fractions 0–1 kept between thumb moves, so each thumb
        /// changes only its own components.
        /// </summary>
        private double H; //色相

        private double S = 1, B = 1;

        SolidColorBrush _SelectColor = Brushes.Transparent;
        public ColorPicker()
        {
            InitializeComponent();

        }
        private void ThumbPro_ValueChanged(double xpercent, double ypercent) //S-freate B-hight
        { 
            // Vertical position maps to hue, e.g. ypercent 0.5 gives 180 degrees.
            H = 360 * ypercent;

            // The preview shows the pure hue at full saturation and brightness; the selected color
            // uses the current S and B instead.
            var hsbaColor = new HsbaColor(H, 1, 1, 1);
            viewSelectColor.Fill = hsbaColor.SolidColorBrush;

            hsbaColor = new HsbaColor(H, S, B, 1);

            SelectColor = hsbaColor.SolidColorBrush;

            ColorChange(hsbaColor.RgbaColor);
        }
        private void ThumbPro_ValueChanged_1(double xpercent, double ypercent)  //S-freate B-hight
        { 
            S = xpercent;
            // Brightness is inverted so the top of the square is brightest, e.g. ypercent 0.25
            // gives B 0.75.
            B = 1 - ypercent; //下上

            var hsbaColor = new HsbaColor(H, S, B, 1);

            SelectColor = hsbaColor.SolidColorBrush;

            ColorChange(hsbaColor.RgbaColor);
        }
        public SolidColorBrush SelectColor
        {
            get { return _SelectColor; }
            set { _SelectColor = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectColor))); }
        }

        #region 绑定

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Last accepted channel values, written back into a text box that holds invalid input; _B
        /// avoids clashing with the brightness field B.
        /// </summary>
        private int R = 255;
        private int G = 255;
        private int _B = 255;
        private int A = 255;
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            var text = textbox.Text;

            // All four boxes are checked whatever the sender; only the first invalid one is reset,
            // and the color changes only when every box parses within 0–255.
            if (!int.TryParse(TextR.Text, out var result) || result > 255 || result < 0)
            {
                TextR.Text = R.ToString();
                return;
            }

            if (!int.TryParse(TextG.Text, out var result2) || result2 > 255 || result2 < 0)
            {
                TextG.Text = G.ToString();
                return;
            }

            if (!int.TryParse(TextB.Text, out var result3) || result3 > 255 || result3 < 0)
            {
                TextB.Text = _B.ToString();
                return;
            }

            if (!int.TryParse(TextA.Text, out var result4) || result4 > 255 || result4 < 0)
            {
                TextA.Text = A.ToString();
                return;
            }

            R = result;
            G = result2;
            _B = result3;
            A = result4;

            var rgbaColor = new RgbaColor(R, G, _B, A);

            SelectColor = rgbaColor.SolidColorBrush;
            TextHex.Text = rgbaColor.HexString;
        }

        private void HexTextLostFocus(object sender, RoutedEventArgs e)
        {
            // Text boxes are refreshed from the parsed color.
            var rgbaColor = new RgbaColor(TextHex.Text);
            SelectColor = rgbaColor.SolidColorBrush;
            TextR.Text = rgbaColor.R.ToString();
            TextG.Text = rgbaColor.G.ToString();
            TextB.Text = rgbaColor.B.ToString();
            TextA.Text = rgbaColor.A.ToString();
        }
        private void ColorChange(RgbaColor color)
        {
            TextR.Text = color.R.ToString();
            TextG.Text = color.G.ToString();
            TextB.Text = color.B.ToString();
            TextA.Text = color.A.ToString();
            TextHex.Text = color.HexString;
        }
        #endregion

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            pop.IsOpen = true;
            SelectColor = btn.Background as System.Windows.Media.SolidColorBrush;
            var rgbaColor = new RgbaColor(SelectColor);

            ColorChange(rgbaColor);

            // These values are the inverse of the thumb handlers' mappings, e.g. hue 90 gives
            // 0.25, and brightness 0.8 gives y 0.2.
            var S = rgbaColor.HsbaColor.S;
            var B = 1 - rgbaColor.HsbaColor.B;
            var H = rgbaColor.HsbaColor.H / 360;


            // The hue thumb uses only its vertical position, so x is fixed at 1.
            thumbH.SetTopLeftByPercent(1, H);

            thumbSB.SetTopLeftByPercent(S, B);
        }
    }
}
