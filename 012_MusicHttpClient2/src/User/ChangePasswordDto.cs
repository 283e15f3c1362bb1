/*
 * JSON body for UserClient's password change request, produced through ToString.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.User
{
    internal class ChangePasswordDto
    {
        public ChangePasswordDto(string checkCode, string password, string phoneNum)
        {
            CheckCode = checkCode;
            Password = password;
            PhoneNum = phoneNum;
        }

        /// <summary>
        /// 验证码
        /// </summary>
        [JsonProperty(PropertyName = "checkCode")]
        private string CheckCode { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        private string Password { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "phoneNum")]
        private string PhoneNum { get; set; }

        public override string ToString()
        {
            // The properties are private but carry JsonProperty, which makes Newtonsoft include
            // them. The output is an object with checkCode, password and phoneNum keys.
            return JsonConvert.SerializeObject(this);
        }
    }
}
