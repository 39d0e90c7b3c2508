/*
 * Lists stock results as rows, each with a name, a code and a "+" button that adds the stock as a
 * FollowerInfo. Refresh rebuilds all rows from the given stocks. It disables the button for any
 * stock already present in followers, matched on both code and market. Clicking an enabled button
 * builds a FollowerInfo from the row's StockInfo and passes it to subscribers through AddInfo.
 * Rows are highlighted while the mouse is over them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using BraroVel;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System;

namespace BraroVel.Views
{
    public partial class QueryList : UserControl
    {
        /// <summary>
        /// One placeholder instance is reused. Refresh and Clear remove all children first, so it
        /// is never added twice.
        /// </summary>
        NoData uc_NoData = new NoData();
        public delegate void AddInfoHandler(FollowerInfo info);
        /// <summary>
        /// Raised with the new FollowerInfo when a row's "+" button is clicked; nothing happens if
        /// no handler is attached.
        /// </summary>
        public event AddInfoHandler AddInfo;

        public QueryList()
        {
            InitializeComponent();
        }

        public void Refresh(System.Collections.Generic.List<StockInfo> stocks, System.Collections.Generic.List<FollowerInfo> followers)
        {
            // Old rows are always removed first, so each call shows only the stocks it was given.
            sp_list.Children.Clear();

            if (stocks == null || stocks.Count == 0)
            {
                sp_list.Children.Add(uc_NoData);
                return;
            }

            // Each stock is compared against every follower, so followers must not be null when
            // stocks has entries. A match on both code and market disables that row's button.
            foreach (StockInfo info in stocks)
            {
                bool exist = false;
                foreach (FollowerInfo follower in followers)
                {
                    if (follower.code.Equals(info.code) && follower.market.Equals(info.market))
                    {
                        exist = true;
                        break;
                    }
                }

                sp_list.Children.Add(createDockPanel(info, exist));
            }
        }

        public void Clear()
        {
            sp_list.Children.Clear();
        }

        private DockPanel createDockPanel(StockInfo info, bool exist)
        {
            DockPanel dp = new DockPanel();
            // The button is added first and docked right; with LastChildFill, the text panel added
            // last takes the remaining width.
            dp.LastChildFill = true;
            dp.MouseEnter += Sp_MouseEnter;
            dp.MouseLeave += Sp_MouseLeave;

            Button bt = createButton(info, exist);
            dp.Children.Add(bt);

            StackPanel sp = createStackPanel(info);
            dp.Children.Add(sp);

            return dp;
        }

        private StackPanel createStackPanel(StockInfo info)
        {
            StackPanel sp = new StackPanel();
            sp.Tag = info;
            // The name is built from the code; for example, code 600000 gives sp_600000.
            sp.Name = "sp_" + info.code;
            sp.Margin = new Thickness(2);
            sp.Orientation = Orientation.Horizontal;
            addTextBlock(info, sp);

            return sp;
        }

        private void addTextBlock(StockInfo info, StackPanel sp)
        {
            // The name column is 50 wide and the code column 45, both right-aligned.
            createTextBlock(info.name, 50, sp);
            createTextBlock(info.code, 45, sp);
        }

        private void createTextBlock(string str, double width, StackPanel sp)
        {
            TextBlock tb = new TextBlock();
            tb.FontSize = 12;
            tb.Foreground = Brushes.Black;
            tb.Margin = new Thickness(4, 1, 4, 1);
            tb.TextAlignment = TextAlignment.Right;
            tb.Text = str;
            tb.Width = width;

            sp.Children.Add(tb);
        }

        private Button createButton(StockInfo info, bool exist)
        {
            Button bt = new Button();
            bt.SetValue(DockPanel.DockProperty, Dock.Right);
            bt.Click += Bt_Click;
            // The StockInfo is kept in Tag so that Bt_Click can read it back.
            bt.Tag = info;
            bt.Width = 24;
            bt.Height = 24;
            bt.Content = "+";
            // Stocks that are already followed get a disabled button, which prevents adding the
            // same stock twice.
            bt.IsEnabled = !exist;

            return bt;
        }

        private void Bt_Click(object sender, RoutedEventArgs e)
        {
            object obj = (sender as Button).Tag;
            // Buttons without a Tag are ignored.
            if (obj == null)
            {
                return;
            }
            StockInfo info = obj as StockInfo;
            // The id is Constant.uid followed by the stock code; for example, uid u1 and code
            // 600000 give u1600000. Name and alias both start as the stock name, and price starts
            // at Constant.UnKnowePrice.
            FollowerInfo item = new FollowerInfo();

            // 增加前缀
            item.id = Constant.uid + info.code;
            item.code = info.code;
            item.market = info.market;
            item.alias = item.name = info.name;
            item.price = Constant.UnKnowePrice;
            // Constant.HasPullData is reset to false before subscribers receive the new item.
            Constant.HasPullData = false;

            AddInfo?.Invoke(item);
        }

        /// <summary>
        /// Removes the hover highlight applied in Sp_MouseEnter.
        /// </summary>
        private void Sp_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as DockPanel).Background = Brushes.Transparent;
        }

        /// <summary>
        /// Highlights the row under the mouse with the brush from UcConfigCache.
        /// </summary>
        private void Sp_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as DockPanel).Background = UcConfigCache.MouseEnterBrush();
        }
    }
}
