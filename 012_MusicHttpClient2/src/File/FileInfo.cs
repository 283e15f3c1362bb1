/*
 * File metadata returned for a file ID; FileClient downloads using OriginName, Url and Hash, the
 * last passed on as correctMd5.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.File
{
    public class FileInfo
    {
        [JsonProperty("ext")]
        public string ExtensionName { get; set; }

        [JsonProperty("originName")]
        public string OriginName { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("sha")]//服务端返回的名字
        public string Hash { get; set; }
    }
}
