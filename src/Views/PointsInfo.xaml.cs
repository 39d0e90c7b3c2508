/*
 * Shows the user's point balance, spent points and point history, loading them off the UI thread
 * when the control loads. Loaded joins the static ChangeMember completion event and starts
 * LoadPointsDataAsync, which runs the query inside Task.Run and hands the result to
 * HandleDataResult back on the UI thread. The _isLoading flag and a fresh CancellationTokenSource
 * per load allow one load at a time, and Unloaded cancels it through Dispose. After a membership
 * exchange, the completion event moves the spent amount from the balance text into the spent text.
 */
using log4net;
using log4net.Repository;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// Interaction logic for PointsInfo.xaml
    /// </summary>
    public partial class PointsInfo : UserControl, IDisposable
    {
        private readonly UcTable _table = new UcTable();

        #region 业务
        private CancellationTokenSource _cts;
        private bool _isLoading; // 防止重复加载
        private const int TableGridRow = 3;


        /// <summary>
        /// 构造函数
        /// </summary>
        public PointsInfo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 异步加载数据（核心）
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription when the control loads again, so
            // one completed exchange is not applied twice.
            ChangeMember.ChangeMemberComplated -= _ChangeMember_ChangeMemberComplated;
            ChangeMember.ChangeMemberComplated += _ChangeMember_ChangeMemberComplated;
            // 防止重复加载
            if (_isLoading)
                return;

            await LoadPointsDataAsync();

        }

        /// <summary>
        /// 加载积分数据（异步 + 支持取消）
        /// </summary>
        private async Task LoadPointsDataAsync()
        {
            if (_isLoading) return;

            try
            {
                _isLoading = true;

                // 初始化取消令牌
                _cts?.Cancel();
                _cts?.Dispose();
                // The token stops the work only if it is cancelled before Task.Run starts it. In
                // that case the await throws OperationCanceledException, which is ignored below.
                _cts = new CancellationTokenSource();

                // 异步加载数据（推荐使用Task.Run）
                var res = await Task.Run(() =>
                {
                    var msg = string.Empty;
                    // The query runs on a pool thread with the literal argument 1. Its out message
                    // comes back inside the PointListResult, because the await resumes on the UI
                    // thread, where HandleDataResult can touch controls.
                    var list = DataUtil.queryPointList(1, out msg);
                    return new PointListResult
                    {
                        Data = list,
                        Message = msg
                    };
                }, _cts.Token);

                // 主线程处理UI更新
                HandleDataResult(res);
            }
            catch (OperationCanceledException)
            {
                // 加载被取消，忽略
            }
            catch (Exception ex)
            {
                MessageBox.Show($"加载积分数据失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The reset is in finally, so a failed or cancelled load never blocks the next
                // one.
                _isLoading = false;
            }
        }

        /// <summary>
        /// 处理数据结果（主线程）
        /// </summary>
        private void HandleDataResult(PointListResult result)
        {
            // 数据为空处理
            if (result?.Data == null)
            {
                // With no data, the message is shown only when it is non-empty, and the earlier
                // figures and table stay on screen.
                if (!string.IsNullOrEmpty(result?.Message))
                    MessageBox.Show(result.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            //积分信息
            txt_subPoints.Text = result.Data.subPoints.ToString();
            txt_points.Text =  result.Data.points.ToString();
            // Both buttons depend on the balance: for example, 7 points disables the cash button
            // (7 < 10) but enables the membership button (7 >= 5).
            btn_cash.IsEnabled = result.Data.points >= 10;
            btn_vip.IsEnabled = result.Data.points >= 5;

            // 数据列表处理
            var resultList = result.Data.detail ?? new List<PointsRecordVO>();
            bool hasData = resultList.Count > 0;

            // 控制区域显示
            dpData.Visibility = hasData ? Visibility.Visible : Visibility.Hidden;
            txNoData.Visibility = hasData ? Visibility.Hidden : Visibility.Visible;

            // 无数据则退出
            if (!hasData)
                return;

            // 渲染表格
            var titles = new List<UcTableTitle>
            {
                new UcTableTitle("日期", 0),
                new UcTableTitle("积分", 0),
                new UcTableTitle("兑换类型", 0),
                new UcTableTitle("兑换状态", 0)
            };

            var contentGrid = _table.CreateDynamicTable(getList(resultList), titles, 500);
            // The new grid is set to row 3 before it replaces the scroll viewer's content.
            contentGrid.SetValue(Grid.RowProperty, TableGridRow);
            scViewer.Content = contentGrid;
        }

        private List<PointTableField> getList(List<PointsRecordVO> vos)
        {
            List<PointTableField> list = new List<PointTableField>();
            if (vos == null || vos.Count == 0)
            {
                return list;
            }

            foreach (var item in vos)
            {
                PointTableField p = new PointTableField();
                p.First = item.date;
                p.Second = item.points ;
                p.Third = item.changeType;
                // Every row shows the same fixed status text; no per-record status is read.
                p.Fourth= "成功";
                list.Add(p);
            }
            return list;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading cancels a pending load and leaves the static event, which Loaded joins
            // again. A later Loaded still works because each load creates a fresh source.
            ChangeMember.ChangeMemberComplated -= _ChangeMember_ChangeMemberComplated;
            Dispose();
        }

     

        #endregion


        #region 资源释放
        private bool _isDisposed = false;

        /// <summary>
        /// 实现IDisposable释放资源
        /// </summary>
        public void Dispose()
        {
            // Once disposed, later calls return at once and leave the token source alone.
            if (_isDisposed)
                return;

            try
            {
                // 取消异步任务
                _cts?.Cancel();
                _cts?.Dispose();
                _cts = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set in finally, so the control counts as disposed even if cancelling throws.
                _isDisposed = true;
            }
        }
        #endregion

        #region 内部类

        /// <summary>
        /// 数据结果封装
        /// </summary>
        private class PointListResult
        {
            public PointList Data { get; set; }
            public string Message { get; set; }
        }

        #endregion

        private void btn_cash_Click(object sender, RoutedEventArgs e)
        {
            Link.ShowWindow("联系客服-兑换现金");
        }

        private void btn_vip_Click(object sender, RoutedEventArgs e)
        {
            double points = 0;
            // If the balance text does not parse, points stays 0, and the exchange window receives
            // 0.
            double.TryParse(txt_points.Text , out points);
            ChangeMember.ShowWindow(points);
        }

        private void _ChangeMember_ChangeMemberComplated(double subPoint)
        {
            // Moves the exchanged amount between the two displays: with 3 spent, 12 in the balance
            // and subPoint 5, they become 8 and 7. Both texts must hold numbers for double.Parse.
            txt_subPoints.Text = (double.Parse( txt_subPoints.Text) + subPoint).ToString();
            txt_points.Text = (double.Parse(txt_points.Text) - subPoint).ToString();
        }
    }

}
