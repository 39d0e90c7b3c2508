/*
 * Signs a user in with a phone number and an SMS code. PhoneNumber and VerifyCode raise
 * PropertyChanged, and the control is its own DataContext; each phone assignment re-runs
 * IsTelPhone. One BackgroundWorker serves both requests: a tuple whose first item is 0 asks
 * DataUtil.sendMsg for a code, and 1 asks DataUtil.getToken with the phone, the code and an
 * optional referrer ID. A DispatcherTimer keeps the send button disabled through a 300-second
 * countdown after each send. A successful login stores the token and raises LoginComplated(true).
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BraroVel.Common;
using static BraroVel.Common.StrUtil;


namespace BraroVel.Views
{
    public partial class Login2 : UserControl, INotifyPropertyChanged
    {
        public delegate void LoginComplatedHandler(bool state); //声明委托，一般可在类名前添加 public 关键字。
        public event LoginComplatedHandler LoginComplated;


        /// <summary>
        /// 异步请求
        /// </summary>
        private BackgroundWorker _bgWorker = new BackgroundWorker();

        /// <summary>
        /// Seconds left before the send button is enabled again. It drops by one each tick and is
        /// reset to 300 when the countdown ends.
        /// </summary>
        private int _countdownSeconds = 300;
        private bool _isCountingDown = false;
        private DispatcherTimer _timer;

        /// <summary>
        /// Recomputed on every PhoneNumber assignment; both button handlers check it before doing
        /// anything.
        /// </summary>
        private bool IsPhoneValid { get; set; } = false;

        private string _phoneNumber;

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged();
                ValidatePhoneNumber();
            }
        }

        private string _verifyCode;

        public string VerifyCode
        {
            get { return _verifyCode; }
            set
            {
                _verifyCode = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Login2()
        {
            InitializeComponent();
            this.DataContext = this;
            InitTimer();
            this._bgWorker.DoWork += _bgWorker_DoWork;
            this._bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
        }

        private void InitTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            // The label shows the value before it is decremented. The first tick, one second after
            // start, shows 300 and the 300th tick shows 1. The next tick finds 0, stops the timer,
            // re-enables the button and restores the caption.
            _timer.Tick += (s, e) =>
            {
                if (_countdownSeconds > 0)
                {
                    btnGetCode.Content = $"{_countdownSeconds--}秒后重发";
                }
                else
                {
                    _timer.Stop();
                    _isCountingDown = false;
                    btnGetCode.IsEnabled = true;
                    _countdownSeconds = 300; // 重置倒计时
                    btnGetCode.Content = "获取验证码";
                }
            };
        }

        /// <summary>
        /// 验证
        /// </summary>
        private void ValidatePhoneNumber()
        {
            IsPhoneValid = IsTelPhone(PhoneNumber);
        }

        private void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            if (!IsPhoneValid)
            {
                this.MessageTextBlock.Text = "请输入正确的手机号码";
                return;
            }
            // One request at a time: a click while the worker is busy is ignored.
            if (this._bgWorker.IsBusy) return;
            // The countdown starts as soon as the request is queued, before any reply.
            _isCountingDown = true;
            btnGetCode.IsEnabled = false;
            _timer.Start();
            // Item1 = 0 selects the send-code path in DoWork, and the code and referrer slots stay
            // null.
            Tuple<int, string, string, string> tuple = new Tuple<int, string, string, string>(0, PhoneNumber,null,null);
            this._bgWorker.RunWorkerAsync(tuple);
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsPhoneValid || string.IsNullOrEmpty(VerifyCode))
            {
                MessageTextBlock.Text = "请填写完整信息！";
                return;
            }

            // Exactly six digits; the same pattern also checks the optional referrer ID.
            string pattern = @"^\d{6}$";
            if (!Regex.IsMatch(VerifyCode, pattern)) {
                MessageTextBlock.Text = "请输入正确的验证码！";
                return;
            }

            if (!string.IsNullOrWhiteSpace(this.txtPersion.Text))
            {
                // The referrer must also be at least 100000, which rejects a leading zero. For
                // example, "012345" matches the pattern but parses to 12345.
                if (!Regex.IsMatch(this.txtPersion.Text, pattern) || int.Parse(this.txtPersion.Text) < 100000)
                {
                    MessageTextBlock.Text = "请输入正确的推荐人ID！";
                    return;
                }
            }

            Tuple<int, string, string, string> tuple = new Tuple<int, string, string, string>(1, PhoneNumber, VerifyCode, this.txtPersion.Text);
            // The tuple is built first, but nothing is sent while a send-code request is still
            // running; the click is simply ignored.
            if (this._bgWorker.IsBusy) return;
            this._bgWorker.RunWorkerAsync(tuple);
        }

        #region 异步请求
        /// <summary>
        /// Runs on a worker thread. The send path returns the sendMsg status as text under code 0.
        /// The login path returns code 4 with the error description when the reply has an
        /// error_code. Otherwise it returns code 1 with the token, which may be null.
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Tuple<int, string , string, string > tuple = e.Argument as Tuple<int, string, string, string>;
            if (tuple.Item1 == 0) {
                int i = DataUtil.sendMsg(tuple.Item2);
                e.Result = new Tuple<int, object>(tuple.Item1, i.ToString());
                return;
            }

            Error myerror = null;
            Token token = DataUtil.getToken(tuple.Item2, tuple.Item3,tuple.Item4, out myerror);

            if (myerror != null && myerror.error_code != null)
            {
                // The description may be null. The completed handler then shows nothing, because
                // its code-4 branch requires a payload.
                e.Result = new Tuple<int, object>(4, myerror.error_description);
                return;
            }
            e.Result = new Tuple<int, object>(tuple.Item1, token);
        }

        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                if (this.LoginComplated != null)
                    this.LoginComplated(false);
                return;
            }

            Tuple<int, object> tuple = e.Result as Tuple<int, object>;

            if (tuple.Item1 == 0) {
                // Statuses 2 and 3 show rate-limit messages; any other status leaves the message
                // line unchanged.
                int i = Convert.ToInt32(tuple.Item2);
                if (i == 2)
                {
                    MessageTextBlock.Text = "发送太频繁，请稍后再试！";
                    return;
                }
                else if (i == 3)
                {
                    MessageTextBlock.Text = "短信发送过多，请明日再试！";
                    return;
                }
                else
                {
                    return;
                }
            }
            else if (tuple.Item1 == 1)
            {
                Token token = tuple.Item2 as Token;

                if (token == null || token.access_token == null)
                {
                    if (this.LoginComplated != null)
                        this.LoginComplated(false);
                    return;
                }

                // The token is stored before LoginComplated(true) is raised, so listeners already
                // see it.
                Constant.AccessToken = token.access_token;
                APIConstant.SetToken(Constant.AccessToken);

                if (this.LoginComplated != null)
                    this.LoginComplated(true);
            }
            else if (tuple.Item1 == 4 && tuple.Item2 != null)
            {
                MessageTextBlock.Text = tuple.Item2.ToString();
            }
        }
        #endregion
    }
}
