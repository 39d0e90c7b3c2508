/*
 * Shows an available update and launches the external updater. SetVersion displays the version
 * code and turns its semicolon-separated notes into a numbered list, keeping the code for the
 * button. The button checks that the updater executable sits in the application directory and that
 * a version was set, then starts it with the package URL and raises Close.
 */
using GalneTor.Common.Utils;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace BraroVel.Views
{
    /// <summary>
    /// NewVersion.xaml 的交互逻辑
    /// </summary>
    public partial class NewVersion : UserControl
    {
        public delegate void CloseHandler();
        public event CloseHandler Close;

        /// <summary>
        /// Set by SetVersion; Button_Click refuses to update while it is null.
        /// </summary>
        private string code;
        public NewVersion()
        {
            InitializeComponent();
        }

        public void SetVersion(CsVersion version)
        {
            txt_version.Text = "发现新版本：" + version.code;
            code = version.code;
            setContent(version.content);
        }

        private void setContent(string strs)
        {
            if (string.IsNullOrWhiteSpace(strs)) return;
            // Each segment becomes one numbered line, e.g. "a;b" gives "1.a" and "2.b"; a trailing
            // ';' yields an extra empty entry.
            string[] vs = strs.Split(';');
            sp_content.Children.Clear();
            for (int i = 0; i < vs.Length; i++)
            {
                TextBlock textBlk = new TextBlock
                {
                    Text = (i + 1).ToString() + "." + vs[i],
                };
                sp_content.Children.Add(textBlk);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!doUpdate()) return;
            if (code == null)
            {
                MessageBox.Show("系统异常，请联系客服！");
                return;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo();
            string path = AppDomain.CurrentDomain.BaseDirectory;
            startInfo.FileName = path + "BraroVel.Updater.exe";
            startInfo.Arguments = Constant.ServerURL+"/weiding.zip";
            try
            {
                Process.Start(startInfo);
                // Close is raised only after the updater process starts; a failed start shows the
                // exception message instead.
                Close?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "更新失败", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private bool doUpdate()
        {
            string updater = "BraroVel.Updater.exe";
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updater)))
            {
                MessageBox.Show("文件损坏,请从网站下载完整程序包。", "更新失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
    }
}
