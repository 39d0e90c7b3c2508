using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// set title
        /// </summary>
        /// <param name="txt"></param>
        public void SetText(string txt) {

            // A null or empty text falls back to the default "加载中".
            this.lb_txt.Content = string.IsNullOrEmpty(txt) ? "加载中" : txt;
        }
    }
}
