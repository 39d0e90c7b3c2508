/*
 * Fills a WPF membership panel from values held in Constant when it loads: counts and time limits
 * for members and non-members, the monthly price, and which plan is marked as current. Its button
 * opens the server's pricing page and, if that launch throws, opens a Link window instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// MembersInfo.xaml 的交互逻辑
    /// </summary>
    public partial class MembersInfo : UserControl
    {
        public MembersInfo()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tb_un_vip.Text = Constant.UN_VIP_COUNT + "支";
            tb_vip.Text = Constant.VIP_COUNT + "支";
            // Time values are divided by 1000 before display, so 5000 shows as 5秒.
            tb_un_vip_time.Text = (Constant.UN_VIP_TIME / 1000) +"秒";
            tb_vip_time.Text = (Constant.VIP_TIME / 1000) + "秒";
            lb_price.Content = Constant.PRICE_MONTH;
            // Constant.vip picks which current-plan label is shown; for members the button caption
            // also becomes 会员续费.
            if (Constant.vip)
            {
                txt_vip_current.Visibility = Visibility.Visible;
                txt_un_vip_current.Visibility = Visibility.Hidden;
                btn_vip.Content = "会员续费";
            }
            else
            {
                txt_un_vip_current.Visibility = this.Visibility;
                txt_vip_current.Visibility= Visibility.Hidden;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                var targetURL = string.Format("{0}/index.html#pricing", Constant.ServerURL);
                System.Diagnostics.Process.Start(targetURL);
            }
            catch (Exception)
            {
                // Any launch failure falls back to Link.ShowWindow, with the clicked button's
                // caption appended to the text passed in.
                var btn = sender as Button;
                Link.ShowWindow("联系客服-"+btn.Content);
            }
            
        }
    }
}
