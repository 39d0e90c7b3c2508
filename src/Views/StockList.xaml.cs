/*
 * Shows the user's watched stocks as rows in sp_list, keeps their prices live and keeps the server
 * copy of the list in step. load, add and refresh turn _infos, sorted by index, into one
 * StackPanel per stock whose Tag is its FollowerInfo. PullRTData starts on the first Loaded, and
 * its DataChanged ticks run on the UI thread to update those rows and raise one alert per code.
 * add, rename and the context menu change indexes or aliases, rebuild the rows and post the whole
 * list from a worker thread. load must run before any tick, add or menu action, since _infos
 * starts as null.
 */
using GalneTor.Common.Http;
using GalneTor.Common.Utils;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BraroVel.Views;
using static BraroVel.APIConstant;

namespace BraroVel.Views
{
    /// <summary>
    /// StockList.xaml 的交互逻辑
    /// </summary>
    public partial class StockList : UserControl
    {
        /// <summary>
        /// Static, so one lock object is shared by every StockList; only add takes it.
        /// </summary>
        static object obj = new object();
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag keeps the
        /// puller from being started twice.
        /// </summary>
        private bool _isLoad = false;
        private static ILog logger = LogManager.GetLogger("MainLog");
        /// <summary>
        /// The rows' Tags and this list hold the same FollowerInfo objects, so price writes made
        /// through a row also show here.
        /// </summary>
        private List<FollowerInfo> _infos = null;
        /// <summary>
        /// Codes already alerted; nothing here removes a code, so each stock alerts at most once
        /// for the control's lifetime.
        /// </summary>
        private List<string> alertCodes = new List<string>();
        public event ToolBarNoticeHandler ToolBarNotice;
        public event BtnClickHandler BtnClick;
        public delegate void BtnClickHandler(string name, FollowerInfo args);
        public delegate void ToolBarNoticeHandler(string code, string title, string msg);

        /// <summary>
        /// DataChanged is wired in the constructor, before Start can run in sp_list_Loaded.
        /// </summary>
        public PullRTData PullRTDataInstance;
        public StockList()
        {
            InitializeComponent();

            PullRTDataInstance = new PullRTData();
            PullRTDataInstance.DataChanged += DataChanged;
        }

        #region 行情数据回调
        private void sp_list_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoad)
            {
                return;
            }
            PullRTDataInstance.Start();
            _isLoad = true;
        }


        /// <summary>
        /// data maps a stock code to its newest quote.
        /// </summary>
        private void DataChanged(Dictionary<string, FollowerInfo> data)
        {
            // Ticks arriving when there is no Application, such as during shutdown, are dropped.
            if (Application.Current == null) return;

            // Invoke blocks the puller's thread until this update finishes, so two ticks never
            // update the rows at once.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // _infos is rebuilt from the panel rows on every tick; a stock absent from data
                // stays in it with its last price.
                _infos.Clear();
                foreach (StackPanel sp in sp_list.Children)
                {
                    // Each row's Tag must be its FollowerInfo; menuItemClick reads it the same
                    // way.
                    FollowerInfo info = sp.Tag as FollowerInfo;
                    _infos.Add(info);
                    if (data.TryGetValue(info.code, out FollowerInfo npFInfo))
                    {
                        info.price = npFInfo.price;
                        info.yesterdayPrice = npFInfo.yesterdayPrice;

                        // The first four children must be the name, price, change and
                        // change-percent blocks in that order.
                        TextBlockEx name = sp.Children[0] as TextBlockEx;
                        TextBlockEx price = sp.Children[1] as TextBlockEx;
                        TextBlockEx pMoney = sp.Children[2] as TextBlockEx;
                        TextBlockEx pPer = sp.Children[3] as TextBlockEx;
                        price.Text = npFInfo.priceStr();
                        pMoney.Text = npFInfo.incremenStr();
                        pPer.Text = npFInfo.incremenPerStr();
                        // All four cells get the same brush, chosen per tick by the quote's
                        // color().
                        pMoney.Foreground = pPer.Foreground = price.Foreground = name.Foreground = npFInfo.color();
                        //提醒
                        if (npFInfo.ToAlert() && !alertCodes.Contains(npFInfo.code))
                        {
                            // The code is recorded first, so later ticks skip this block even
                            // while ToAlert stays true.
                            alertCodes.Add(npFInfo.code);
                            name.StartAnimation();
                            price.StartAnimation();
                            pMoney.StartAnimation();
                            pPer.StartAnimation();
                            ToolBarNotice?.Invoke(npFInfo.code, npFInfo.NoticeTitle, npFInfo.NoticeMsg);
                        }
                    }
                }
            });
        }
        #endregion

        #region 组件配置

        #region 对外接口
        public void load(List<FollowerInfo> infos)
        {
            // Sorting makes the caller's order irrelevant: indexes 2,0,1 are shown as 0,1,2.
            // ToList builds a new list, so the caller's list keeps its order.
            infos = infos.OrderBy(o => o.index).ToList();
            _infos = infos;
            // The puller gets this list to know which codes to query; refresh then builds the rows
            // from it.
            PullRTDataInstance.SetTarget(_infos);
            refresh();
        }

        public void add(FollowerInfo info)
        {
            //最多显示数量限制
            if (_infos.Count >= getStockMaxCount())
            {
                MessageBox.Show(string.Format("超出自选上限:{0}个，请删除或提升会员等级！", getStockMaxCount()));
                return;
            }
            // The new stock goes on top: it takes index 0 and every existing index moves up one,
            // so 0,1,2 become 1,2,3.
            info.index = 0;
            foreach (FollowerInfo follower in _infos)
            {
                follower.index = follower.index + 1;
            }
            // final holds the new stock followed by the existing ones; refresh(final) makes it the
            // new _infos.
            List<FollowerInfo> final = new List<FollowerInfo>();
            try
            {
                lock (StockList.obj)
                {
                    final.Add(info);
                    foreach (FollowerInfo item in _infos)
                    {
                        final.Add(item);
                    }
                }
            }
            catch (Exception)
            {
                // After this message the method still goes on to SetTarget, refresh and saveData
                // with whatever final holds.
                MessageBox.Show("添加失败，稍后再试！");
            }

            PullRTDataInstance.SetTarget(final);
            refresh(final);
            saveData(final);
        }

        /// <summary>
        /// The row limit depends only on the VIP flag.
        /// </summary>
        private int getStockMaxCount()
        {
            if (!Constant.vip)
            {
                return Constant.UN_VIP_COUNT;
            }
            return Constant.VIP_COUNT;
        }

        /// <summary>
        /// A passed list replaces _infos. Either way _infos is re-sorted by index into a new list
        /// and every row is built anew, so per-row UI state such as the hover background starts
        /// fresh.
        /// </summary>
        public void refresh(List<FollowerInfo> info = null)
        {
            if (info != null)
            {
                this._infos = info;
            }
            this._infos = this._infos.OrderBy(o => o.index).ToList();
            this.sp_list.Children.Clear();
            foreach (FollowerInfo infoItem in this._infos)
            {
                this.sp_list.Children.Add(createStackPanel(infoItem));
            }
        }

        /// <summary>
        /// Matches by code and updates only the first match. A null info does nothing, but an
        /// unmatched code still saves and rebuilds.
        /// </summary>
        public void rename(FollowerInfo info)
        {
            if (info == null) return;
            foreach (FollowerInfo item in this._infos)
            {
                if (info.code == item.code)
                {
                    item.alias = info.alias;
                    break;//跳出foreach循环
                }
            }
            saveData(_infos);
            refresh();
        }

        public List<FollowerInfo> GetInfo()
        {
            return _infos;
        }
        #endregion

        /// <summary>
        /// The row's layout comes from the LIST field config. Its menu gets the row panel as tag,
        /// so the menu handler can reach both the row and its FollowerInfo.
        /// </summary>
        private StackPanel createStackPanel(FollowerInfo info)
        {
            double fisrtColWidth = 0;
            StackPanel ssp = UiElementUtil.CreateStackPanel(info, UcConfigCache.GetValue(UcConfigField.LISTField), out fisrtColWidth, 2);
            ssp.MouseEnter += Sp_MouseEnter;
            ssp.MouseLeave += Sp_MouseLeave;
            ssp.ContextMenu = menus(ssp);
            return ssp;
        }

        #region 自选股数据
        /// <summary>
        /// Runs on a worker thread; when nothing reaches the server the user is told, since the
        /// local list and the server copy then differ.
        /// </summary>
        private void saveData(List<FollowerInfo> infos)
        {
            // The list is copied here on the UI thread, so a price tick that refills _infos cannot
            // change what is sent.
            List<FollowerInfo> rows = infos.ToList();
            // The worker returns only when the post gives a non-null reply; a thrown exception and
            // a null reply both reach the message below.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    List<FollowerData> datas = new List<FollowerData>();
                    foreach (FollowerInfo item in rows)
                    {
                        datas.Add(item.ToData());
                    }

                    string sendData = JsonConvert.SerializeObject(datas);
                    if (HttpUtil.Post(IpRoot + UPDATE_FOLLOWER, sendData, null, DEFAULT_HEADER) != null)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                }
                // MessageBox must run on the UI thread, hence BeginInvoke; the null check skips it
                // when the application is gone.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("自选股保存失败，请稍后再试！")));
            });
        }
        #endregion

        #region 菜单
        /// <summary>
        /// tag is the row's StackPanel, stored on every item for menuItemClick.
        /// </summary>
        private ContextMenu menus(object tag)
        {
            ContextMenu cm = new ContextMenu();
            //去除之前的事件处理函数，避免重复加载响应（不启影响使用，和效率）
            cm.Opened -= new RoutedEventHandler(Cm_Opened);
            cm.Closed -= new RoutedEventHandler(Cm_Closed);
            //加载右健菜单事件响应
            cm.Opened += new RoutedEventHandler(Cm_Opened);
            cm.Closed += new RoutedEventHandler(Cm_Closed);
            cm.Background = Brushes.White;
            cm.Items.Add(createMenuItem(RightMenuName.Top, tag));
            cm.Items.Add(createMenuItem(RightMenuName.Bottom, tag));
            cm.Items.Add(createMenuItem(RightMenuName.Del, tag));
            cm.Items.Add(createMenuItem(RightMenuName.Rename, tag));
            cm.Items.Add(createMenuItem(RightMenuName.Alert, tag));
            return cm;
        }

        /// <summary>
        /// Opened and Closed are paired, so NeedTopMost is false only while a menu is showing.
        /// </summary>
        private void Cm_Opened(object sender, RoutedEventArgs e)
        {
            ForceTopMost.NeedTopMost = false;
        }

        private void Cm_Closed(object sender, RoutedEventArgs e)
        {
            ForceTopMost.NeedTopMost = true;
        }

        /// <summary>
        /// menuItemClick picks the action by comparing Header text, so the RightMenuName values
        /// must all differ. The Alert item also gets the VIP icon and is enabled only for VIP
        /// users.
        /// </summary>
        private MenuItem createMenuItem(string name, object tag)
        {
            MenuItem item = new MenuItem();
            item.Header = name;
            item.Tag = tag;
            item.Click += menuItemClick;
            if (name == RightMenuName.Alert)
            {
                item.Icon = CreateMenuItemIcon("Img/vip.png");
                item.IsEnabled = Constant.vip;
            }
            return item;
        }
        private Image CreateMenuItemIcon(string imagePath)
        {
            Image image = new Image();
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // The pack URI points to a resource in the application, with imagePath relative to its
            // root.
            bitmap.UriSource = new Uri(string.Format("pack://application:,,,/{0}", imagePath));
            bitmap.EndInit();
            image.Source = bitmap;
            image.Width = 16;    // 设置图片的宽度
            image.Height = 16;   // 设置图片的高度
            image.Stretch = System.Windows.Media.Stretch.Uniform;
            return image;
        }

        private void menuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item.Tag == null)
            {
                return;
            }
            string itemName = item.Header.ToString();
            StackPanel sp = item.Tag as StackPanel;
            FollowerInfo info = sp.Tag as FollowerInfo;
            // The old position is kept before any change, because move shifts the other stocks
            // relative to it.
            int _Index = info.index;
            if (itemName.Equals(RightMenuName.Del))
            {
                sp.MouseEnter -= Sp_MouseEnter;
                sp.MouseLeave -= Sp_MouseLeave;
                sp_list.Children.Remove(sp);
                // Delete sends the stock to the last index, then move closes the gap: with indexes
                // 0,1,2,3, deleting 1 makes 2,3 become 1,2.
                info.index = _infos.Count - 1;
                _infos.Remove(info);
                // The server deletes by id here, and saveData below also posts the shortened list.
                DataUtil.deleteFollower(info.id);
                move(info, false, _Index);
                PullRTDataInstance.SetTarget(_infos);//重新设置查询条件
            }
            else if (itemName.Equals(RightMenuName.Top))
            {
                // Top moves every stock above the old position down one place: moving the stock at
                // 2 to the top turns 0,1 into 1,2.
                info.index = 0;
                move(info, true, _Index);
            }
            else if (itemName.Equals(RightMenuName.Bottom))
            {
                // Bottom moves every stock below the old position up one place: with four stocks,
                // moving the one at 1 to 3 turns 2,3 into 1,2.
                info.index = _infos.Count - 1;
                move(info, false, _Index);
            }
            else if (itemName.Equals(RightMenuName.Rename))
            {
                // Rename and Alert leave the list unchanged and return before saveData; the host
                // gets the request through BtnClick.
                this.onBtnClick(RightMenuName.Rename, info);
                return;
            }
            else if (itemName.Equals(RightMenuName.Alert))
            {
                this.onBtnClick(RightMenuName.Alert, info);
                return;
            }
            saveData(_infos);
        }

        private void Sp_MouseLeave(object sender, MouseEventArgs e)
        {
            // Constant.NeedPullData is false only while the pointer is over a row.
            Constant.NeedPullData = true;
            (sender as StackPanel).Background = Brushes.Transparent;
        }

        private void Sp_MouseEnter(object sender, MouseEventArgs e)
        {
            Constant.NeedPullData = false;
            (sender as StackPanel).Background = UcConfigCache.MouseEnterBrush();
        }

        /// <summary>
        /// The target is skipped by code. Going up, every index below _Index rises by one; going
        /// down, every index above it drops by one. If indexes were 0..n-1 before, they are again
        /// afterwards, and refresh re-sorts the rows.
        /// </summary>
        private void move(FollowerInfo target, bool isUp, int _Index)
        {
            foreach (FollowerInfo sp in this._infos)
            {
                if (sp.code == target.code)
                {
                    continue;
                }
                if (isUp)
                {
                    if (sp.index < _Index)
                    {
                        sp.index = sp.index + 1;
                    }
                    continue;
                }
                if (sp.index > _Index)
                {
                    sp.index = sp.index - 1;
                }
            }
            refresh();
        }

        private void onBtnClick(string name, FollowerInfo args)
        {
            this.BtnClick?.Invoke(name, args);
        }
        #endregion
        #endregion
    }
}
