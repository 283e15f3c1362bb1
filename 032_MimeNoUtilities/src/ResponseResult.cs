/*
 * Plain JSON reply shape: Code, the msg key read into Desc, and data kept as a raw string; all
 * three default to empty.
 */
using Newtonsoft.Json;

namespace MimeNo.Utilities
{
    public class ResponseResult
    {
        public string Code { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "msg")]
        public string Desc { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; } = string.Empty;
    }
}
