/*
 * Exchanges a user name and password for a bearer token through an OAuth-style password grant.
 * Login checks its inputs, collects device details, and posts them as form fields with a Basic
 * header built from the client ID and secret. It then prefixes the returned token with "Bearer ";
 * LoginAsync runs the same work via Task.Run.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using Music.Common2;
using Music.Exceptions;
using Music.Http2;

namespace Music.HttpClient2.Oauth
{
    public class LoginClient
    {
        public LoginClient() : this(ServiceUrls.Default) { }

        public static LoginClient Default { get; } = new LoginClient();

        public ServiceUrls ServiceUrls { get; set; }

        /// <summary>
        /// Path appended to ServiceAddress; if it is set blank, Login throws ApplicationException
        /// before any request.
        /// </summary>
        public string LoginUrl { get; set; } = "/assist/oauth/login";

        public LoginClient(ServiceUrls serviceUrls)
        {
            ServiceUrls = serviceUrls;
        }

        public Task<string> LoginAsync(string userName, string password, string clientId, string clientSecret)
        {
            return Task.Run(() => { return Login(userName, password, clientId, clientSecret); });
        }

        public string Login(string userName, string password, string clientId, string clientSecret)
        {
            if (string.IsNullOrWhiteSpace(LoginUrl)) throw new ApplicationException("LoginUrl 未配置.");

            VerifyUserNameAndPassword(userName, password);

            string deviceId = string.Empty;

            // A failure to read the device ID is swallowed, and the login goes on with an empty
            // deviceId.
            try
            {
                deviceId = DeviceHelper.GetDeviceId();
            }
            catch (Exception)
            {
                //不记录日志
            }

            var nameValueCollection = new NameValueCollection
            {
                {"username", userName},
                {"password", password},
                {"grant_type", "password"},
                {"deviceId", deviceId},
                {"deviceName", DeviceHelper.GetComputerName()}
            };

            // UTF-8 bytes of "clientId:clientSecret" in Base64, e.g. "app" and "s" give "Basic
            // YXBwOnM=".
            string basicAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{clientId}:{clientSecret}"));

            var accessToken = HttpHelper.HttpPost<string>(ServiceUrls.ServiceAddress + LoginUrl, nameValueCollection, basicAuthorization);

            // A blank token counts as failure even though the HTTP call itself succeeded.
            if (string.IsNullOrWhiteSpace(accessToken)) throw new FriendlyMessageException("登陆失败!", $"登陆接口调用成功,服务端却没有返回任何可用的token.");

            return "Bearer " + accessToken;



        }

        private static void VerifyUserNameAndPassword(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(userName)) throw new FriendlyMessageException("用户名不能为空.");
            // Only an empty password is rejected; a whitespace-only password is passed on to the
            // server.
            if (password.Length == 0) throw new FriendlyMessageException("密码不能为空.");
        }
    }
}
