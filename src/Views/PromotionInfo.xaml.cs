/*
 * Shows a user's referral points. On load, it queries the point list on a background thread and
 * then fills the person field, the total points and a detail table built by UcTable.
 * LoadPointsDataAsync and HandleDataResult run in sequence and share two fields: _isLoading blocks
 * overlapping loads, and _cts lets a pending load be cancelled. Unloading the control calls
 * Dispose, which cancels and releases _cts. A button opens the promotion page on the server and
 * falls back to a contact window when that fails.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Threading;
using System.Threading.Tasks;

namespace BraroVel.Views
{
    /// <summary>
    /// PromotionInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PromotionInfo : UserControl, IDisposable
    {
        /// <summary>
        /// Token source for the current load; it is replaced on each load and released by Dispose.
        /// </summary>
        private CancellationTokenSource _cts = null;
        /// <summary>
        /// Set while a load is running so that a repeated Loaded event does not start a second
        /// query.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Grid row in which the generated table element is placed.
        /// </summary>
        private const int TableGridRow = 3;
        private bool _isDisposed = false;
        /// <summary>
        /// A single table builder is reused for every refresh.
        /// </summary>
        private readonly UcTable _table = new UcTable();

        public PromotionInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, so the event
            // is skipped while a load is still running.
            if (_isLoading)
                return;

            await LoadPointsDataAsync();
        }

        /// <summary>
        /// 异步加载积分数据
        /// </summary>
        private async Task LoadPointsDataAsync()
        {
            if (_isLoading)
                return;

            try
            {
                _isLoading = true;

                // 取消之前的操作
                if (_cts != null)
                {
                    // Any earlier source is cancelled and released before a new one is created, so
                    // only one token is live at a time.
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }

                _cts = new CancellationTokenSource();

                // 在后台线程获取数据
                var result = await Task.Run(() =>
                {
                    string msg = string.Empty;
                    // The query is called with 0 and reports a message through msg; the data and
                    // the message travel back to the UI thread together in a PointListResult.
                    var data = DataUtil.queryPointList(0, out msg);
                    return new PointListResult
                    {
                        Data = data,
                        Message = msg
                    };
                }, _cts.Token);

                // 回到UI线程更新界面
                HandleDataResult(result);
            }
            catch (OperationCanceledException)
            {
                // 操作被取消，不需要处理
            }
            catch (Exception ex)
            {
                // Any other failure, from the query or from updating controls, is shown in a
                // message box instead of escaping the async void Loaded handler.
                MessageBox.Show($"加载积分数据失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Cleared on success, cancel or error alike, so a later Loaded can load again.
                _isLoading = false;
            }
        }

        /// <summary>
        /// 处理数据结果
        /// </summary>
        private void HandleDataResult(PointListResult result)
        {
            // A null result or null Data counts as no data. A non-empty message is shown;
            // otherwise nothing changes and the previous values stay on screen.
            if (result?.Data == null)
            {
                if (!string.IsNullOrEmpty(result?.Message))
                {
                    MessageBox.Show(result.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return;
            }

            // 更新基础信息
            txt_person.Text = result.Data.person.ToString();
            // Shows the sum of both point fields; for example, points 120 and subPoints 30 display
            // as 150.
            txt_points.Text = $"{result.Data.points + result.Data.subPoints}";

            // 更新表格数据
            bool hasData = (result.Data.detail?.Count ?? 0) > 0;
            
            // The table and the no-data text are mutually exclusive. A null detail list counts as
            // zero rows, so it shows the no-data text.
            dpData.Visibility = hasData ? Visibility.Visible : Visibility.Hidden;
            txNoData.Visibility = hasData ? Visibility.Hidden : Visibility.Visible;

            if (!hasData)
                return;

            // 创建表格
            List<UcTableTitle> list = new List<UcTableTitle>
            {
                new UcTableTitle("日期", 0),
                new UcTableTitle("积分", 0),
                new UcTableTitle("邀请对象编号", 0)
            };

            // The mapped rows fill the three titled columns in order: date, points and invitee id.
            FrameworkElement element = _table.CreateDynamicTable(getList(result.Data.detail), list, 500);
            // The row index is set before the element becomes the scroll viewer's content, which
            // replaces any table from a previous load.
            element.SetValue(Grid.RowProperty, TableGridRow);
            scViewer.Content = element;
        }

        private List<PointTableField> getList(List<PointsRecordVO> vos)
        {
            // Returns an empty list rather than null for null or empty input.
            List<PointTableField> list = new List<PointTableField>();

            if (vos == null || vos.Count == 0)
                return list;

            foreach (PointsRecordVO vo in vos)
            {
                PointTableField field = new PointTableField();
                // Fields are copied in the same order as the column titles; Fourth keeps its empty
                // default.
                field.First = vo.date;
                field.Second = vo.points;
                field.Third = vo.uid;
                list.Add(field);
            }

            return list;
        }

        /// <summary>
        /// 窗口卸载事件
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the visual tree cancels any pending load.
            Dispose();
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            // Once the control is disposed, further calls do nothing.
            if (_isDisposed)
                return;

            try
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }
            }
            catch (Exception)
            {
                // 忽略释放过程中的异常
            }
            finally
            {
                // The control is marked disposed even if cancelling throws.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// 打开推广页面，失败时打开联系客服窗口
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            try
            {
                // Opens the promotion page under Constant.ServerURL. If starting it throws, a
                // contact window opens with a title built from the clicked button's content.
                Process.Start($"{Constant.ServerURL}/promotion.html");
            }
            catch (Exception)
            {
                Button btn = sender as Button;
                Link.ShowWindow($"联系客服-{btn.Content}");
            }
        }

        /// <summary>
        /// 积分列表结果
        /// </summary>
        private class PointListResult
        {
            /// <summary>
            /// May be null; HandleDataResult then shows Message when it is non-empty.
            /// </summary>
            public PointList Data { get; set; }
            public string Message { get; set; }
        }
    }

    /// <summary>
    /// 表格字段定义
    /// </summary>
    public class PointTableField
    {
        /// <summary>
        /// Row model for the points table. Second holds the point value, and the string fields
        /// default to empty.
        /// </summary>
        public string First { get; set; } = "";
        public double Second { get; set; }
        public string Third { get; set; } = "";
        public string Fourth { get; set; } = "";
    }
}
