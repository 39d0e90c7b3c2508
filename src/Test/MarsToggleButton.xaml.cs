/*
 * A user control whose code only sets initial states, ToggleButton off and ToggleButton2 on; its
 * checked and unchecked handlers are empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Test
{
    /// <summary>
    /// MarsToggleButton.xaml 的交互逻辑
    /// </summary>
    public partial class MarsToggleButton : UserControl
    {
        public MarsToggleButton()
        {
            InitializeComponent();
            ToggleButton.IsChecked = false;
            ToggleButton2.IsChecked = true;
        }
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // 这里的代码会在开关被打开时执行
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // 这里的代码会在开关被关闭时执行
        }
    }
}
