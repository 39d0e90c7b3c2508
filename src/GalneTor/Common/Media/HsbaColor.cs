using System;
using System.Windows.Media;

namespace BraroVel.GalneTor.Common.Media {
    /// <summary>
    /// HSBA 颜色：H 0–360，S、B、A 0–1
    /// </summary>
    public class HsbaColor {
        public double H { get; set; }
        public double S { get; set; }
        public double B { get; set; }
        public double A { get; set; }

        public HsbaColor(double h, double s, double b, double a) {
            H = h;
            S = s;
            B = b;
            A = a;
        }

        public SolidColorBrush SolidColorBrush {
            get { return RgbaColor.SolidColorBrush; }
        }

        public RgbaColor RgbaColor {
            get {
                double h = (H % 360 + 360) % 360 / 60;
                double c = B * S;
                double x = c * (1 - Math.Abs(h % 2 - 1));
                double m = B - c;
                double r = 0, g = 0, b = 0;
                switch ((int)h) {
                    case 0: r = c; g = x; break;
                    case 1: r = x; g = c; break;
                    case 2: g = c; b = x; break;
                    case 3: g = x; b = c; break;
                    case 4: r = x; b = c; break;
                    default: r = c; b = x; break;
                }
                return new RgbaColor(ToByte(r + m), ToByte(g + m), ToByte(b + m), ToByte(A));
            }
        }

        private static int ToByte(double v) {
            return (int)Math.Round(v * 255);
        }
    }
}
