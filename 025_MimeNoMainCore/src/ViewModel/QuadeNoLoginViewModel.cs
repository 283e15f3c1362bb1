/*
 * View model for the login screen. It signs a user in by id, and registers the account first when
 * the server reports that the user does not exist. It then stores the token and moves the main
 * region to the book selection view. AnyError, Message and IsBackgroundWorking carry progress and
 * failure for binding. Any failure is passed to the shared exception handler and then ends the
 * application.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using MimeNo.QuadeNo;
using Music.Exceptions;
using Music.HttpClient2;
using MimeNo.Utilities.Common;
using MimeNo.Utilities.Model;
using Prism.Regions;
using Unity;
using WpfFrame;
using WpfFrame.Commands;

namespace MimeNo.MainCore.ViewModel
{
    public class QuadeNoLoginViewModel : NotificationObject
    {
        private readonly IRegionManager _regionManager;
        private readonly NavigationCatalog _navigationCatalog;
        public bool AnyError
        {
            get { return _AnyError; }
            private set
            {
                if (_AnyError == value) return;
                _AnyError = value;
                OnPropertyChanged();
            }
        }
        public string Message
        {
            get { return _Message; }
            private set
            {
                if (string.Equals(_Message, value, StringComparison.Ordinal)) return;
                _Message = value;
                OnPropertyChanged();
            }
        }
        public bool IsBackgroundWorking
        {
            get { return _IsBackgroundWorking; }
            private set
            {
                if (_IsBackgroundWorking == value) return;
                _IsBackgroundWorking = value;
                OnPropertyChanged();
            }
        }
        private bool _AnyError;
        private string _Message;
        private bool _IsBackgroundWorking;
        /// <summary>
        /// 退出命令
        /// </summary>
        public DelegateCommand ExitCommand { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        [InjectionConstructor]
        public QuadeNoLoginViewModel(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;
            // Exit shuts down the whole application instead of navigating away.
            ExitCommand = new DelegateCommand(() => Application.Current.Shutdown());
        }

        public async Task LoginOrRegisterAsync(UserData userData)
        {
            try
            {
                //进行授权
                var token = await GetToken(userData);
                //保存身份令牌
                TokenBox.Default.Token = token;
                // The token and the login id are stored only after GetToken succeeds; a failure
                // skips both of them and the navigation.
                User.Default.Login = userData.UserId;
                //导航到选取曲目会话框
                _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "BookSelectView");
            }
            catch (Exception ex)
            {
                await ExceptionHandler.Default.HandleException(ex);
                // Because the application shuts down after the error is handled, a failed login
                // never returns to the login view.
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// 获取身份令牌
        /// </summary>
        /// <param name="userData"></param>
        /// <returns></returns>
        /// <exception cref="FriendlyMessageException"></exception>
        private async Task<string> GetToken(UserData userData)
        {
            string token = null;
            try
            {
                // Works as a flag. It becomes 1 only when the filtered user-not-found exception is
                // caught, and that value sends the code down the register-then-retry path below.
                int exceptionCount = 0;
                // The filter matches the exact message text. Any other exception, including
                // another FriendlyMessageException, skips registration and propagates after the
                // finally block resets the busy flag; AnyError stays false in that case.
                try
                {
                    AnyError = false;
                    Message = "正在登陆,请稍后...";
                    IsBackgroundWorking = true;
                    token = await QuadenoClient.Default.LoginAsync(userData.UserId);
                }
                catch (FriendlyMessageException exception)
                    when (exception.Message == "用户不存在,请核实用户名.")
                {
                    exceptionCount = 1;
                }

                // Registration and the second login run inside the outer try, so the busy flag
                // stays on until both finish. A second user-not-found error is not caught here.
                if (exceptionCount == 1)
                {
                    //说明用户不存在，那么需要先注册一个新用户
                    await RegisterWhenUserNotExist(userData);
                    //然后再尝试登陆
                    token = await QuadenoClient.Default.LoginAsync(userData.UserId);
                }
            }
            finally
            {
                IsBackgroundWorking = false;
            }

            // A login call that completes but returns a blank token is still a failure. The error
            // state is shown, and a FriendlyMessageException goes up to LoginOrRegisterAsync.
            if (string.IsNullOrWhiteSpace(token))
            {
                AnyError = true;
                Message = "用户登陆失败,请稍后重试.";
                throw new FriendlyMessageException("登陆失败.", "没有成功取得用户令牌");
            }

            return token;
        }

        /// <summary>
        /// 如果用户不存在，进行注册操作
        /// </summary>
        /// <param name="userData"></param>
        /// <exception cref="FriendlyMessageException"></exception>
        private static async Task RegisterWhenUserNotExist(UserData userData)
        {
            // A false result from RegisterAsync becomes an exception, so GetToken does not try to
            // log in again after a rejected registration.
            if (!await QuadenoClient.Default.RegisterAsync(userData.UserId, userData.UserName,
                    userData.CellPhoneNumberHash, userData.CompanyName))
            {
                throw new FriendlyMessageException("新用户注册失败", "云南新用户注册失败.");
            }
        }
    }
}
