/*
 * Backs a password reset done by SMS code. Load creates a one-second timer. SendCheckCode checks
 * Phone, asks SmsClient for a code, and on success disables sending and starts a 60-second
 * countdown shown through Text. Timer_Elapsed counts down and re-enables sending at zero. Ok
 * checks the code and new password, calls UserClient.ChangePasswordAsync, and on success returns
 * to LoginView; Cancel and Return go there too. Load must run before SendCheckCode or Unload,
 * since both use the timer it creates. Input problems surface as FriendlyMessageException.
 */
using Music.Exceptions;
using Music.HttpClient2.Http;
using Music.HttpClient2.Sms;
using Music.HttpClient2.User;
using Prism.Regions;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using Unity;
using Music.Net.Http;
using System;
using System.Threading.Tasks;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using MimeNo.MemoryData;
using WpfFrame.Common;
using Whiteboard2;

namespace MimeNo.MainCore.ViewModel
{
    //修改密码视图模型
    public class ChangePwdViewModel : NotificationObject
    {


        [InjectionConstructor]
        public ChangePwdViewModel(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;
            // Load and Unload are meant to be bound to the view's loaded and unloaded events; they
            // create and discard the timer that the send command relies on.
            LoadedCommand = new DelegateCommand(Load);
            UnLoadedCommand = new DelegateCommand(Unload);
            OkCommand = new DelegateCommand(async () => { await Ok(); });
            CancelCommand = new DelegateCommand(Cancel);
            SendCheckCodeCommand = new DelegateCommand(async () => { await SendCheckCode(); });
            ReturnCommand = new DelegateCommand(Return);
        }

        //帮助词典中的资源id
        public string HelpResourceId { get; } = "PASSWORD";


        /// <summary>
        /// Entered phone number. SendCheckCode requires it to be non-blank and exactly 11
        /// characters long, and Ok passes it on unchanged.
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }
        public string CheckCode
        {
            get => _checkCode;
            set
            {
                if (string.Equals(_checkCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _checkCode = value;
                OnPropertyChanged(nameof(CheckCode));
            }
        }


        /// <summary>
        /// The field starts as "" rather than null. Ok requires at least 6 characters.
        /// </summary>
        public string Pwd
        {
            get => _pwd;
            set
            {
                if (string.Equals(_pwd, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pwd = value;
                OnPropertyChanged(nameof(Pwd));
            }
        }

        /// <summary>
        /// Label for the send action: "发送验证码" after Load, then the remaining seconds such as "59s"
        /// during the countdown, then "重新发送" when it ends.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }


        /// <summary>
        /// 是否允许发送验证码
        /// </summary>
        public bool CanSend
        {
            // False from a successful send until the countdown reaches zero.
            get => _canSend;
            set
            {
                if (_canSend == value)
                {
                    return;
                }
                _canSend = value;
                OnPropertyChanged(nameof(CanSend));
            }
        }



        #region "视图方法"
        /// <summary>
        /// 装载触发的行为
        /// </summary>
        public ICommand LoadedCommand { get => _LoadedCommand; set { if (object.Equals(_LoadedCommand, value)) return; _LoadedCommand = value; OnPropertyChanged("LoadedCommand"); } }


        /// <summary>
        /// 关闭触发的行为
        /// </summary>
        public ICommand UnLoadedCommand { get => _UnLoadedCommand; set { if (object.Equals(_UnLoadedCommand, value)) return; _UnLoadedCommand = value; OnPropertyChanged("UnLoadedCommand"); } }


        /// <summary>
        /// 点击发送验证码触发的行为
        /// </summary>
        public ICommand SendCheckCodeCommand { get => _SendCheckCodeCommand; set { if (object.Equals(_SendCheckCodeCommand, value)) return; _SendCheckCodeCommand = value; OnPropertyChanged("SendCheckCodeCommand"); } }


        /// <summary>
        /// 点击提交新密码
        /// </summary>
        public ICommand OkCommand { get => _OkCommand; set { if (object.Equals(_OkCommand, value)) return; _OkCommand = value; OnPropertyChanged("OkCommand"); } }


        /// <summary>
        /// 点击取消按钮
        /// </summary>
        public ICommand CancelCommand { get => _CancelCommand; set { if (object.Equals(_CancelCommand, value)) return; _CancelCommand = value; OnPropertyChanged("CancelCommand"); } }


        /// <summary>
        /// 点击返回触发的行为
        /// </summary>
        public ICommand ReturnCommand { get => _ReturnCommand; set { if (object.Equals(_ReturnCommand, value)) return; _ReturnCommand = value; OnPropertyChanged("ReturnCommand"); } }
        #endregion


        #region "方法"
        /// <summary>
        /// 载入后的逻辑
        /// </summary>
        private void Load()
        {
            // Each load resets the label and counter and builds a fresh timer, so reopening the
            // view starts clean.
            Text = "发送验证码";
            _ticks = 60;
            _timer = new Timer()
            {
                Interval = 1000
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Text and CanSend
            // change off the UI thread.
            _timer.Elapsed += Timer_Elapsed;
            CanSend = true;
        }

        /// <summary>
        /// 定时发送验证码的时间到达时要做的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Trace: a send sets _ticks to 60. The first tick shows "59s", and after 60 ticks
            // _ticks is 0, so the label switches to "重新发送" and sending is allowed again.
            _ticks--;
            Text = _ticks.ToString() + "s";
            if (_ticks == 0)
            {
                Text = "重新发送";
                // Stop and setting Enabled to false both halt the timer, so no further ticks push
                // _ticks below zero.
                _timer.Stop();
                _timer.Enabled = false;
                CanSend = true;
            }
        }

        /// <summary>
        /// 卸载后的逻辑
        /// </summary>
        private void Unload()
        {
            // Drops the timer, so after this only a new Load can make SendCheckCode work again.
            _timer.Stop();
            _timer = null;
            return;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task SendCheckCode()
        {
            // These checks sit outside the try, so their messages reach the caller unchanged
            // rather than being replaced by the send-failure text.
            if (string.IsNullOrWhiteSpace(Phone))
            {
                throw new FriendlyMessageException("请输入手机号.");
            }
            // Only the character count is checked; the content is not checked for digits.
            if (Phone.Length != 11)
            {
                throw new FriendlyMessageException("手机号长度错误.");
            }
            // The "验证码发送失败." thrown for a false result is caught by the catch below and rethrown
            // with the same message, the original as the inner exception.
            try
            {
                bool sendResult = await SmsClient.Default.AskVerificationCodeAsync(Phone);
                if (sendResult)
                {
                    CanSend = false;
                    // The counter is reset on every send, so each countdown restarts at 60 even
                    // after an earlier one ended.
                    _ticks = 60;
                    _timer.Enabled = true;
                    _timer.Start();
                }
                else
                {
                    throw new FriendlyMessageException("验证码发送失败.");
                }

                return;
            }
            catch (Exception ex)
            {
                throw new FriendlyMessageException("验证码发送失败.", ex);
            }
        }

        /// <summary>
        /// 完成修改密码
        /// </summary>
        /// <returns></returns>
        /// <exception cref="FriendlyMessageException"></exception>

        private async System.Threading.Tasks.Task Ok()
        {
            // IsNullOrEmpty lets a whitespace-only code through to the server.
            if (string.IsNullOrEmpty(CheckCode))
            {
                throw new FriendlyMessageException("请输入验证码.");
            }
            if (string.IsNullOrEmpty(Pwd))
            {
                throw new FriendlyMessageException("请输入新密码.");
            }
            // For example, "12345" is rejected and "123456" is accepted.
            if (Pwd.Length < 6)
            {
                throw new FriendlyMessageException("密码长度不能少于6位.");
            }
            try
            {
                // Phone is not checked again here; whatever is in the field is sent with the code
                // and password.
                bool changeResult = await UserClient.Default.ChangePasswordAsync(Phone, CheckCode, Pwd);
                if (changeResult)
                {
                    // The success box is awaited before navigating, so the user sees it before
                    // being returned to LoginView.
                    await MessageBoxManager.Default.ShowTextMessageBox("修改成功");

                    _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "LoginView");

                }
                else
                {
                    // A false result keeps the user on this screen with their input intact so they
                    // can retry.
                    await MessageBoxManager.Default.ShowTextMessageBox("修改失败,请稍后重试.");
                }


            }
            catch (Exception ex)
            {
                throw new FriendlyMessageException("修改失败,请稍后重试.", ex);
            }
        }

        /// <summary>
        /// 取消回到登录
        /// </summary>
        private void Cancel()
        {
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "LoginView");
        }

        /// <summary>
        /// 返回登录
        /// </summary>
        private void Return()
        {
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "LoginView");
        }

        #endregion
        #region "私有字段"
        /// <summary>
        /// Created by Load and set to null by Unload; SendCheckCode and Timer_Elapsed both assume
        /// it exists.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Seconds left in the countdown, set to 60 on load and on each successful send.
        /// </summary>
        private int _ticks;
        private readonly IRegionManager _regionManager;
        private readonly NavigationCatalog _navigationCatalog;
        private string _phone;
        private string _checkCode;
        private string _pwd = "";
        private string _text;
        /// <summary>
        /// Starts true so sending is allowed even before Load runs.
        /// </summary>
        private bool _canSend = true;
        private ICommand _LoadedCommand;
        private ICommand _UnLoadedCommand;
        private ICommand _SendCheckCodeCommand;
        private ICommand _OkCommand;
        private ICommand _CancelCommand;
        private ICommand _ReturnCommand;
        #endregion
    }
}
