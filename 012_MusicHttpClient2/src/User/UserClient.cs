/*
 * Calls the assist user endpoints to read the current user's details, switch role and change the
 * password. It uses the base address and token given at construction, or the default ones. The
 * detail and role calls read TokenBox.Token at call time. The password change sends no token and
 * carries only the phone number, verification code and new password. Each Async method runs its
 * synchronous counterpart on the thread pool.
 */
using System.Threading.Tasks;

using Music.Http2;

using BaseExtensions;
using Newtonsoft.Json;

namespace Music.HttpClient2.User
{
    public class UserClient
    {
        /// <summary>
        /// Built with ServiceUrls.Default and TokenBox.Default. The properties stay settable, so
        /// swapping them on this instance affects every caller of Default.
        /// </summary>
        public static UserClient Default { get; } = new UserClient();
        public ServiceUrls ServiceUrls { get; set; }
        public TokenBox TokenBox { get; set; }
        public UserClient() : this(ServiceUrls.Default, TokenBox.Default)
        {
        }

        public UserClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            ServiceUrls = serviceUrls;
            TokenBox = tokenBox;
        }

        /// <summary>
        /// 获取当前登陆用户信息
        /// </summary>
        public Task<UserDetail> GetCurrentUserDetailAsync()
        {
            // Task.Run with the method group runs the call on the thread pool; HTTP errors surface
            // when the task is awaited.
            return Task.Run(GetCurrentUserDetail);
        }

        /// <summary>
        /// 获取当前登陆用户信息
        /// </summary>
        public UserDetail GetCurrentUserDetail()
        {
            return HttpHelper.HttpGet<UserDetail>(ServiceUrls.ServiceAddress + "/assist/user/detail",
                TokenBox.Token);
        }

        /// <summary>
        /// 切换到学生角色
        /// </summary>
        public void SwitchToStudent()
        {
            SwitchRole(RoleEnum.Student);
        }

        /// <summary>
        /// 切换到老师角色
        /// </summary>
        public void SwitchToTeacher()
        {
            SwitchRole(RoleEnum.Teacher);
        }

        /// <summary>
        /// 切换到家长角色
        /// </summary>
        public void SwitchToParent()
        {
            SwitchRole(RoleEnum.Parent);
        }

        /// <summary>
        /// The role is sent as the query value that EnumExt.GetDescription returns for it. The
        /// string response is discarded, so callers learn nothing from the body.
        /// </summary>
        private void SwitchRole(RoleEnum role)
        {
            HttpHelper.HttpPut<string>(
                ServiceUrls.ServiceAddress + "/assist/user/switch?role=" +
                EnumExt.GetDescription(role),
                TokenBox.Token);
        }

        public Task<bool> ChangePasswordAsync(string phoneNum, string verificationCode, string newPassword)
        {
            return Task.Run(() => ChangePassword(phoneNum, verificationCode, newPassword));
        }
        public bool ChangePassword(string phoneNum, string verificationCode, string newPassword)
        {
            // Arguments follow the DTO constructor's order (code, password, phone), not this
            // method's order (phone, code, password).
            var jsonStr = new ChangePasswordDto(verificationCode, newPassword, phoneNum).ToString();
            var result = HttpHelper.HttpPutJson<bool?>(
                ServiceUrls.ServiceAddress + "/assist/user/password", jsonStr);
            // A null result counts as false.
            return result.HasValue && result.Value;
        }
    }

    /// <summary>
    /// Profile returned by GetCurrentUserDetail. Gender is a non-nullable Genders, so a missing sex
    /// key leaves the enum's default value.
    /// </summary>
    public class UserDetail
    {
        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string UserId { get; set; }
        /// <summary>
        /// 用户是否是特殊账户
        /// </summary>
        [JsonProperty(PropertyName = "specialVersion")]
        public string SpecialVersion { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        [JsonProperty(PropertyName = "idNum")]
        public string IdNum { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "phoneNum")]
        public string PhoneNum { get; set; }
        /// <summary>
        /// 角色：学生：student  老师：teacher
        /// </summary>
        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        [JsonProperty(PropertyName = "company")]
        public string Company { get; set; }
        /// <summary>
        /// 学位
        /// </summary>
        [JsonProperty(PropertyName = "degree")]
        public string Degree { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty(PropertyName = "sex")]
        public Genders Gender { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty(PropertyName = "image")]
        public string UserImage { get; set; }
    }
}
