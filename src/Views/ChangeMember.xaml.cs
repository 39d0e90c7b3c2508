/*
 * Runs a topmost singleton window where the user converts points into whole months of membership.
 * ShowWindow stores the points in static fields and computes how many months they can buy.
 * Window_Loaded shows those values, and the increment and decrement buttons move Value between 0
 * and that month count. The convert button runs DataUtil.point2Member on a background thread, and
 * HandleDataResult then shows a message based on the result code. On code 200, HandleDataResult
 * also deducts the spent points and raises ChangeMemberComplated. Closing the window cancels
 * pending work and clears the cached instance.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BraroVel.GalneTor.Common.Media;

namespace BraroVel.Views
{
    /// <summary>
    /// ChangeMember.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeMember : Window, INotifyPropertyChanged
    {
        // 定义 Value 依赖属性
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(ChangeMember),
                new PropertyMetadata(0, OnValueChanged));
        /// <summary>
        /// Static so the static ShowWindow can set them before Instance is created or shown;
        /// Window_Loaded and HandleDataResult read them.
        /// </summary>
        private static double _points;
        private static int _month;

        // 取消令牌源
        private System.Threading.CancellationTokenSource _cts;
        /// <summary>
        /// Set while a conversion is running; both btn_vip_Click and LoadPointsDataAsync return
        /// early when it is true.
        /// </summary>
        private bool _isLoading;
        private bool _isDisposed = false;
        public delegate void ChangeMemberComplatedHandler(double subPoint);
        /// <summary>
        /// Static, so subscribers stay attached across window instances; the argument is the points
        /// consumed, or 0 when the window is closed through btn_colse.
        /// </summary>
        public static event ChangeMemberComplatedHandler ChangeMemberComplated;
        private static ChangeMember _instance;
        public static ChangeMember Instance
        {
            get
            {
                // A new window is built when none is cached or the cached one is not loaded.
                if (_instance == null || !_instance.IsLoaded)
                {
                    _instance = new ChangeMember();
                }

                return _instance;
            }
        }
        public ChangeMember()
        {
            InitializeComponent();
            // 防止主窗口失去焦点或被其他窗口遮盖
            Topmost = true;
            this.DataContext = this;
            this.Closed += ChangeMember_Closed;
        }
        public static void ShowWindow(double points)
        {
            _points = points;
            // Partial months are dropped, e.g. points worth 2.5 times POINT_2_VIP give 2.
            _month = (int)Math.Floor(_points / Constant.POINT_2_VIP);
            Instance.Show();
            // Restoring the state and activating brings a minimized or hidden window back to the
            // front.
            Instance.WindowState = WindowState.Normal;
            Instance.Activate();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txt_month.Text = _month.ToString();
            this.txt_points.Text = _points.ToString();
        }

        // 异步加载数据
        private async System.Threading.Tasks.Task LoadPointsDataAsync(int count)
        {

            if (_isLoading)
                return;

            try
            {
                // 防重复提交锁
                _isLoading = true;

                // 取消之前的操作（如果有）
                _cts?.Cancel();
                _cts?.Dispose();
                // Task.Run checks this token only before the delegate starts; point2Member itself
                // never receives it.
                _cts = new System.Threading.CancellationTokenSource();

                // 使用 Task.Run 包装同步调用（不阻塞 UI 线程）
                int result = await System.Threading.Tasks.Task.Run(() =>
                {
                    // 这里执行耗时操作
                    string rst = string.Empty;
                    // The out message is discarded; only the integer code is passed on.
                    return DataUtil.point2Member(count, out rst);
                }, _cts.Token);

                // 处理结果
                HandleDataResult(result);

            }
            catch (System.OperationCanceledException)
            {
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"加载积分数据失败：{ex.Message}", "错误",
                               MessageBoxButton.OK, MessageBoxImage.Error);

            }
            finally
            {
                // Cleared in finally so a new conversion is allowed after success, failure or
                // cancellation.
                _isLoading = false;
            }
        }

        // 处理结果
        private void HandleDataResult(int result)
        {
            this.tb_msg.Foreground = Brushes.Red;
            //解锁可提交
            btn_vip.IsEnabled = true;
            btn_close.Visibility = Visibility.Visible;

            if (result == 200)
            {
                // Subscribers get the points spent, e.g. Value 2 reports 2 × POINT_2_VIP, before
                // the local totals change.
                ChangeMemberComplated?.Invoke(Value * Constant.POINT_2_VIP);
                this.tb_msg.Text = "会员兑换成功，请关闭系统重新登录！";

                // The local balance and affordable months are recomputed, and Value resets to 0 so
                // the user starts a new selection from zero.
                _points -= Value * Constant.POINT_2_VIP;
                this.txt_points.Text = _points.ToString();
                _month = (int)Math.Floor(_points / Constant.POINT_2_VIP);
                this.txt_month.Text = _month.ToString();
                Value = 0;


            }
            else if (result == 300)
            {
                this.tb_msg.Text = "积分不够！";
            }
            else
            {
                this.tb_msg.Text = "兑换失败！";
            }
        }
        private void ChangeMember_Closed(object sender, EventArgs e)
        {
            Dispose();
            // Clearing the cache makes the next Instance access build a fresh window.
            _instance = null;
        }
        // 窗口卸载时清理资源
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }
        public void Dispose()
        {
            // Both Closed and Unloaded call this, so the flag makes the second call do nothing.
            if (_isDisposed) return;

            try
            {
                // 取消后台任务
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }
            }
            catch (Exception)
            {
                // 忽略释放异常
            }
            finally
            {
                _isDisposed = true;
            }

        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btn_colse_Click(object sender, RoutedEventArgs e)
        {
            ChangeMemberComplated?.Invoke(0);
            this.Close();

        }
        public event PropertyChangedEventHandler PropertyChanged;

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChangeMember)d).OnPropertyChanged(nameof(Value));
        }

        // 增加按钮点击事件
        private void BtnIncrement_Click(object sender, RoutedEventArgs e)
        {
            // Value cannot exceed the months the current points can buy.
            if (Value == _month) { return; }
            Value++;
            // Conversion is only possible with at least one month selected.
            this.btn_vip.IsEnabled = Value > 0;
        }
        private void BtnDecrement_Click(object sender, RoutedEventArgs e)
        {
            if (Value == 0) { return; }
            Value--;
            this.btn_vip.IsEnabled = Value > 0;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private async void btn_vip_Click(object sender, RoutedEventArgs e)
        {
            if (_isLoading)
                return;
            // Disabled before the await so a second click cannot start another conversion.
            this.btn_vip.IsEnabled = false;
            await LoadPointsDataAsync(this.Value);
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
