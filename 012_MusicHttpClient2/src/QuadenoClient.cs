using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading.Tasks;
using Music.Common2;
using Music.Exceptions;
using Music.Http2;

namespace Music.HttpClient2
{
    public class QuadenoClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;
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
            var authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("YOUR_CLIENT_ID:YOUR_CLIENT_SECRET"));
            var returnToken = HttpHelper.HttpPost<string>(_serviceUrls.ServiceAddress + "/assist/quadeno/login", pairs, authorization);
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
            return HttpHelper.HttpPostJson<bool>(_serviceUrls.ServiceAddress + "/assist/user/quadeno/register",
                "{\"userId\":\"" + JsonEscape(userId) + "\",\"username\":\"" + JsonEscape(userName) + "\",\"phoneMd5\":\"" + JsonEscape(phoneMd5) + "\",\"company\":\"" + JsonEscape(company) + "\"}", _tokenBox.Token, 300000);
        }

        private static string JsonEscape(string value)
        {
            if (value == null) return string.Empty;
            var sb = new StringBuilder();
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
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
