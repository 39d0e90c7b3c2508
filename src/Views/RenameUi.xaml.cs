/*
 * Shows a follower's name and code and lets the user edit its alias, reporting the result to the
 * host through BtnClick. load must run before OK is pressed, because OK writes into the stored
 * FollowerInfo. OK accepts 1 to 4 characters, writes the alias into that same object and raises ok
 * with it, while cancel raises cancle with null.
 */
using GalneTor.Common.Http;
using Microsoft;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// RenameUi.xaml 的交互逻辑
    /// </summary>
    public partial class RenameUi : UserControl
    {
        /// <summary>
        /// Hosts tell the buttons apart by the name string, either ok or cancle.
        /// </summary>
        public delegate void BtnClickHandler(string name, FollowerInfo args);
        public event BtnClickHandler BtnClick;

        FollowerInfo _info;
        public RenameUi()
        {
            InitializeComponent();
        }

        public void load(FollowerInfo info)
        {
            _info = info;
            txt_name.Text = _info.name;
            txt_code.Text = _info.code;
            tb_alias.Text = _info.alias;
        }

        void onBtnClick(string name, FollowerInfo args)
        {
            BtnClick?.Invoke(name, args);
        }

        private void btn_cancle_Click(object sender, RoutedEventArgs e)
        {
            onBtnClick("cancle", null);
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tb_alias.Text))
            {
                MessageBox.Show("请输文字", "信息提示");
                return;
            }

            // Length counts UTF-16 characters, so a five-letter alias is rejected and a
            // four-letter one is accepted.
            if (tb_alias.Text.Length>4)
            {
                MessageBox.Show("文字太长", "信息提示");
                return;
            }

            _info.alias = tb_alias.Text;
            onBtnClick("ok",_info);
        }
    }
}
