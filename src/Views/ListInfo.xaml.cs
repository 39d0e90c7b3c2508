/*
 * Hosts a watch-list panel whose content area, sp_contant, shows one child control at a time: the
 * stock list, the query results, a rename editor, an alert editor or a loading view. A code typed
 * into tb_query is checked on the UI thread and then looked up through DataUtil.queryStock on a
 * BackgroundWorker. The results are shown in the query list together with the current stock list
 * entries. Picking a result, or finishing a rename or alert edit, routes back to the stock list
 * through the child controls' events. Constant.NeedPullData is cleared while an editor is open and
 * set again whenever the list returns.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using BraroVel.Common;

namespace BraroVel.Views
{
    /// <summary>
    /// ListInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ListInfo : UserControl
    {
        //右键菜单事件
        public delegate void ToolBarNoticeHandler(string code, string title, string msg); //声明委托，一般可在类名前添加 public 关键字。
        public event ToolBarNoticeHandler ToolBarNotice;
        public delegate void ForceTopHandler(bool flag);
        public event ForceTopHandler ForceTop;

        /// <summary>
        /// The child views are created once and reused for the control's lifetime, so swapping them
        /// in and out of sp_contant keeps their state; the query list is therefore cleared
        /// explicitly.
        /// </summary>
        private QueryList uc_QueryList = new QueryList();
        private RenameUi uc_RenameUi = new RenameUi();
        private AlertSet uc_AlertSet = new AlertSet();
        private Loading uc_Loading = new Loading();

        private BackgroundWorker _bgWorker = new BackgroundWorker();

        public StockList uc_StockList = new StockList();

        public ListInfo()
        {
            InitializeComponent();

            // Removing before adding leaves exactly one subscription per handler, even if this
            // wiring runs again.
            this._bgWorker.DoWork -= _bgWorker_DoWork;
            this._bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;
            this.uc_StockList.ToolBarNotice -= Uc_StockList_ToolBarNotice;

            this._bgWorker.DoWork += _bgWorker_DoWork;
            this._bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
            this.uc_StockList.ToolBarNotice += Uc_StockList_ToolBarNotice;
        }

        /// <summary>
        /// A null list is ignored, and the stock list keeps what it already holds.
        /// </summary>
        public void load(List<FollowerInfo> infos)
        {
            if (infos == null)
                return;

            this.uc_StockList.load(infos);
        }

        /// <summary>
        /// Toggles the query bar. Showing it returns early and leaves the current content in place.
        /// Hiding it clears the query results and puts the stock list back.
        /// </summary>
        public void QueryBtnClick()
        {
            if (this.sp_query.Visibility != Visibility.Visible)
            {
                this.sp_query.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                this.sp_query.Visibility = Visibility.Collapsed;
                this.uc_QueryList.Clear();
            }

            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_StockList);
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control re-enters the visual
        /// tree, so each handler is detached before it is attached to avoid duplicate calls. The
        /// stock list is then shown as the starting content.
        /// </summary>
        private void sp_contant_Loaded(object sender, RoutedEventArgs e)
        {
            this.uc_QueryList.AddInfo -= Uc_QueryList_AddInfo;
            this.uc_StockList.BtnClick -= Uc_StockInfo_BtnClick;
            this.uc_RenameUi.BtnClick -= Uc_RenameUi_BtnClick;
            this.uc_AlertSet.BtnClick -= uc_AlertSet_BtnClick;

            this.uc_QueryList.AddInfo += Uc_QueryList_AddInfo;
            this.uc_StockList.BtnClick += Uc_StockInfo_BtnClick;
            this.uc_RenameUi.BtnClick += Uc_RenameUi_BtnClick;
            this.uc_AlertSet.BtnClick += uc_AlertSet_BtnClick;

            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_StockList);
        }

        private void Uc_RenameUi_BtnClick(string name, FollowerInfo args)
        {
            Constant.NeedPullData = true;
            this.uc_StockList.rename(args);
            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_StockList);
        }

        private void uc_AlertSet_BtnClick(string name, FollowerInfo args)
        {
            Constant.NeedPullData = true;
            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_StockList);
        }

        private void Uc_QueryList_AddInfo(FollowerInfo info)
        {
            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_StockList);
            Constant.NeedPullData = true;
            this.uc_StockList.add(info);
        }

        /// <summary>
        /// Only the rename and alert menu items are handled; any other name leaves the view
        /// unchanged. Each loads the selected entry into its editor before showing it.
        /// </summary>
        private void Uc_StockInfo_BtnClick(string name, FollowerInfo info)
        {
            //自选股右键设置
            if (name == RightMenuName.Rename)
            {
                Constant.NeedPullData = false;
                this.sp_query.Visibility = Visibility.Collapsed;
                this.sp_contant.Children.Clear();
                this.uc_RenameUi.load(info);
                this.sp_contant.Children.Add(this.uc_RenameUi);
                return;
            }
            if (name == RightMenuName.Alert)
            {
                Constant.NeedPullData = false;
                this.sp_query.Visibility = Visibility.Collapsed;
                this.sp_contant.Children.Clear();
                this.uc_AlertSet.load(info);
                this.sp_contant.Children.Add(this.uc_AlertSet);
                return;
            }
        }

        private void onForceTop(bool flag) {

            if(ForceTop != null)
                ForceTop(flag);

        }

        private void btn_query_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: not empty, parses as an int, at least three characters. For
            // example, "60" fails the length check, and "12345678901" fails the parse because it
            // exceeds the int range.
            string txt = this.tb_query.Text;

            if (string.IsNullOrEmpty(txt))
            {
                MessageBox.Show("请输入代码！", "消息提示");
                return;
            }

            int i = 0;
            if (!int.TryParse(txt, out i))
            {
                MessageBox.Show("请输入纯数字！", "消息提示");
                return;
            }

            if (txt.Length < 3 )
            {
                MessageBox.Show("请输入至少3位！", "消息提示");
                return;
            }

            // While a lookup is running, further clicks are ignored. Otherwise the loading view
            // replaces the content and the code text becomes the worker argument.
            if (!this._bgWorker.IsBusy)
            {
                this.sp_contant.Children.Clear();
                this.uc_Loading.SetText("查询中");
                this.sp_contant.Children.Add(this.uc_Loading);
                this._bgWorker.RunWorkerAsync(txt);
            }
        }

        private void query_clear_Click(object sender, RoutedEventArgs e)
        {
            this.tb_query.Text = "";
            this.uc_QueryList.Clear();
        }

        /// <summary>
        /// Runs on the UI thread after the lookup. A null result becomes an empty list, and the
        /// current stock list entries are passed to Refresh along with the results.
        /// </summary>
        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            List<StockInfo> list = new List<StockInfo>();
            if (e.Result != null)
            {
                list = e.Result as List<StockInfo>;
            }

            this.sp_contant.Children.Clear();
            this.sp_contant.Children.Add(this.uc_QueryList);
            this.uc_QueryList.Refresh(list, this.uc_StockList.GetInfo());
        }

        /// <summary>
        /// Runs on a worker thread, so it touches no controls; the argument is the code text passed
        /// by btn_query_Click.
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = DataUtil.queryStock(e.Argument.ToString());
        }

        private void Uc_StockList_ToolBarNotice(string code, string title, string msg)
        {
            if (ToolBarNotice != null)
                ToolBarNotice(code, title, msg);
        }

        /// <summary>
        /// Enter runs the same checks as the query button. The handler ignores its sender and args,
        /// so null is passed for both.
        /// </summary>
        private void tb_query_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                this.btn_query_Click(null, null);
            }
        }
    }
}
