using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using BraroVel.Views;
using GalneTor.Common.Utils;

namespace BraroVel {
    /// <summary>
    /// 主窗口：登录、初始化、公告与新版本、自选列表与迷你模式
    /// </summary>
    public partial class MainWindow : Window {
        private BackgroundWorker _bgWorker = new BackgroundWorker();

        /// <summary>
        /// 迷你模式在初始化之后才创建，以读取保存的行数配置
        /// </summary>
        private MinPage uc_MinPage;

        public MainWindow() {
            InitializeComponent();
            ForceTopMost.Start(this);

            uc_Login.LoginComplated += state => LoginComplated(state, null);
            uc_Login2.LoginComplated += state => LoginComplated(state, null);
            uc_NewVersion.Close += () => Close();
            uc_Notice.BtnClick += (name, infos) => ShowList(infos);
            uc_ListInfo.ToolBarNotice += ToolBarNotice;

            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
        }

        private void Show(UIElement element) {
            foreach (UIElement child in gd_content.Children) {
                child.Visibility = child == element ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region 登录与初始化
        private void btn_wx_Click(object sender, RoutedEventArgs e) {
            LoginWin loginWin = new LoginWin();
            loginWin.LoginComplated += LoginComplated;
            loginWin.Show();
        }

        private void LoginComplated(bool state, string msg) {
            tb_msg.Text = msg;
            if (!state || _bgWorker.IsBusy) {
                return;
            }
            Show(uc_Loading);
            _bgWorker.RunWorkerAsync();
        }

        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e) {
            string config;
            SystemInitResult res = DataUtil.init(out config);
            e.Result = new Tuple<SystemInitResult, string>(res, config);
        }

        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Show(sp_login);
                tb_msg.Text = e.Error.Message;
                return;
            }
            Tuple<SystemInitResult, string> result = (Tuple<SystemInitResult, string>)e.Result;
            SystemInitResult res = result.Item1;
            UcConfigCache.Serialization(result.Item2);

            Version newest, current;
            if (res.Version != null && Version.TryParse(res.Version.code, out newest)
                && Version.TryParse(Constant.Version, out current) && newest > current) {
                uc_NewVersion.SetVersion(res.Version);
                Show(uc_NewVersion);
            } else if (res.Notice != null) {
                uc_Notice.SetContent(res);
                Show(uc_Notice);
            } else {
                ShowList(res.FollowerInfos);
            }
        }
        #endregion

        #region 列表与迷你模式
        private void ShowList(List<FollowerInfo> infos) {
            uc_ListInfo.load(infos);
            Show(dp_list);
        }

        private void btn_query_Click(object sender, RoutedEventArgs e) {
            uc_ListInfo.QueryBtnClick();
        }

        private void btn_dashbord_Click(object sender, RoutedEventArgs e) {
            Dashbord.ShowWindow("个人信息");
        }

        private void btn_min_Click(object sender, RoutedEventArgs e) {
            if (uc_MinPage == null) {
                uc_MinPage = new MinPage();
                uc_MinPage.ToolBarNotice += ToolBarNotice;
                uc_MinPage.ChangeWidth += width => Width = width;
                uc_MinPage.BtnClick += MinPage_BtnClick;
                gd_content.Children.Add(uc_MinPage);
            }
            // 宽度由迷你模式决定
            SizeToContent = SizeToContent.Height;
            Show(uc_MinPage);
            uc_MinPage.Load(uc_ListInfo.uc_StockList.GetInfo(), uc_ListInfo.uc_StockList.PullRTDataInstance);
        }

        private void MinPage_BtnClick(string sender, ClickEventArgs args) {
            if (args.Name == BtnEnums.BTN_CLOSE.ToString()) {
                Close();
                return;
            }
            SizeToContent = SizeToContent.WidthAndHeight;
            Show(dp_list);
        }
        #endregion

        private void ToolBarNotice(string code, string title, string msg) {
            tb_msg.Text = title + "：" + msg;
        }
    }
}
