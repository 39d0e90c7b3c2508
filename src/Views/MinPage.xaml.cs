/*
 * Shows followed items as fixed-height rows that can scroll upward in a carousel, with a settings
 * popup and window dragging. Load wires the live data source and stores the list. RefreshDisplay
 * rebuilds one panel per item, splitting them into ShowList (inside the visible area) and
 * ReadyQueue (waiting below). A 3-second timer moves every shown row up one ItemHeight, recycles
 * rows leaving the top to the back of ReadyQueue and pulls queued rows in at the bottom. Live
 * updates rewrite row texts and colours, and settings go through UcConfigCache.
 */
using GalneTor.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BraroVel.GalneTor.Common.Media;

namespace BraroVel.Views
{
    /// <summary>
    /// MinPage.xaml 的交互逻辑
    /// </summary>
    public partial class MinPage : UserControl
    {
        /// <summary>
        /// Subscribed only on the first Load; later calls keep this source even if another is
        /// passed.
        /// </summary>
        private PullRTData _pullRTData;
        private bool _isLoaded;

        private List<FollowerInfo> _followerInfos;

        public event ToolBarNoticeHandler ToolBarNotice;
        public event ChangeWidthHandler ChangeWidth;
        public event ClickHandler BtnClick;

        private bool Display { get; set; }
        /// <summary>
        /// Codes that already alerted; nothing here removes them, so each code flashes and notifies
        /// at most once per instance.
        /// </summary>
        private readonly List<string> _alertCodes = new List<string>();
        /// <summary>
        /// Parsed at construction; int.Parse throws if the stored MinRow value is not an integer.
        /// </summary>
        private int _rowCount = int.Parse(UcConfigCache.GetValue(UcConfigField.MinRow));
        /// <summary>
        /// Four-character flag string; stays null until RefreshSettingUI reads a value at least
        /// four long, and RefreshDisplay does nothing while it is null or empty.
        /// </summary>
        private string _displayField;
        private readonly DispatcherTimer _scrollTimer = new DispatcherTimer();

        private bool popOpen;
        private bool needAnimating = false;
        /// <summary>
        /// Row pitch in pixels, used for the control height, row offsets, the visible-area height
        /// and the scroll step.
        /// </summary>
        private const double ItemHeight = 18d;
        /// <summary>
        /// Held for a whole scroll step so a tick arriving before all animations finish is skipped.
        /// </summary>
        private bool isAnimating = false;
        /// <summary>
        /// True while the pointer is over any row, which pauses the carousel.
        /// </summary>
        private bool mouseEnter = false;
        private double visibleAreaHeight;

        public MinPage()
        {
            InitializeComponent();
            InitializeTimer();
        }
        private void InitializeTimer()
        {
            _scrollTimer.Interval = TimeSpan.FromSeconds(3); // 动画间隔
            _scrollTimer.Tick += Timer_Tick;
        }


        public void Load(List<FollowerInfo> infos, PullRTData pullData)
        {
            if (infos == null)
            {
                throw new ArgumentNullException(nameof(infos), "关注信息列表不能为null");
            }

            if (!_isLoaded)
            {
                _pullRTData = pullData;
                _pullRTData.DataChanged += OnDataChanged;
                _isLoaded = true;
            }
            _followerInfos = infos;
            // Starting only when stopped keeps one running timer across reloads.
            if (!_scrollTimer.IsEnabled) {
                _scrollTimer.Start();
            }
            // 更新配置界面UI
            RefreshSettingUI();
            // Settings are refreshed first because that is where _displayField gets its value.
            RefreshDisplay(_displayField);
            // Non-VIP users get the carousel switched off and cannot change it or the row count.
            if (Constant.vip == false)
            {
                cb_lb.IsChecked = false;
                cb_lb.IsEnabled = false;
                tb_row_count.IsEnabled = false;
            }
        }
        private void RefreshDisplay(string field)
        {
            if (string.IsNullOrEmpty(field)) return;

            // The control shows exactly _rowCount rows, e.g. 3 rows give a height of 54.
            this.Height = ItemHeight * _rowCount; //定义组件高度
            double width = 0;

            sp_list.Children.Clear();
            ShowList.Clear();
            ReadyQueue.Clear();
            // One row of slack: with 3 rows visibleAreaHeight is 72, so items at Y 0, 18, 36, 54
            // and 72 start in ShowList and the sixth (Y 90) onward waits in ReadyQueue.
            setvisibleAreaHeight(_rowCount + 1); // 更新关注区域高度

            for (int i = 0; i < _followerInfos.Count; i++)
            {
                StackPanel itemPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical
                };

                itemPanel.MouseEnter += (s, e) => mouseEnter = true;
                itemPanel.MouseLeave += (s, e) => mouseEnter = false;

                // 创建显示项并记录关键文本控件
                StackPanel totalPanel = CreateItemPanel(_followerInfos[i], field, out double itemWidth);
                itemPanel.Children.Add(totalPanel);

                width = Math.Max(width, itemWidth);

                // 初始化动画Transform
                var transform = new TranslateTransform();
                itemPanel.RenderTransform = transform;

                // 设置初始位置与状态
                transform.Y = i * ItemHeight;
                // Each row's position lives in its TranslateTransform Y, which the carousel
                // animates; the <= test includes a row exactly on the bottom edge.
                if (transform.Y <= visibleAreaHeight)
                {
                    ShowList.Add(itemPanel);
                }
                else
                {
                    ReadyQueue.Enqueue(itemPanel);
                }
                sp_list.Children.Add(itemPanel);
            }

            ChangeWidth?.Invoke(width + 5);
        }

        private StackPanel CreateItemPanel(FollowerInfo info, string field, out double width)
        {
            return UiElementUtil.CreateStackPanel(info, field, out width, 0);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            string header = (sender as MenuItem).Header.ToString();
            // Menu items are told apart by header text: settings opens the popup, the list-panel
            // entry sends BTN_MAX and any other header sends BTN_CLOSE.
            if (header.Equals("设置", StringComparison.OrdinalIgnoreCase))
            {
                RefreshSettingUI();
                popOpen = true;
                pop.IsOpen = true;
                return;
            }
            string click = (header.Equals("列表面板", StringComparison.OrdinalIgnoreCase)) ? BtnEnums.BTN_MAX.ToString() : BtnEnums.BTN_CLOSE.ToString();
            OnBtnClick("MinPage", new ClickEventArgs(click, null));
        }
        private void OnBtnClick(string sender, ClickEventArgs args)
        {
            BtnClick?.Invoke(sender, args);
        }

        public delegate void ToolBarNoticeHandler(string code, string title, string msg);
        public delegate void ChangeWidthHandler(double width);
        public delegate void ClickHandler(string sender, ClickEventArgs args);

        #region 动画处理  轮播动画

        // 业务数据
        private Queue<StackPanel> ReadyQueue = new Queue<StackPanel>();
        private List<StackPanel> ShowList = new List<StackPanel>();

        /// <summary>
        /// 实时数据更新
        /// </summary>
        /// <param name="data"></param>
        private void OnDataChanged(Dictionary<string, FollowerInfo> data)
        {
            // Dispatcher.Invoke runs the update on the UI thread and blocks the raising thread
            // until it finishes.
            this.Dispatcher?.Invoke(() => UpdateDataDisplay(data));
        }

        private void UpdateDataDisplay(Dictionary<string, FollowerInfo> data)
        {
            // Each child of sp_list wraps item panels; those whose Tag is a FollowerInfo are
            // matched by its code against the incoming dictionary.
            foreach (StackPanel panel in sp_list.Children)
            {
                foreach (StackPanel item in panel.Children)
                {
                    if (item.Tag is FollowerInfo info && data.TryGetValue(info.code, out FollowerInfo follower))
                    {
                        UpdateItemTextBlocks(item, follower);
                    }
                }
            }
        }

        private void UpdateItemTextBlocks(StackPanel itemPanel, FollowerInfo info)
        {
            if (itemPanel.Children.Count < 4)//对应加载时四个控件。传入项的设计时考虑到了这四个空间，通过判断来确定这个项是否为目标项
            {
                return;
            }
            TextBlockEx[] tbs = new TextBlockEx[4] {
                itemPanel.Children[0] as TextBlockEx,
                itemPanel.Children[1] as TextBlockEx,
                itemPanel.Children[2] as TextBlockEx,
                itemPanel.Children[3] as TextBlockEx
            };

            if (tbs[0] == null) return;

            // Only children 1 to 3 get new text; child 0 keeps its text but is recoloured and
            // animated with the rest.
            tbs[1].Text = info.priceStr();
            tbs[2].Text = info.incremenStr();
            tbs[3].Text = info.incremenPerStr();

            Brush color = info.color();
            foreach (TextBlockEx text in tbs) text.Foreground = color;
            // The alert runs only on the first ToAlert for a code: the texts start animating and
            // ToolBarNotice carries the item's title and message.
            if (info.ToAlert() && !_alertCodes.Contains(info.code))
            {
                _alertCodes.Add(info.code);
                foreach (TextBlockEx text in tbs) text.StartAnimation();
                ToolBarNotice?.Invoke(info.code, info.NoticeTitle, info.NoticeMsg);
            }
        }
        #endregion

        #region 初始化设置界面

        /// <summary>
        /// 刷新设置界面
        /// </summary>
        private void RefreshSettingUI()
        {
            tb_row_count.Text = _rowCount.ToString();
            // The carousel is on only for VIP users whose stored MinAni is "1".
            needAnimating = Constant.vip && UcConfigCache.GetValue(UcConfigField.MinAni).Equals("1");
            cb_lb.IsChecked = needAnimating;
            btn_upColor.SelectColor = UcConfigCache.UpColor;
            btn_downColor.SelectColor = UcConfigCache.DownColor;
            string fields = UcConfigCache.GetValue(UcConfigField.MinField);
            // A shorter value leaves _displayField and the four checkboxes unchanged.
            if (fields.Length < 4) return;
            _displayField = fields;
            // Each position is a '1'/'0' flag in this order, e.g. "1101" checks every box but
            // cb_ins.
            cb_alias.IsChecked = fields[0] == '1';
            cb_price.IsChecked = fields[1] == '1';
            cb_ins.IsChecked = fields[2] == '1';
            cb_ins_per.IsChecked = fields[3] == '1';
        }

        #endregion UI
        #region 事件

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            pop.IsOpen = false;
            //回显颜色
            UcConfigCache.Update(UcConfigField.UpColor, new RgbaColor(btn_upColor.SelectColor).HexString);
            UcConfigCache.Update(UcConfigField.DownColor, new RgbaColor(btn_downColor.SelectColor).HexString);
            // Both colours are written to the config before the display is rebuilt from the stored
            // MinField.
            RefreshDisplay(UcConfigCache.GetValue(UcConfigField.MinField));
            UcConfigCache.Save();
        }

        private void btn_cancle_Click(object sender, RoutedEventArgs e)
        {
            pop.IsOpen = false;
        }
        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // The carousel box is recognised by its content text; it only toggles MinAni and
            // needAnimating, without rebuilding rows.
            if (cb.Content.Equals("轮播"))
            {
                UcConfigCache.Update(UcConfigField.MinAni, cb.IsChecked == true ? "1" : "0");
                needAnimating = cb.IsChecked == true;
                return;
            }
            // Any other checkbox rebuilds the four-flag string from all field boxes, stores it and
            // redraws.
            string fields = GenerateFieldConfig();
            UcConfigCache.Update(UcConfigField.MinField, fields);
            RefreshDisplay(fields);
        }

        private string GenerateFieldConfig()
        {
            string cb1 = $"{(cb_alias.IsChecked == true ? "1" : "0")}";
            string cb2 = $"{(cb_price.IsChecked == true ? "1" : "0")}";
            string cb3 = $"{(cb_ins.IsChecked == true ? "1" : "0")}";
            string cb4 = $"{(cb_ins_per.IsChecked == true ? "1" : "0")}";
            // Order must match the indexes read in RefreshSettingUI.
            return cb1 + cb2 + cb3 + cb4;
        }
        private void pop_Closed(object sender, EventArgs e)
        {
            Console.WriteLine("=====>pop closed <======");
            // Clearing this lets Timer_Tick resume after the popup closes.
            popOpen = false;
        }

        /// <summary>
        /// 设置关注可视区域高度
        /// </summary>
        private void setvisibleAreaHeight(int count)
        {
            visibleAreaHeight = count * ItemHeight;
        }

        /// <summary>
        /// 动画定时器 轮播定时器
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Skipped while the carousel is off, a step is running, the pointer is over a row, the
            // popup is open, nothing is shown, or the row count equals the item count.
            if (!needAnimating || isAnimating || mouseEnter || popOpen || ShowList.Count == 0 || _rowCount == _followerInfos.Count) return;

            isAnimating = true;
            // Completions are counted so only the last animation to finish runs AddNewIfNeeded and
            // clears isAnimating.
            int spToAnimate = ShowList.Count;
            int animatedCount = 0;
            foreach (var item in ShowList.ToArray())
            {
                var transform = item.RenderTransform as TranslateTransform;
                double targetY = transform.Y - ItemHeight; // 固定向上偏移量

                DoubleAnimation animation = new DoubleAnimation
                {
                    From = transform.Y,
                    To = targetY,
                    Duration = TimeSpan.FromMilliseconds(1000),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                };
                animation.Completed += (s, args) =>
                {
                    animatedCount++;
                    // A row ending at -ItemHeight or higher leaves ShowList and joins the back of
                    // ReadyQueue, so rows cycle; e.g. the row at 0 moves to -18 and is queued.
                    if (targetY <= -ItemHeight)//y<0即消失进入准备队列
                    {
                        ShowList.Remove(item);
                        ReadyQueue.Enqueue(item);
                    }
                    if (animatedCount == spToAnimate)
                    {
                        AddNewIfNeeded();
                        isAnimating = false;
                    }
                };
                // With the default HoldEnd fill the row keeps its final Y, which later ticks and
                // AddNewIfNeeded read back through transform.Y.
                transform.BeginAnimation(TranslateTransform.YProperty, animation);
            }
        }

        /// <summary>
        /// 动画 添加新项
        /// </summary>
        private void AddNewIfNeeded()
        {
            // Starts from the lowest shown row, or -ItemHeight when none is shown.
            double lastY = ShowList.Count > 0 ? (ShowList[ShowList.Count - 1].RenderTransform as TranslateTransform).Y : -ItemHeight;
            // Free slots down to the bottom edge: with visibleAreaHeight 72 and the last row at
            // 54, floor(18 / 18) = 1 row is added.
            int addCount = (int)Math.Floor((visibleAreaHeight - lastY) / ItemHeight);
            for (int i = 0; i < addCount && ReadyQueue.Count > 0; i++)
            {
                var newItem = ReadyQueue.Dequeue();
                var transform = newItem.RenderTransform as TranslateTransform;
                double targetY = ShowList.Count == 0 ? 0 : lastY + ItemHeight;

                transform.Y = visibleAreaHeight + ItemHeight;

                // 创建进入动画（从下方上移）
                DoubleAnimation animation = new DoubleAnimation
                {
                    From = transform.Y,
                    To = targetY,
                    Duration = TimeSpan.FromMilliseconds(0),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                };
                ShowList.Add(newItem);
                lastY = targetY;
                // A new animation on YProperty replaces the one held from the row's earlier pass;
                // with zero duration the row lands on targetY at once.
                transform.BeginAnimation(TranslateTransform.YProperty, animation);
            }
        }

        private void tb_row_count_KeyUp(object sender, KeyEventArgs e)
        {
            // 尝试将输入解析为整数
            if (int.TryParse(tb_row_count.Text, out int outrow))
            {
                if (outrow != _rowCount)
                {
                    // Clamped to 1..item count: 0 or less gives 1, 10 with 6 items gives 6, and
                    // with no list loaded the cap is 1.
                    _rowCount = outrow <= 0 ? 1 : Math.Min(outrow, _followerInfos?.Count ?? 1);
                    UcConfigCache.Update(UcConfigField.MinRow, _rowCount.ToString());
                    RefreshDisplay(_displayField);
                }
            }
            else
            {
                tb_row_count.ToolTip = "请输入有效的数字";
            }
            // Always rewrites the box, so invalid or clamped input shows the effective value.
            tb_row_count.Text = _rowCount.ToString();
        }




        private bool _isDragging = false;
        private Point _dragStartPoint;

        private void ScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _dragStartPoint = e.GetPosition(this);
                _isDragging = true;
            }
        }

        private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging || e.LeftButton != MouseButtonState.Pressed)
                return;

            Vector diff = e.GetPosition(this) - _dragStartPoint;
            // Dragging begins only past the system drag threshold on either axis, so plain clicks
            // still reach the rows.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                var window = Window.GetWindow(this);
                // Presses on a ScrollBar are left alone; elsewhere DragMove moves the whole window
                // and returns when the button is released.
                if (window != null && !(e.OriginalSource is ScrollBar))
                {
                    // 拦截垂直滚动条拖动
                    window.DragMove();
                    _isDragging = false;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Clears the flag when the press ends without a drag.
            _isDragging = false;
        }
        #endregion
    }
}
