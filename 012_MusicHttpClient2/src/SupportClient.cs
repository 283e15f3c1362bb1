/*
 * Looks up help resources by file name through the assist support search endpoint. Also defines
 * the paged result and item shapes that the lookup deserializes into. The lookup reads the token
 * from the TokenBox at call time and asks the server for a page size of 999, returning that page
 * together with the server's total count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2
{
    /// <summary>
    /// 辅助功能相关HTTP客户端
    /// </summary>
    public class SupportClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;
        /// <summary>
        /// The constructor is private, so outside code either uses this instance, built on the
        /// Default objects, or builds its own through the public constructor.
        /// </summary>
        public static SupportClient Default { get; } = new SupportClient();
        private SupportClient() : this(ServiceUrls.Default, TokenBox.Default)
        {

        }
        public SupportClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        public  Task<HelpResourceAndCount> GetHelpResourceAndCountAsync(string helpResourceId)
        {
            return Task.Run(() => GetHelpResourceAndCount(helpResourceId));
        }

        public HelpResourceAndCount GetHelpResourceAndCount(string helpResourceId)
        {
            // Example: helpResourceId guide gives
            // .../assist/support/search?pageSize=999&fileName=guide. Items holds only this one
            // page, so compare it with Total to tell whether matches were left out.
            return HttpHelper.HttpPost<HelpResourceAndCount>(
                _serviceUrls.ServiceAddress + "/assist/support/search?pageSize=999&fileName=" + helpResourceId,
                _tokenBox.Token);
        }
    }

    public class HelpResourceAndCount
    {
        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty("total")]
        public long Total { get; set; }
        /// <summary>
        /// 资源内容
        /// </summary>
        [JsonProperty("items")]
        public List<HelpResource> Items { get; set; }
    }

    public class HelpResource
    {
        /// <summary>
        /// 主键iD
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [JsonProperty("sort")]
        public int Index { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// MD5
        /// </summary>
        [JsonProperty("mdCode")]
        public string Md5 { get; set; }
        /// <summary>
        /// 文件URL
        /// </summary>
        [JsonProperty("fileUrl")]
        public string FileUrl { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("fileName")]
        public string FileName { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        [JsonProperty("fileType")]
        public string FileType { get; set; }
    }
}
