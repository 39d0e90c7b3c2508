/*
 * Runs a registration window that binds to its own properties, checks each field as it changes,
 * and submits the form over HTTP. Each input setter stores the value, runs that field's validator
 * to set a matching error string, then recomputes overall validity so the register command can
 * turn on or off. The password boxes feed their values in through change handlers instead of
 * bindings. Submitting checks every field again, builds a UserRegister request and hands it to a
 * BackgroundWorker. When the worker finishes, the completion handler turns the returned code into
 * a message and closes the window on success.
 */
using GalneTor.Common.Http;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BraroVel.Views
{
    /// <summary>
    /// Registration.xaml 的交互逻辑
    /// </summary>
    public partial class Registration : Window, INotifyPropertyChanged
    {
        #region 字段和属性
        /// <summary>
        /// Backing fields for the bound inputs. Each error field is null or empty while its input
        /// is valid and holds a message otherwise.
        /// </summary>
        private string _username;
        private string _password;
        private string _confirmPassword;
        private string _email;
        private string _selectedSecurityQuestion;
        private string _securityAnswer;
        private string _usernameError;
        private string _passwordError;
        private string _confirmPasswordError;
        private string _emailError;
        private string _securityQuestionError;
        private string _securityAnswerError;
        private string _pid;

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
                ValidateUsername();
                CheckIfAllFieldsValid();
            }
        }

        /// <summary>
        /// Set only from PasswordBox_PasswordChanged. Changing it also re-runs the confirmation
        /// check, so typing abc123 after the confirm box already holds abc123 clears the mismatch
        /// message.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                ValidatePassword();
                ValidateConfirmPassword();
                CheckIfAllFieldsValid();
            }
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                ValidateConfirmPassword();
                CheckIfAllFieldsValid();
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
                ValidateEmail();
                CheckIfAllFieldsValid();
            }
        }

        public string SelectedSecurityQuestion
        {
            get => _selectedSecurityQuestion;
            set
            {
                _selectedSecurityQuestion = value;
                OnPropertyChanged(nameof(SelectedSecurityQuestion));
                ValidateSecurityQuestion();
                CheckIfAllFieldsValid();
            }
        }

        public string SecurityAnswer
        {
            get => _securityAnswer;
            set
            {
                _securityAnswer = value;
                OnPropertyChanged(nameof(SecurityAnswer));
                ValidateSecurityAnswer();
                CheckIfAllFieldsValid();
            }
        }

        /// <summary>
        /// Error setters only notify and never trigger validation, so a validator can assign them
        /// without re-entering itself.
        /// </summary>
        public string UsernameError
        {
            get => _usernameError;
            set
            {
                _usernameError = value;
                OnPropertyChanged(nameof(UsernameError));
            }
        }

        public string PasswordError
        {
            get => _passwordError;
            set
            {
                _passwordError = value;
                OnPropertyChanged(nameof(PasswordError));
                // Besides the change notification, this also shows or collapses the password error
                // text directly.
                UpdatePasswordErrorVisibility();
            }
        }

        public string ConfirmPasswordError
        {
            get => _confirmPasswordError;
            set
            {
                _confirmPasswordError = value;
                OnPropertyChanged(nameof(ConfirmPasswordError));
            }
        }

        public string EmailError
        {
            get => _emailError;
            set
            {
                _emailError = value;
                OnPropertyChanged(nameof(EmailError));
            }
        }

        public string SecurityQuestionError
        {
            get => _securityQuestionError;
            set
            {
                _securityQuestionError = value;
                OnPropertyChanged(nameof(SecurityQuestionError));
            }
        }

        public string SecurityAnswerError
        {
            get => _securityAnswerError;
            set
            {
                _securityAnswerError = value;
                OnPropertyChanged(nameof(SecurityAnswerError));
            }
        }
        /// <summary>
        /// Pid has no validator and is copied unchanged into the register request.
        /// </summary>
        public string Pid
        {
            get => _pid;
            set
            {
                _pid = value;
                OnPropertyChanged(nameof(Pid));// 触发绑定
            }
        }

        /// <summary>
        /// Once the constructor runs, this refers to the shared static Questions list. Index 0 is
        /// the prompt entry, which validation treats as no choice made.
        /// </summary>
        public List<string> SecurityQuestions { get; private set; }

        /// <summary>
        /// 密保问题列表，找回密码时同样使用
        /// </summary>
        public static readonly List<string> Questions = new List<string>
        {
            "请选择密保问题,用于找回密码",
            "您母亲的姓名是什么？",
            "您父亲的姓名是什么？",
            "您的出生地是哪里？",
            "您的小学名称是什么？",
            "您的第一辆汽车品牌是什么？",
            "您最喜欢的电影是什么？"
        };

        /// <summary>
        /// Created on first access, with Register as the action and IsAllFieldsValid as the
        /// can-execute test.
        /// </summary>
        private System.Windows.Input.ICommand _registerCommand;
        public System.Windows.Input.ICommand RegisterCommand
        {
            get
            {
                if (_registerCommand == null)
                {
                    _registerCommand = new RelayCommand(
                        Register,
                        IsAllFieldsValid);
                }
                return _registerCommand;
            }
        }

        /// <summary>
        /// Last computed validity, starting false. CheckIfAllFieldsValid compares against it so the
        /// command is re-queried only when the result flips.
        /// </summary>
        public bool IsAllFieldsValidFlag { get; private set; }
        #endregion

        // 后台工作者
        private BackgroundWorker _bgWorker;
        public Registration()
        {
            this.InitializeComponent();

            Topmost = true;

            // Binding paths in the XAML resolve against this window's own properties.
            this.DataContext = this;

            // 初始化后台工作者
            _bgWorker = new BackgroundWorker();
            _bgWorker.DoWork -= _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted -= _bgWorker_RunWorkerCompleted;
            // DoWork runs on a pool thread. RunWorkerCompleted is raised through the
            // synchronization context captured when RunWorkerAsync is called from the UI, which
            // lets that handler touch controls.
            _bgWorker.DoWork += _bgWorker_DoWork;
            _bgWorker.RunWorkerCompleted += _bgWorker_RunWorkerCompleted;

            // 初始化安全问题列表
            SecurityQuestions = Questions;
            // The auto-property does not notify, so notification is raised here by hand. The list
            // must be in place before the default selection below, because that setter's
            // validation reads SecurityQuestions[0]. Selecting the placeholder also makes
            // SecurityQuestionError non-empty from the start.
            OnPropertyChanged(nameof(SecurityQuestions));

            // 设置默认选择
            SelectedSecurityQuestion = SecurityQuestions[0];
            // Both password boxes start empty, so their watermarks start visible; the
            // PasswordChanged handlers keep them in step afterwards.
            passwordWatermark.Visibility = Visibility.Visible;
            confirmPasswordWatermark.Visibility = Visibility.Visible;
        }

        #region 事件处理

        /// <summary>
        /// Copies the typed text into Password, because PasswordBox.Password is not a dependency
        /// property and cannot be bound. Hides the watermark once any non-whitespace text exists.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                Password = passwordBox.Password;
                passwordWatermark.Visibility = string.IsNullOrWhiteSpace(passwordBox.Password) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pattern for the confirmation box; whitespace-only input keeps the watermark shown.
        /// </summary>
        private void ConfirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox confirmPasswordBox)
            {
                ConfirmPassword = confirmPasswordBox.Password;
                confirmPasswordWatermark.Visibility = string.IsNullOrWhiteSpace(confirmPasswordBox.Password) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only shows a message; closing the window from the link is done by Hyperlink_Click.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            MessageBox.Show("跳转到登录窗口");
        }

        #region 验证逻辑

        /// <summary>
        /// Checks run in order and stop at the first failure: blank, under 4, over 20, then
        /// characters. For example, ab fails on length, user-1 fails on the hyphen, and ab_1 passes
        /// and clears the error.
        /// </summary>
        private void ValidateUsername()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                UsernameError = "用户名不能为空";
                return;
            }

            if (Username.Length < 4)
            {
                UsernameError = "用户名长度不能少于4个字符";
                return;
            }

            if (Username.Length > 20)
            {
                UsernameError = "用户名长度不能超过20个字符";
                return;
            }

            if (!Regex.IsMatch(Username, @"^[a-zA-Z0-9_]+$"))
            {
                UsernameError = "用户名只能包含字母、数字和下划线";
                return;
            }

            UsernameError = string.Empty;
        }

        /// <summary>
        /// Requires at least 6 characters with at least one ASCII letter and one digit anywhere.
        /// abc123 passes, abcdef fails the digit test, and 12345 fails on length first.
        /// </summary>
        private void ValidatePassword()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                PasswordError = "密码不能为空";
                return;
            }

            if (Password.Length < 6)
            {
                PasswordError = "密码长度不能少于6个字符";
                return;
            }

            if (!Regex.IsMatch(Password, @"[A-Za-z]")
                || !Regex.IsMatch(Password, @"\d"))
            {
                PasswordError = "密码必须包含字母和数字";
                return;
            }

            PasswordError = string.Empty;
        }

        /// <summary>
        /// Compares against the current Password with ordinal string equality, so a difference only
        /// in case counts as a mismatch.
        /// </summary>
        private void ValidateConfirmPassword()
        {
            if (string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                ConfirmPasswordError = "请确认密码";
                return;
            }

            if (ConfirmPassword != Password)
            {
                ConfirmPasswordError = "两次输入的密码不一致";
                return;
            }

            ConfirmPasswordError = string.Empty;
        }

        private void ValidateEmail()
        {
            if (!string.IsNullOrWhiteSpace(Email) &&
                !Regex.IsMatch(Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                EmailError = "请输入有效的电子邮箱地址";
                return;
            }

            EmailError = string.Empty;
        }

        /// <summary>
        /// Compares by string equality against the entry at index 0, so leaving the prompt text
        /// selected counts as not chosen.
        /// </summary>
        private void ValidateSecurityQuestion()
        {
            if (SelectedSecurityQuestion == SecurityQuestions[0])
            {
                SecurityQuestionError = "请选择一个密保问题";
                return;
            }

            SecurityQuestionError = string.Empty;
        }

        /// <summary>
        /// Rejects blank answers and answers shorter than 2 characters; a single character such as
        /// A fails on length.
        /// </summary>
        private void ValidateSecurityAnswer()
        {
            if (string.IsNullOrWhiteSpace(SecurityAnswer))
            {
                SecurityAnswerError = "请输入密保答案";
                return;
            }

            if (SecurityAnswer.Length < 2)
            {
                SecurityAnswerError = "密保答案长度不能少于2个字符";
                return;
            }

            SecurityAnswerError = string.Empty;
        }

        /// <summary>
        /// Requires every error string to be empty and the mandatory inputs to be non-blank. The
        /// second group matters because a field whose setter never ran still has a null error,
        /// which would pass on its own. Email is left out of the required inputs, matching its
        /// optional validator. The parameter is ignored, which lets the command and
        /// CheckIfAllFieldsValid share this method.
        /// </summary>
        private bool IsAllFieldsValid(object parameter)
        {
            return string.IsNullOrEmpty(UsernameError) &&
                   string.IsNullOrEmpty(PasswordError) &&
                   string.IsNullOrEmpty(ConfirmPasswordError) &&
                   string.IsNullOrEmpty(EmailError) &&
                   string.IsNullOrEmpty(SecurityQuestionError) &&
                   string.IsNullOrEmpty(SecurityAnswerError) &&
                   !string.IsNullOrWhiteSpace(Username) &&
                   !string.IsNullOrWhiteSpace(Password) &&
                   !string.IsNullOrWhiteSpace(ConfirmPassword) &&
                   !string.IsNullOrWhiteSpace(SecurityAnswer) &&
                   SelectedSecurityQuestion != SecurityQuestions[0];
        }

        /// <summary>
        /// Called from each input setter after that field's validator.
        /// </summary>
        private void CheckIfAllFieldsValid()
        {
            // 检查是否所有字段都通过验证
            bool allFieldsValid = IsAllFieldsValid(null);

            // 只有当状态变化时才触发命令更新
            if (allFieldsValid != IsAllFieldsValidFlag)
            {
                // The flag is updated before notifying so bindings read the new value.
                // RaiseCanExecuteChanged then makes the button query IsAllFieldsValid again.
                IsAllFieldsValidFlag = allFieldsValid;
                OnPropertyChanged(nameof(IsAllFieldsValidFlag));
                ((RelayCommand)RegisterCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The null check covers calls made before the named element from the XAML exists.
        /// </summary>
        private void UpdatePasswordErrorVisibility()
        {
            if (passwordErrorText != null)
            {
                passwordErrorText.Visibility =
                    string.IsNullOrWhiteSpace(PasswordError) ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion

        #region 命令和回调
        private static ILog logger = LogManager.GetLogger("MainLog");
        /// <summary>
        /// Command action. It runs every validator again so fields the user never touched show
        /// their error messages, then stops with a dialog if anything still fails.
        /// </summary>
        private void Register(object parameter)
        {
            // 验证所有字段
            ValidateUsername();
            ValidatePassword();
            ValidateConfirmPassword();
            ValidateEmail();
            ValidateSecurityQuestion();
            ValidateSecurityAnswer();

            // 最后再次检查验证状态
            if (!IsAllFieldsValid(null))
            {
                MessageBox.Show("请修正表单中的错误后再提交", "注册失败",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // 执行注册逻辑
            try
            {
                // Builds the payload from the bound values plus the tenant id constant; Email may
                // be empty here because it is optional.
                var req = new UserRegister()
                {
                    userName = Username,
                    password = Password,
                    email = Email,
                    securityQuestion = SelectedSecurityQuestion,
                    securityAnswer = SecurityAnswer,
                    pid = Pid,
                    tenantId = APIConstant.TenantId,
                };

                // Disabling the button before starting stops a second click from starting the
                // worker while it is busy; the completion handler turns it back on.
                btn_register.IsEnabled = false;
                _bgWorker.RunWorkerAsync(req);
            }
            catch (Exception ex)
            {
                // An exception thrown while building the request or starting the worker ends up
                // here as a dialog.
                MessageBox.Show($"注册失败: {ex.Message}", "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs after DoWork. The button is turned back on first, so it is usable after every
        /// outcome below.
        /// </summary>
        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btn_register.IsEnabled = true;

            if (e.Result == null)
            {
                MessageBox.Show("注册失败!", "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The result is converted to int: 0 means a general failure, 1 means the user name is
            // taken, and any other value reaches the success message and closes the window.
            int code = Convert.ToInt32(e.Result);
            if (code == 0)
            {
                MessageBox.Show("注册失败!", "错误",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (code == 1)
            {
                MessageBox.Show("用户名已存在，请换一个再注册！", "注册失败",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("注册成功，请登录！", "注册成功",
                    MessageBoxButton.OK, MessageBoxImage.Information);

            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. It serializes the request to JSON and
        /// posts it to the registration endpoint; whatever HttpUtil.Post returns becomes e.Result
        /// for the completion handler.
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var arg = e.Argument as UserRegister;
            if (arg == null)
            {
                // -1 marks an argument that is not a UserRegister.
                e.Result = -1;
                return;
            }

            string body = JsonConvert.SerializeObject(arg);
            e.Result = HttpUtil.Post(APIConstant.USER_REGISTER, body,
                null, APIConstant.DEFAULT_HEADER);
        }
        #endregion
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass names explicitly with nameof; CallerMemberName fills in the name only when
        /// a property calls this without an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btn_colse_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the window be dragged by pressing on the grid; DragMove must be called while the
        /// left button is down.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Closing the window is the whole action of this link.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
