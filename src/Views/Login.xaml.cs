/*
 * Signs a user in with an account and password. Button_Click checks both fields, disables the
 * buttons and hands the pair to a BackgroundWorker, which calls DataUtil.getToken and returns a
 * code-and-payload tuple. When the token has an access_token, it is stored globally and
 * LoginComplated(true) is raised. On an error the message is shown, and for a wrong-credential
 * reply the register button turns into a recovery button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BraroVel.Common;

namespace BraroVel.Views
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : UserControl
    {
        public delegate void LoginComplatedHandler(bool state); //声明委托，一般可在类名前添加 public 关键字。
        public event LoginComplatedHandler LoginComplated;

        /// <summary>
        /// 异步请求
        /// </summary>
        private BackgroundWorker _bgWorker = new BackgroundWorker();

        /// <summary>
        /// 注册窗口
        /// </summary>
        private Registration rgWin;

        private ChangePwd cpWin;

        public Login()
        {
            InitializeComponent();

            this._bgWorker.DoWork -= _bgWorker_DoWork;
            this._bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;

            this._bgWorker.DoWork += _bgWorker_DoWork;
            this._bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(this.txtAcount.Text) || string.IsNullOrWhiteSpace(this.txtPwd.Text))
            {
                this.MessageTextBlock.Text = "请填写完整信息！";
                return;
            }

            // Both buttons stay disabled until the request finishes. Every reply but a success
            // enables them again.
            this.btn_register.IsEnabled = this.btn_login.IsEnabled = false;
            this.btn_login.Content = "登录中……";

            // Item1 is the account and Item2 the password; DoWork reads them back in that order.
            Tuple<string, string> tuple = new Tuple<string, string>(this.txtAcount.Text, this.txtPwd.Text);
            this._bgWorker.RunWorkerAsync(tuple);
        }

        private void lb_reg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            // The button's caption decides what it opens. While the caption still reads "点此注册", it
            // opens the registration window. Otherwise it opens the password change window, which
            // is what the button leads to after a wrong-credential reply.
            if (this.btn_register.Content.Equals("点此注册"))
            {
                rgWin = new Registration();
                rgWin.Show();
            }
            else {
                cpWin = new ChangePwd("0");
                cpWin.Show();
            }
        }

        /// <summary>
        /// The result is a (code, payload) pair: 1 carries the Token, 4 carries the server's error
        /// description, or a general failure text when the server gave none.
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {     
            Tuple<string,string> tuple = e.Argument as Tuple<string, string>;

            Error myerror = null;
            Token token = DataUtil.getToken(tuple.Item1, tuple.Item2, out myerror);

            // A reply counts as an error only when it carries an error_code; an Error object
            // without one falls through to the token branch.
            if (myerror != null && myerror.error_code != null)
            {
                e.Result = new Tuple<int, object>(4, myerror.error_description ?? "登录失败，请稍后再试！");
                return;
            }
            e.Result = new Tuple<int, object>(1, token);
        }

        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null result raises LoginComplated(false) and leaves the form as it is.
            if (e.Result == null)
            {
                if (this.LoginComplated != null)
                    this.LoginComplated(false);
                return;
            }

            Tuple<int, object> tuple = e.Result as Tuple<int, object>;
            if (tuple.Item1 == 1)
            {
                Token token = tuple.Item2 as Token;

                // Code 1 still needs an access_token, and a missing one is handled as a failed
                // login.
                if (token == null || token.access_token == null)
                {
                    this.btn_register.IsEnabled = this.btn_login.IsEnabled = true;
                    this.btn_login.Content = "登录";
                    this.MessageTextBlock.Text = "登录失败，请稍后再试！";
                    if (this.LoginComplated != null)
                        this.LoginComplated(false);
                    return;
                }

                // The token is stored before LoginComplated(true) is raised, so listeners already
                // find it in Constant.AccessToken and APIConstant.
                Constant.AccessToken = token.access_token;
                APIConstant.SetToken(Constant.AccessToken);

                if (this.LoginComplated != null)
                    this.LoginComplated(true);
            }
            else if (tuple.Item1 == 4 && tuple.Item2 != null)
            {
                this.btn_register.IsEnabled = this.btn_login.IsEnabled = true;
                this.btn_login.Content = "登录";

                // Only this exact server text, which says the user name or password is wrong,
                // switches the register button to recovery. The change stays in place for later
                // attempts.
                if (tuple.Item2.ToString().Equals("用户名或密码不正确"))
                {
                    this.lb_register.Content = "忘记密码？";
                    this.btn_register.Content = "点此找回";
                }

                this.MessageTextBlock.Text = tuple.Item2.ToString();
            }
        }
    }
}
