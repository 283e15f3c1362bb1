/*
 * Wraps three calls to the assist service's quadeno endpoints: a login that trades a user id and
 * device id for a bearer token string, a registration, and a book binding. Login sends no token.
 * Register and BindBook read the TokenBox token at the moment they run, so a caller logs in,
 * stores the returned value in the TokenBox, and then calls the others. Each Async method runs its
 * synchronous twin on the thread pool.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using Music.Common2;
using Music.Exceptions;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2
{
    public class QuadenoClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;
        /// <summary>
        /// Uses ServiceUrls.Default and TokenBox.Default, so a token set on TokenBox.Default is
        /// seen by every Default client.
        /// </summary>
        public static QuadenoClient Default { get; } = new QuadenoClient();
        private QuadenoClient() : this(ServiceUrls.Default, TokenBox.Default)
        {

        }

        public QuadenoClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        public Task<string> LoginAsync(string userId)
        {
            return Task.Run(() => Login(userId));
        }

        public string Login(string userId)
        {
            // A failed device lookup is swallowed, and the login then sends an empty deviceId
            // instead of failing.
            var deviceId  = string.Empty;
            try
            {
                deviceId = DeviceHelper.GetDeviceId();
            }
            catch (Exception)
            {
            }
            var pairs = new NameValueCollection
            {
                {"userId", userId},
                {"grant_type", "password"},
                {"deviceId", deviceId}
            };
            // Basic scheme: the client credential string, taken as UTF-8 bytes and Base64 encoded.
            var authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("YOUR_CLIENT_ID:YOUR_CLIENT_SECRET"));
            var returnToken = HttpHelper.HttpPost<string>(_serviceUrls.ServiceAddress + "/assist/quadeno/login", pairs, authorization);
            // A blank token counts as a failure even though the HTTP call itself returned. Nothing
            // in this class stores the token it returns.
            if (string.IsNullOrWhiteSpace(returnToken))
            {
                throw new FriendlyMessageException("登陆失败.", "登陆接口 /assist/quadeno/login 调用成功,但是返回的token是null");
            }
            return "Bearer " + returnToken;
        }

        public Task<bool> RegisterAsync(string userId, string userName, string phoneMd5, string company)
        {
            return Task.Run(() => Register(userId, userName, phoneMd5, company));
        }

        public bool Register(string userId, string userName, string phoneMd5, string company)
        {
            // Each field goes through JsonConvert.ToString, which quotes and escapes it, and a
            // null is sent as an empty string. The call carries TokenBox.Token.
            return HttpHelper.HttpPostJson<bool>(_serviceUrls.ServiceAddress + "/assist/user/quadeno/register",
                "{\"userId\":" + JsonConvert.ToString(userId ?? string.Empty) + ",\"username\":" + JsonConvert.ToString(userName ?? string.Empty) + ",\"phoneMd5\":" + JsonConvert.ToString(phoneMd5 ?? string.Empty) + ",\"company\":" + JsonConvert.ToString(company ?? string.Empty) + "}", _tokenBox.Token, 300000);
        }

        public Task<bool> BindBookAsync(string versionId)
        {
            return Task.Run(() => BindBook(versionId));
        }

        public bool BindBook(string versionId)
        {
            return HttpHelper.HttpPost<bool>(_serviceUrls.ServiceAddress + "/assist/user/quadeno/bind_book?versionId=" + versionId,
                _tokenBox.Token);
        }
    }
}
