/*
 * Provides one shared, always-on-top window that shows an optional title and is hidden rather than
 * destroyed when it closes. Showing it sets ForceTopMost.NeedTopMost to false. Closing it from the
 * button or the system sets the flag back to true and raises WinClosed. The same instance is
 * reused across each show and hide.
 */
using GalneTor.Common.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BraroVel.Views
{
    /// <summary>
    ///Link.xaml 的交互逻辑
    /// </summary>
    public partial class Link : Window
    {
        private static Link _instance;

        private static readonly object _lock = new object();

        public static Link Instance
        {
            get
            {
                // The lock ensures only one window is created if several threads read Instance
                // first.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new Link();
                    }
                }
                return _instance;
            }
        }

        public Link()
        {
            InitializeComponent();
            this.Topmost = true;
        }

        public delegate void WinClosedHandler();
        public event WinClosedHandler WinClosed;

        public static void ShowWindow(string title)
        {
            ForceTopMost.NeedTopMost = false;
            // A null or empty title keeps the previous title.
            if (!string.IsNullOrEmpty(title))
            {
                //此语句必须，否则报线程异常。
                Instance.Dispatcher.Invoke(new Action(() =>
                {
                    Instance.txt_title.Text = title;
                }));
            }

            Instance.Show();
            //最小化状态直接显示会在最上方
            Instance.WindowState = WindowState.Normal;
            Instance.Activate();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btn_colse_Click(object sender, RoutedEventArgs e)
        {
            // Listeners are notified before hiding; forced top-most comes back on as in OnClosing.
            ForceTopMost.NeedTopMost = true;
            WinClosed?.Invoke();
            this.Hide();
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            this.lb_home.Foreground = Brushes.Purple;
            System.Diagnostics.Process.Start(Constant.HomeUrl);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            ForceTopMost.NeedTopMost = true;
            // Cancelling keeps the window object alive so Instance can show it again, because a
            // WPF window that has truly closed cannot be reopened.
            e.Cancel = true;
            this.Hide();
            WinClosed?.Invoke();
        }
    }
}
