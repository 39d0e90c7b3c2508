/*
 * Posts user feedback to the server from a title box and a content box using one BackgroundWorker.
 * Submit checks the content, disables the button and passes a SuggestData to the worker, whose
 * DoWork serializes it to JSON and posts it. The completed handler runs on the UI thread, enables
 * the button again and clears the content only when a reply came back.
 */
using GalneTor.Common.Http;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// Suggest.xaml 的交互逻辑
    /// </summary>
    public partial class Suggest : UserControl
    {
        private System.ComponentModel.BackgroundWorker _bgWorker = new System.ComponentModel.BackgroundWorker();
        public Suggest()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps exactly one of each handler when Loaded fires more than once.
            _bgWorker.DoWork -= _bgWorker_DoWork;
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
        }

        private void _bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            btn_submit.IsEnabled = true;
            // The text is kept when the post failed or got no reply, so it can be sent again.
            if (e.Error != null || e.Result == null)
            {
                MessageBox.Show("提交失败，请稍后再试！");
                return;
            }
            txtContent.Text = "";
        }

        private void _bgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // A null argument leaves Result null, which the completed handler reports as a
            // failure.
            if (e.Argument == null)
            {
                return;
            }
            SuggestData data = e.Argument as SuggestData;
            string sendData = JsonConvert.SerializeObject(data);
            e.Result = HttpUtil.Post(APIConstant.POST_SUGGEST, sendData, null, APIConstant.DEFAULT_HEADER);
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            txtContent.Text = txtTitle.Text = "";
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            string content = txtContent.Text.Trim();
            // The length is taken after trimming, so "  abc  " counts as 3 and is rejected; the
            // untrimmed text is what gets sent.
            if (string.IsNullOrEmpty(content) || content.Length < 5)
            {
                MessageBox.Show("内容太少！");
                return;
            }
            // The button stays disabled until the worker completes, so RunWorkerAsync is not
            // called while the worker is busy, which BackgroundWorker rejects with an exception.
            btn_submit.IsEnabled = false;
            SuggestData param = new SuggestData();
            param.title = txtTitle.Text;
            param.content = txtContent.Text;
            _bgWorker.RunWorkerAsync(param);
        }

    }
}
