/*
 * Fetches the list of resource files under a parent key from a configurable server path and keeps
 * each list in a process-wide cache. Also defines the JSON shapes for those files and for a score
 * summary. GetScoreResources checks the static cache first, so the server is asked once per key
 * unless two calls race past the lookup together. Entries are never removed here. GetResourceUrl
 * has no default and must be set before the first uncached lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2
{
    public class ScoreResourceClient
    {
        /// <summary>
        /// Static, so every instance shares it regardless of its ServiceUrls, TokenBox or
        /// GetResourceUrl; the key alone decides a hit.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<FileDescription>> CacheDictionary =
            new ConcurrentDictionary<string, List<FileDescription>>();
        public static ScoreResourceClient Default { get; } = new ScoreResourceClient();
        /// <summary>
        /// 获取资源的URL名称. 服务器必须包含此URL. 仅用于测试
        /// </summary>
        public string GetResourceUrl { get; set; }

        public ServiceUrls ServiceUrls { get; set; }
        public TokenBox TokenBox { get; set; }
        public ScoreResourceClient() : this(ServiceUrls.Default, TokenBox.Default)
        {
        }

        public ScoreResourceClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            ServiceUrls = serviceUrls;
            TokenBox = tokenBox;
        }

        public Task<List<FileDescription>> GetScoreResourcesAsync(string key)
        {
            return Task.Run(() => GetScoreResources(key));
        }

        public List<FileDescription> GetScoreResources(string key)
        {
            List<FileDescription> result;
            // A null key makes TryGetValue throw ArgumentNullException.
            if (CacheDictionary.TryGetValue(key, out result))
            {
                return result;
            }
            if (string.IsNullOrWhiteSpace(GetResourceUrl))
            {
                throw new ApplicationException("GetResourceUrl 未配置.");
            }
            result = HttpHelper.HttpGet<List<FileDescription>>(
                ServiceUrls.ServiceAddress + GetResourceUrl + "?parentId=" + key, TokenBox.Token);
            // Add and update both store the fresh list, so a concurrent fetch of the same key just
            // overwrites it with its own copy. Callers get the cached list instance itself, so
            // changing it changes what later callers receive.
            CacheDictionary.AddOrUpdate(key, k => result, (k, v) => result);
            return result;
        }
    }

    /// <summary>
    /// One file as the server describes it. LocalFileFullName is marked JsonIgnore, so it is never
    /// read from or written to JSON.
    /// </summary>
    public class FileDescription
    {
        /// <summary>
        /// 资源ＩＤ
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// 资源当前路径
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// 文件本地保存的位置
        /// </summary>
        [JsonIgnore]
        public string LocalFileFullName { get; set; }
        /// <summary>
        /// 后缀名，不含句点
        /// </summary>
        [JsonProperty(PropertyName = "ext")]
        public string Ext { get; set; }

        /// <summary>
        /// 此文件的设备类型定义
        /// </summary>
        [JsonProperty(PropertyName = "deviceType")]
        public DeviceTypes? DeviceType { get; set; }

        /// <summary>
        /// 此文件的屏幕方向
        /// </summary>
        [JsonProperty(PropertyName = "orientation")]
        public Orientations? Orientation { get; set; }

        /// <summary>
        /// 此文件在列表中的顺序，以0起始。一般同一文件会有很多个格式。
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public int? Index { get; set; }

        /// <summary>
        /// 以0起始 的声部下标，一般１代表左手，２代表右手--
        /// </summary>
        [JsonProperty(PropertyName = "track")]
        public int? Track { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "remark")]
        public string Remark { get; set; }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so JSON keys map to these property names directly; nothing
    /// in this file fills it.
    /// </summary>
    public class ScoreOverview
    {
        /// <summary>
        /// 总时长
        /// 此值是毫秒
        /// </summary>
        public long TotalLength { get; set; }
        /// <summary>
        /// 拍子分子
        /// </summary>
        public int TimeSignatureNumerator { get; set; }
        /// <summary>
        /// 拍子分母
        /// </summary>
        public int TimeSignatureDenominator { get; set; }
        /// <summary>
        /// 默认速度
        /// </summary>
        public int DefaultTempo { get; set; }
    }


}
