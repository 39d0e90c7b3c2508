/*
 * Shows a notice's title and text; the init-time overload also keeps the follower list and an
 * optional web link. That overload must run before the close button is used, since the close
 * handler passes the stored follower list to BtnClick subscribers under the name "notice". A label
 * click opens either the customer-service window or the stored link, falling back to the home
 * page.
 */
using log4net.Repository;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;

namespace BraroVel.Views
{
    /// <summary>
    /// Interaction logic for notice.xaml
    /// </summary>
    public partial class Notice : UserControl
    {
        private List<FollowerInfo> infos;

        /// <summary>
        /// Target for the web-page label, set only when a notice brings an absolute http or https
        /// link; otherwise the home page, read at the click so that it carries the current token.
        /// </summary>
        private string netLink;

        public event BtnClickHandler BtnClick;
        public delegate void BtnClickHandler(string name , List<FollowerInfo> args);
        public Notice()
        {
            InitializeComponent();

         
        }

        public void SetContent(NoticeInfo info)
        {
            lb_title.Content = info.title;
            tb_content.Text = info.content;
        }

        public void SetContent(SystemInitResult res)
        {
            lb_title.Content = res.Notice.title;
            tb_content.Text = res.Notice.content;
            this.infos = res.FollowerInfos;
            // The link is trimmed before both the check and the store, so surrounding spaces never
            // reach Process.Start; any other link, such as a relative path or a mailto address,
            // leaves the label text and netLink unchanged.
            if (!string.IsNullOrWhiteSpace(res.Notice.link) && IsWebLink(res.Notice.link.Trim()))
            {
                lb_home.Content = "点此查看更多";
                this.netLink = res.Notice.link.Trim();
            }
        }

        private static bool IsWebLink(string link)
        {
            Uri uri;
            // With UriKind.Absolute, TryCreate rejects relative strings without throwing, and the
            // scheme test then limits the result to http and https.
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void lb_home_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Process.Start(Constant.HomeUrl);
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.BtnClick?.Invoke("notice" , infos);
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the click from bubbling to parent elements. The
            // label's text alone decides which action runs.
            e.Handled = true;
            ((Label)sender).Foreground = Brushes.Purple;
            if (((Label)sender).Content.Equals("联系客服"))
            {
                Link.ShowWindow("联系客服");
            }
            else {
                Process.Start(this.netLink ?? Constant.HomeUrl);
            }
        }
    }
}
