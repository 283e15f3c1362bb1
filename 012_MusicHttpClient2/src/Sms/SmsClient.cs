/*
 * Asks the service to send a verification code for a user name, through a configurable path
 * appended to ServiceUrls.ServiceAddress.
 */
using System;
using System.Threading.Tasks;
using Music.Http2;

namespace Music.HttpClient2.Sms
{
    public class SmsClient
    {
        private readonly ServiceUrls _serviceUrls;

        /// <summary>
        /// Shared instance bound to ServiceUrls.Default through the parameterless constructor.
        /// </summary>
        public static SmsClient Default { get; } = new SmsClient();

        public string SmsUrl { get; set; } = "/assist/sms/code";

        public SmsClient() : this(ServiceUrls.Default)
        {
        }

        public SmsClient(ServiceUrls serviceUrls)
        {
            _serviceUrls = serviceUrls;
        }

        public Task<bool> AskVerificationCodeAsync(string userName)
        {
            return Task.Run(() => AskVerificationCode(userName));
        }

        /// <summary>
        /// Blocks until the service answers. A blank SmsUrl throws.
        /// </summary>
        public bool AskVerificationCode(string userName)
        {
            if (string.IsNullOrWhiteSpace(SmsUrl))
            {
                throw new ApplicationException("SmsUrl 未配置.");
            }
            var result = HttpHelper.HttpGet<bool?>(_serviceUrls.ServiceAddress + SmsUrl, "phoneNum", userName);
            // A null reply counts as failure, so only an explicit true returns true.
            return result.HasValue && result.Value;
        }
    }
}
