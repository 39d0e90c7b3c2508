/*
 * Shows the current user's id, membership and expiry from Constant when loaded, and starts a
 * background query for the user's info. The worker's handlers are re-wired detach-first on each
 * Loaded, and a run starts only when the worker is idle. Both membership buttons open the server's
 * pricing page, and a contact window opens if that fails.
 */
using GalneTor.Common.Http;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// UserInfos.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfos : UserControl
    {
        private System.ComponentModel.BackgroundWorker _bgWorker = new System.ComponentModel.BackgroundWorker();
        public UserInfos()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lb_uid.Content = Constant.uid.ToString();
            lb_vip.Content = Constant.vip ? "会员用户" : "普通用户";
            // Non-members see btn_vip and members see btn_vip_jf, so exactly one of the two is
            // visible.
            btn_vip.Visibility = Constant.vip ? Visibility.Collapsed : Visibility.Visible;
            btn_vip_jf.Visibility = Constant.vip ? Visibility.Visible : Visibility.Collapsed;
            lb_vip_exp.Content = Constant.vip ? Constant.vipExp : " -";
            _bgWorker.DoWork -= _bgWorker_DoWork;
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
            // Loaded can fire again while a query is still running, and RunWorkerAsync throws if
            // the worker is busy.
            if (!_bgWorker.IsBusy)
            {
                _bgWorker.RunWorkerAsync();
            }
        }

        private void _bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                // A non-null result must be a string array; any other type makes this cast throw.
                string[] infos = (string[])e.Result;
            }
        }

        private void _bgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = DataUtil.queryUserInfo();
        }

        private void btn_vip_jf_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from routing further up the tree.
            e.Handled = true;
            this.toVip();
        }
        private void btn_vip_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.toVip();
        }
        private void toVip()
        {
            try
            {
                // Any exception while opening the page falls back to the contact window below.
                Process.Start($"{Constant.ServerURL}/index.html#pricing");
            }
            catch (Exception)
            {
                Link.ShowWindow("联系客服");
            }
        }

    }
}
