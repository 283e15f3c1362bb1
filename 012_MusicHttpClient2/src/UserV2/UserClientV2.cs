/*
 * Second-generation user client covering registration, login, reading and updating the current
 * user's profile, setting the company and changing the password. Each call uses a path property
 * that starts out null and must be set first. Every synchronous method throws ApplicationException
 * when its path is blank, and the Async wrappers surface that as a faulted task. Request bodies
 * are built as JSON strings by hand: some fields are escaped with JsonConvert.ToString and the
 * rest are placed between quotes as given. Login, Register and ChangePassword send no token; the
 * profile and company calls send TokenBox.Token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Music.Common2;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2.UserV2
{
    public class UserClientV2
    {
        /// <summary>
        /// Default starts with every path null, so it cannot be used until those properties are
        /// set.
        /// </summary>
        public static UserClientV2 Default { get; } = new UserClientV2();
        /// <summary>
        /// 注册URL. 服务器必须包含此URL
        /// </summary>
        public string RegisterUrl { get; set; }
        /// <summary>
        /// 修改密码URL. 服务器必须包含此URL
        /// </summary>
        public string ChangePasswordUrl { get; set; }

        /// <summary>
        /// 登陆URL. 服务器必须包含此URL
        /// </summary>
        public string LoginUrl { get; set; }
        /// <summary>
        /// 设置当前用户详情. 服务器必须包含此URL
        /// </summary>
        public string SetUserDetailUrl { get; set; }
        /// <summary>
        /// 查询当前用户详情. 服务器必须包含此URL
        /// </summary>
        public string GetDetailUrl { get; set; }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public ServiceUrls ServiceUrls { get; set; }
        /// <summary>
        /// 令牌
        /// </summary>
        public TokenBox TokenBox { get; set; }


        public UserClientV2() : this(ServiceUrls.Default, TokenBox.Default)
        {
        }

        public UserClientV2(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            ServiceUrls = serviceUrls;
            TokenBox = tokenBox;
        }
        public Task<bool> RegisterAsync(string checkCode, string password, string phoneNum, Genders gender)
        {
            return Task.Run(() => Register(checkCode, password, phoneNum, gender));
        }

        public bool Register(string checkCode, string password, string phoneNum, Genders gender)
        {
            // The path is checked before the body is built, so nothing is sent when it is missing.
            if (string.IsNullOrWhiteSpace(RegisterUrl))
            {
                throw new ApplicationException("RegisterUrl 未配置.");
            }
            // Double braces are literal braces in the interpolated string. Example: check code
            // 1234, password pw, phone 555 and a gender whose int value is 1 give { "checkCode":
            // "1234", "password": "pw", "phoneNum": "555", "sex": 1}.
            var paramsStr = $"{{ \"checkCode\": \"{checkCode}\", \"password\": \"{password}\", \"phoneNum\": \"{phoneNum}\", \"sex\": {(int)gender}}}";
            return HttpHelper.HttpPostJson<bool>(ServiceUrls.ServiceAddress + RegisterUrl, paramsStr);
        }

        public Task<string> LoginAsync(string userName, string password)
        {
            return Task.Run(() => Login(userName, password));
        }

        public string Login(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(LoginUrl))
            {
                throw new ApplicationException("LoginUrl 未配置.");
            }
            // As in QuadenoClient.Login, a failed device id lookup is ignored and an empty
            // deviceId is sent.
            var deviceId = string.Empty;
            try
            {
                deviceId = DeviceHelper.GetDeviceId();
            }
            catch (Exception)
            {
            }
            // Only the user name is escaped and quoted by JsonConvert.ToString. The password and
            // device id go between literal quotes as given, and deviceType is fixed to pc.
            var paramsStr = "{\"username\":" + JsonConvert.ToString(userName ?? string.Empty) + ",\"password\":\"" + password +
                                     "\",\"deviceType\":\"pc\",\"deviceId\":\"" + deviceId + "\"}";
            var token = HttpHelper.HttpPostJson<string>(
                ServiceUrls.ServiceAddress + LoginUrl, paramsStr);
            // The response is not checked, so an empty or null token still yields the bare prefix
            // Bearer followed by a space. The caller decides where to store the result.
            return "Bearer " + token;
        }

        public Task<bool> SetUserDetailAsync(string company, string idNum, Genders gender,
            string username)
        {
            return Task.Run(() => SetUserDetail(company, idNum, gender, username));
        }
        /// <summary>
        /// 获取当前登陆用户信息
        /// </summary>
        public Task<UserDetailV2> GetCurrentUserDetailAsync()
        {
            return Task.Run(GetCurrentUserDetail);
        }
        /// <summary>
        /// 获取当前登陆用户信息
        /// </summary>
        public UserDetailV2 GetCurrentUserDetail()
        {
            if (string.IsNullOrWhiteSpace(GetDetailUrl))
            {
                throw new ApplicationException("GetDetailUrl 未配置.");
            }
            return HttpHelper.HttpGet<UserDetailV2>(ServiceUrls.ServiceAddress + GetDetailUrl,
                TokenBox.Token);
        }

        public bool SetUserDetail(string company, string idNum, Genders gender,
            string username)
        {
            if (string.IsNullOrWhiteSpace(SetUserDetailUrl))
            {
                throw new ApplicationException("SetUserDetailUrl 未配置.");
            }
            // company and username are escaped through JsonConvert.ToString, with null sent as an
            // empty string. idNum is placed raw between quotes, and sex is the enum's int value.
            var paramsStr = $"{{ \"company\": {JsonConvert.ToString(company ?? string.Empty)}, \"idNum\": \"{idNum}\", \"username\": {JsonConvert.ToString(username ?? string.Empty)}, \"sex\": {(int) gender}}}";
            return HttpHelper.HttpPostJson<bool>(ServiceUrls.ServiceAddress + SetUserDetailUrl,
                paramsStr, TokenBox.Token, 300000);
        }


        /// <summary>
        /// 设置所属公司，学生端登陆的时候调用
        /// </summary>
        /// <param name="company">所属公司</param>
        /// <returns></returns>
        public Task<bool> SetUserCompanyAsync(string company)
        {
            return Task.Run(() => SetUserCompany(company));
        }

        /// <summary>
        /// 设置所属公司，学生端登陆的时候调用
        /// </summary>
        /// <param name="company">所属公司</param>
        /// <returns></returns>
        public bool SetUserCompany(string company)
        {
            if (string.IsNullOrWhiteSpace(SetUserDetailUrl))
            {
                throw new ApplicationException("SetUserDetailUrl 未配置.");
            }
            // Posts to the same SetUserDetailUrl as SetUserDetail but with only the company field,
            // so the body has no idNum, username or sex.
            var paramsStr = "{ \"company\": " + JsonConvert.ToString(company ?? string.Empty) + "}";
            return HttpHelper.HttpPostJson<bool>(ServiceUrls.ServiceAddress + SetUserDetailUrl,
                paramsStr, TokenBox.Token, 300000);
        }

        public Task<bool> ChangePasswordAsync(string userName, string checkCode, string password)
        {
            return Task.Run(() => ChangePassword(userName, checkCode, password));
        }

        public bool ChangePassword(string userName, string checkCode, string password)
        {
            if (string.IsNullOrWhiteSpace(ChangePasswordUrl))
            {
                throw new ApplicationException("ChangePasswordUrl 未配置.");
            }
            var url = ServiceUrls.ServiceAddress + ChangePasswordUrl;
            // The userName parameter fills the phoneNum field, so the server receives it as the
            // phone number. All three values go between quotes without escaping.
            var jsonStr = "{\"checkCode\": \"" + checkCode + "\", \"password\": \"" + password + "\", \"phoneNum\": \"" +
                          userName + "\"}";
            return HttpHelper.HttpPutJson<bool>(url, jsonStr);
        }
    }

    /// <summary>
    /// Profile returned by GetCurrentUserDetail. Roles comes from the currentRole key. Gender is
    /// non-nullable, so it keeps its default when sex is absent, while Age and IsVip stay null.
    /// </summary>
    public class UserDetailV2
    {
        /// <summary>
        /// 年龄
        /// </summary>
        [JsonProperty(PropertyName = "age")]
        public int? Age { get; set; }
        /// <summary>
        /// 所属区域
        /// </summary>
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
        /// <summary>
        /// 权利级别： administrator: 管理员 common: 普通用户
        /// </summary> 
        [JsonProperty(PropertyName = "authority")]
        public string Authority { get; set; }
        /// <summary>
        /// 权限列表
        /// </summary>
        [JsonProperty(PropertyName = "currentRole")]
        public List<string> Roles { get; set; }
        /// <summary>
        /// 是否是VIP
        /// </summary>
        [JsonProperty(PropertyName = "hasVip")]
        public bool? IsVip { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string UserId { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty(PropertyName = "image")]
        public string UserImage { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        [JsonProperty(PropertyName = "phoneNum")]
        public string PhoneNum { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty(PropertyName = "sex")]
        public Genders Gender { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        [JsonProperty(PropertyName = "company")]
        public string Company { get; set; }
    }
}
