using GalneTor.Common.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BraroVel.Views
{
    /// <summary>
    /// AlertSet.xaml 的交互逻辑：价格与涨跌幅提醒，空或 0 表示不提醒
    /// </summary>
    public partial class AlertSet : UserControl
    {
        public delegate void BtnClickHandler(string name, FollowerInfo args);
        public event BtnClickHandler BtnClick;

        FollowerInfo _info;
        public AlertSet()
        {
            InitializeComponent();
        }

        public void load(FollowerInfo info)
        {
            _info = info;
            txt_name.Text = _info.name;
            txt_code.Text = _info.code;
            tb_priceAbove.Text = show(_info.priceAbove);
            tb_priceBelow.Text = show(_info.priceBelow);
            tb_percentAbove.Text = show(_info.percentAbove);
            tb_percentBelow.Text = show(_info.percentBelow);
        }

        private static string show(double value)
        {
            return value == 0 ? "" : value.ToString();
        }

        private static bool read(TextBox tb, out double value)
        {
            value = 0;
            return string.IsNullOrWhiteSpace(tb.Text) || double.TryParse(tb.Text, out value);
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
            double priceAbove, priceBelow, percentAbove, percentBelow;
            if (!read(tb_priceAbove, out priceAbove) || !read(tb_priceBelow, out priceBelow)
                || !read(tb_percentAbove, out percentAbove) || !read(tb_percentBelow, out percentBelow))
            {
                MessageBox.Show("请输入数字", "信息提示");
                return;
            }

            _info.priceAbove = priceAbove;
            _info.priceBelow = priceBelow;
            _info.percentAbove = percentAbove;
            _info.percentBelow = percentBelow;

            string sendData = JsonConvert.SerializeObject(_info.ToData());
            Task.Run(() => HttpUtil.Post(APIConstant.IpRoot + APIConstant.UPDATE_FOLLOWER_ALERT, sendData, null, APIConstant.DEFAULT_HEADER));
            onBtnClick("ok", _info);
        }
    }
}
