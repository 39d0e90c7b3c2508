/*
 * Lets a user set a new password by proving the security answer given at sign-up. The OK handler
 * validates the form and builds a UserRegister from it. A BackgroundWorker posts that as JSON off
 * the UI thread. The completion handler runs on the UI thread, re-enables the button and either
 * closes the window or shows the reason in MessageTextBlock.
 */
using GalneTor.Common.Http;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace BraroVel.Views
{
    /// <summary>
    /// ChangePwd.xaml 的交互逻辑：通过注册时的密保问题找回密码
    /// </summary>
    public partial class ChangePwd : Window
    {
        /// <summary>
        /// 修改类型，随请求一起发送
        /// </summary>
        private readonly string _type;

        /// <summary>
        /// One worker per window, shared by the click and completion handlers.
        /// </summary>
        private BackgroundWorker _bgWorker = new BackgroundWorker();

        public ChangePwd(string type)
        {
            InitializeComponent();
            Topmost = true;
            _type = type;
            // Item 0 is selected at start, but Validate rejects any SelectedIndex of 0 or less, so
            // the first question acts as a prompt and the user must pick another.
            cbQuestion.ItemsSource = Registration.Questions;
            cbQuestion.SelectedIndex = 0;
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// 与注册相同的规则，返回第一个错误；全部通过时为 null
        /// </summary>
        private string Validate()
        {
            string user = txtUser.Text;
            string password = passwordBox.Password;
            if (string.IsNullOrWhiteSpace(user)) return "用户名不能为空";
            if (user.Length < 4) return "用户名长度不能少于4个字符";
            if (user.Length > 20) return "用户名长度不能超过20个字符";
            // Anchored at both ends, so every character must be an ASCII letter, digit or
            // underscore: "user_1" passes, "user-1" fails.
            if (!Regex.IsMatch(user, @"^[a-zA-Z0-9_]+$")) return "用户名只能包含字母、数字和下划线";
            if (cbQuestion.SelectedIndex <= 0) return "请选择一个密保问题";
            if (string.IsNullOrWhiteSpace(txtAnswer.Text)) return "请输入密保答案";
            if (txtAnswer.Text.Length < 2) return "密保答案长度不能少于2个字符";
            if (string.IsNullOrWhiteSpace(password)) return "密码不能为空";
            if (password.Length < 6) return "密码长度不能少于6个字符";
            // Needs at least one letter and one digit anywhere: "abcdef" fails, "abc123" passes.
            if (!Regex.IsMatch(password, @"[A-Za-z]") || !Regex.IsMatch(password, @"\d")) return "密码必须包含字母和数字";
            if (confirmPasswordBox.Password != password) return "两次输入的密码不一致";
            return null;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            string error = Validate();
            // An empty text clears a message left by an earlier attempt once the form is valid.
            MessageTextBlock.Text = error ?? "";
            // RunWorkerAsync throws InvalidOperationException while the worker is busy, so a
            // second click during a request just returns.
            if (error != null || _bgWorker.IsBusy)
            {
                return;
            }
            var req = new UserRegister()
            {
                userName = txtUser.Text,
                password = passwordBox.Password,
                securityQuestion = cbQuestion.SelectedItem as string,
                securityAnswer = txtAnswer.Text,
                tenantId = APIConstant.TenantId,
            };
            btn_ok.IsEnabled = false;
            _bgWorker.RunWorkerAsync(req);
        }

        /// <summary>
        /// 应答：2 成功，1 用户名或密保答案不正确，其它为失败
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string body = JsonConvert.SerializeObject(e.Argument);
            e.Result = HttpUtil.Post(APIConstant.USER_CHANGE_PWD + "?type=" + _type, body, null, APIConstant.DEFAULT_HEADER);
        }

        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btn_ok.IsEnabled = true;
            int code;
            // A null or non-numeric reply leaves code at 0, which falls through to the generic
            // failure text, e.g. "abc" gives "修改失败!".
            int.TryParse(e.Result as string, out code);
            if (code == 2)
            {
                MessageBox.Show("密码已修改，请登录！", "修改成功", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
                return;
            }
            MessageTextBlock.Text = code == 1 ? "用户名或密保答案不正确" : "修改失败!";
        }

        private void btn_colse_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
