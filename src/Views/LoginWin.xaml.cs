/*
 * Runs a sign-in through an embedded browser and reports the outcome to the owner. On load it
 * builds a one-off state token and opens the authorization page for it. Once a page whose address
 * contains "png" finishes loading, a BackgroundWorker requests the token with the same state. The
 * result text decides the LoginComplated arguments, and the window then collapses.
 */
using GalneTor.Common.Helpers;
using GalneTor.Common.Utils;
using log4net;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows;

namespace BraroVel.Views
{
    /// <summary>
    /// 登陆窗口
    /// </summary>
    public partial class LoginWin : Window
    {
        /// <summary>
        /// Format pc_&lt;MAC without dashes&gt;_&lt;10 random chars&gt;; the same value goes into
        /// the page URL and the token request, which ties the two together.
        /// </summary>
        private string state;
        public delegate void LoginComplatedHandler(bool state, string msg);
        public event LoginComplatedHandler LoginComplated;
        private BackgroundWorker _bgWorker;
        public LoginWin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _bgWorker = new BackgroundWorker();
            _bgWorker.DoWork -= _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
            Topmost = true;
            var mac = MacAddressUtil.getMac().Replace("-", "");
            state = String.Format("pc_{0}_{1}",mac,RandomHelper.RandomString(10,true));
            // Removing before adding keeps a single handler if Loaded fires again.
            wb.LoadCompleted -= Wb_LoadCompleted;
            wb.LoadCompleted += Wb_LoadCompleted;
            wb.Navigate(string.Format(APIConstant.BaseURL + "/mars-auth/oauth/render/WECHAT_OPEN/{0}",state));
        }

        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            // A null result or any text containing "error" counts as failure; JSON is parsed only
            // when non-null, so a null result reports a null message.
            if (e.Result == null || e.Result.ToString().Contains("error")){
                //获取失败
                Error error = e.Result == null ? null : JsonConvert.DeserializeObject<Error>(e.Result.ToString());
                LoginComplated?.Invoke(false, error?.error_description);
            }
            else
            {
                //获取成功
                if (e.Result.ToString().Contains("first")) { 
                    // Shown only when the success text contains "first", before the success event
                    // is raised.
                    MessageBox.Show("已获得1个月会员资格，开始体验吧！", "获取会员成功！");
                }
                LoginComplated?.Invoke(true, "");
            }
            // Collapsed on both paths, whether sign-in succeeded or failed.
            this.Visibility = Visibility.Collapsed;
        }

        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; whatever getTokenWx returns becomes e.Result for the
            // completion handler.
            e.Result = DataUtil.getTokenWx(state);
        }

        private void Wb_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The first completed load reveals the browser and the notice label.
            if (wb.Visibility == Visibility.Hidden) { 
                wb.Visibility = Visibility.Visible;
                lb_notice.Visibility = Visibility.Visible;
            }
            // A load whose URI contains "png" hides the notice and starts the token request.
            if (e.Uri != null && e.Uri.ToString().Contains("png")) {
                lb_notice.Visibility = Visibility.Hidden;
                _bgWorker.RunWorkerAsync();
            }
        }
    }
}
