/*
 * Backs the login screen: the user types a user number and password, the login command checks
 * them, signs in through the login and user clients on a worker task, and, on success, stores the
 * token in the shared user, goes to the classroom view and records the user. Load and unload
 * events turn the login command on and off and refill or clear the fields. Other commands go to
 * the password-change view or shut down the application.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BaseExtensions;
using Music.Exceptions;
using Music.HttpClient2;
using Music.HttpClient2.Oauth;
using Music.HttpClient2.User;
using MimeNo.Utilities.Model;
using MimeNo.Utilities.Xml;
using Prism.Regions;
using Unity;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;

namespace MimeNo.MainCore.ViewModel
{
    /// <summary>
    /// 登录视图模型
    /// </summary>
    public class LoginViewModel : NotificationObject
    {
        #region 字段和构造函数

        /// <summary>
        /// 区域管理器接口
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// 导航目录
        /// </summary>
        private readonly NavigationCatalog _navigationCatalog;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="regionManager">区域管理器接口</param>
        /// <param name="navigationCatalog">导航目录</param>
        [InjectionConstructor]
        public LoginViewModel(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;
            LoadedCommand = new DelegateCommand(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            // The lambda awaits LoginAsync, so a validation or sign-in exception leaves the
            // command as the awaited task's failure; the command starts active before any load
            // event runs.
            LoginCommand = new DelegateCommand(async () => await LoginAsync()) {IsActive = true};
            ChangePwdCommand = new DelegateCommand(ChangePwd);
            CloseWindowCommand = new DelegateCommand(CloseWindow) {IsActive = true};
        }

        /// <summary>
        /// 页面离开时
        /// </summary>
        private void UnLoaded()
        {
            // Leaving the page turns login off and wipes the password, so the next visit starts
            // with an empty password box.
            LoginCommand.IsActive = false;
            Password = string.Empty;
        }

        /// <summary>
        /// 页面加载时
        /// </summary>
        private void Loaded()
        {
            LoginCommand.IsActive = true;
            // The user number field starts with the last user that XmlHelper returns.
            UserNumber = XmlHelper.GetLastestLoginUser();
        }

        #endregion

        #region 属性及命令

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand
        {
            get { return _loadedCommand; }
            set
            {
                // The setter returns early on an equal value, so change notification fires only on
                // a real change.
                if (Equals(_loadedCommand, value)) return;
                _loadedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 离开命令
        /// </summary>
        public DelegateCommand UnLoadedCommand
        {
            get { return _unLoadedCommand; }
            set
            {
                if (Equals(_unLoadedCommand, value)) return;
                _unLoadedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 登录命令
        /// </summary>
        public DelegateCommand LoginCommand
        {
            get { return _loginCommand; }
            set
            {
                if (Equals(_loginCommand, value)) return;
                _loginCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public DelegateCommand CloseWindowCommand
        {
            get { return _closeWindowCommand; }
            set
            {
                if (Equals(_closeWindowCommand, value)) return;
                _closeWindowCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 修改密码命令
        /// </summary>
        public DelegateCommand ChangePwdCommand
        {
            get { return _changePwdCommand; }
            set
            {
                if (Equals(_changePwdCommand, value)) return;
                _changePwdCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserNumber
        {
            get { return _userNumber; }
            set { SetProperty(ref _userNumber, value); }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public string HelpResourceId { get; } = "LOGIN";

        #endregion

        #region 方法

        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        private async Task LoginAsync()
        {
            Check();
            await OnlineLogin();
        }

        /// <summary>
        /// 联机登录
        /// </summary>
        /// <returns></returns>
        private async Task OnlineLogin()
        {
            // The hash is worked out before the wait box shows, from the input right-rotated by 3
            // characters; Check has already turned away empty input, so the rotation never divides
            // by a zero length.
            var md5OfUserNumberAndPassword = Md5.GetMd5(StringRightShift(UserNumber + Password, 3));
            var waitingViewModel = MessageBoxManager.Default.ShowWaitingMessageBox("正在登录，请稍候...", "", false);
            try
            {
                // Sign-in runs on a worker task; if it throws, none of the following steps run and
                // the error passes on after the wait box closes.
                var user = await SignInAsync();
                User.Default.LoginToken = user.LoginToken;
                User.Default.Login = UserNumber;
                User.Default.IsLocal = false;
                _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "ChooseClsRoomView");
                // The user is recorded only after a successful sign-in and navigation.
                XmlHelper.AddOrUpdateUser(UserNumber, md5OfUserNumberAndPassword);
            }
            finally
            {
                // The wait box closes whether sign-in succeeds or throws.
                MessageBoxManager.Default.CloseMessageBox(waitingViewModel);
            }
        }

        /// <summary>
        /// 异步登录
        /// </summary>
        /// <returns></returns>
        private Task<User> SignInAsync()
        {
            // Task.Run takes the async SignIn and returns its inner task, so callers await the
            // finished User.
            return Task.Run(SignIn);
        }

        /// <summary>
        /// 登录（异步）
        /// </summary>
        private async Task<User> SignIn()
        {
            var user = new User();
            var loginToken = await LoginClient.Default.LoginAsync(
                UserNumber,
                Password,
                "YOUR_CLIENT_ID",
                "YOUR_CLIENT_SECRET");
            user.Login = UserNumber;
            user.Password = Password;
            user.LoginToken = loginToken;
            // The token goes into TokenBox before the user-detail request is made.
            TokenBox.Default.Token = loginToken;
            var userDetail = await UserClient.Default.GetCurrentUserDetailAsync();
            // A blank SpecialVersion, or one equal to Setting.SpecialVersion ignoring case, lets
            // the user in; any other value throws instead of returning the user.
            if (string.IsNullOrWhiteSpace(userDetail.SpecialVersion) ||
                userDetail.SpecialVersion.Equals(Setting.SpecialVersion, StringComparison.OrdinalIgnoreCase))
            {
                return user;
            }

            throw new ApplicationException("此用户无法登陆当前版本的音乐AI课堂.");
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void ChangePwd()
        {
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "ChangePwdView");
        }

        /// <summary>
        /// 登录前的判断
        /// </summary>
        private void Check()
        {
            // Each empty check comes before its whitespace check, since IsNullOrWhiteSpace is also
            // true for empty text; "" gets the first message and "  " the second.
            if (string.IsNullOrEmpty(UserNumber))
                throw new FriendlyMessageException("用户名不能为空");
            if (string.IsNullOrWhiteSpace(UserNumber))
                throw new FriendlyMessageException("用户名不能为空格.");
            if (string.IsNullOrEmpty(Password))
                throw new FriendlyMessageException("密码不能为空");
            if (string.IsNullOrWhiteSpace(Password))
                throw new FriendlyMessageException("密码不能为空格");
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void CloseWindow()
        {
            // The shared user is disposed and both fields cleared before the application shuts
            // down.
            User.Default.Dispose();
            UserNumber = string.Empty;
            Password = string.Empty;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 字符串循环左移
        /// </summary>
        private static string StringLeftShift(string s, int n)
        {
            // A shift of the length or more wraps: for a length of 6, a shift of 8 becomes 2.
            n %= s.Length;
            // Taking length characters from the doubled string at offset n gives the rotation:
            // "abcdef" with n = 2 reads "cdefab" from "abcdefabcdef".
            return (s + s).Substring(n, s.Length);
        }

        /// <summary>
        /// 字符串循环右移
        /// </summary>
        private static string StringRightShift(string s, int n)
        {
            // A right shift of n equals a left shift of length minus n mod length: "abcdef" right
            // by 3 is a left shift of 6 - 3 = 3, giving "defabc".
            return StringLeftShift(s, s.Length - n % s.Length);
        }

        #endregion

        #region 私有字段

        private DelegateCommand _loadedCommand;
        private DelegateCommand _unLoadedCommand;
        private DelegateCommand _loginCommand;
        private DelegateCommand _closeWindowCommand;
        private DelegateCommand _changePwdCommand;
        private string _userNumber;
        /// <summary>
        /// The password starts as an empty string, but the user number starts as null; Check treats
        /// both as empty.
        /// </summary>
        private string _password = "";

        #endregion
    }
}
