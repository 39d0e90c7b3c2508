/*
 * Code-behind that only loads its XAML-defined components when the user control is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// MinPageSt.xaml 的交互逻辑
    /// </summary>
    public partial class MinPageSt : UserControl
    {
        public MinPageSt()
        {
            InitializeComponent();
        }
        private void cb_Checked(object sender, RoutedEventArgs e)
        {

        }


    }
}
