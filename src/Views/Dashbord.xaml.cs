/*
 * Implements a topmost singleton dashboard window that shows one of five page controls in
 * bd_content, chosen by a title string. ShowWindow picks the page and clears
 * ForceTopMost.NeedTopMost before showing the window. The close button sets it back to true before
 * closing. Menu buttons reuse ShowForm with their caption text. Extra menu buttons appear on load
 * only when Constant.uid is not blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalneTor.Common.Utils;
namespace BraroVel.Views
{
    /// <summary>
    /// Dashbord.xaml 的交互逻辑
    /// </summary>
    public partial class Dashbord : Window
    {
        private static Dashbord _instance;
        public static Dashbord Instance
        {
            get
            {
                // A closed window cannot be reopened; closing clears _instance, so a fresh one is built.
                if (_instance == null)
                {
                    _instance = new Dashbord();
                }

                return _instance;
            }
        }
        private string _title;
        /// <summary>
        /// Pages are created once per window and swapped in and out, so each keeps its state while
        /// the window lives.
        /// </summary>
        private Suggest uc_Suggest = new Suggest();
        private UserInfos uc_UserInfos = new UserInfos();
        private PointsInfo uc_PointsInfo = new PointsInfo();

        private MembersInfo uc_MembersInfo = new MembersInfo();

        private PromotionInfo uc_PromotionInfo = new PromotionInfo();
        public Dashbord()
        {
            InitializeComponent();
            // 防止主窗口失去焦点或被其他窗口遮盖
            this.Topmost = true;
            this.Closed += (s, e) => _instance = null;
           
        }
        public static void ShowWindow(string title)
        {
            Dashbord window = Instance;
            window.ShowForm(title);
            // Paired with btn_colse_Click, which sets the flag back to true when the dashboard
            // closes.
            ForceTopMost.NeedTopMost = false;
            window.Show();
            window.WindowState = WindowState.Normal;
            window.Activate();
        }
        public void ShowForm(string title)
        {
            _title = title;
            // Exact string comparison; a null title throws here.
            if(title.Equals("推广详情"))
            {
                this.bd_content.Child = uc_PromotionInfo;
            }
            else if (title.Equals("积分兑换"))
            {
                this.bd_content.Child = uc_PointsInfo;
            }
            else if(title.Equals("会员中心"))
            {
                this.bd_content.Child = uc_MembersInfo;
            }
            else if(title.Equals("建议反馈"))
            {
                this.bd_content.Child = uc_Suggest;
            }
            else
            { 
                // Any other title, including an unknown caption, falls back to the user info page.
                this.bd_content.Child = uc_UserInfos;
            }
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btn_colse_Click(object sender, RoutedEventArgs e)
        {
            ForceTopMost.NeedTopMost = true;
            this.Close();

        }

        private void menu_btn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The caption text selects the page, so button captions must match the titles compared
            // in ShowForm.
            this.ShowForm(button.Content.ToString());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrWhiteSpace(Constant.uid))
            {
                // These buttons are only made visible here, never hidden, when a user id is
                // present.
                this.btn_pjifeng.Visibility = this.btn_promotioninfo.Visibility = this.btn_useInfo.Visibility = this.btn_vip.Visibility = Visibility.Visible;
            }
            
        }
    }
}
