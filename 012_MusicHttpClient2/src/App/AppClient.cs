/*
 * Asks the service for the newest release of an app type and compares it with a running version. A
 * GET goes to ServiceAddress + GetNewestVersionUrl + "?appType=" + appId with the current token.
 * GetNewestVersionUrl starts unset, and concatenating a null gives an empty path, so it should be
 * assigned before use.
 */
using Music.HttpClient2.Answer;
using Music.HttpClient2.File;
using Music.Http2;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Music.HttpClient2.App
{
	public class AppClient {
		public static AppClient Default { get; } = new AppClient();

		public string GetNewestVersionUrl {
			get; set;
		}
		public ServiceUrls ServiceUrls { get; set; }
		public TokenBox TokenBox { get; set; }

		public AppClient() : this(ServiceUrls.Default, TokenBox.Default) { }
        public AppClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
			this.ServiceUrls = serviceUrls;
			this.TokenBox = tokenBox;
        }

		public Task<VersionInfo> GetNewestVersionAsync(string appId) {
			return Task.Run(() => {
				return GetNewestVersion(appId);
			});
		}

		public VersionInfo GetNewestVersion(string appId) {
			return HttpHelper.HttpGet<VersionInfo>(ServiceUrls.ServiceAddress + GetNewestVersionUrl+"?appType="+appId,this.TokenBox.Token);
		}

		public async Task<(bool success, VersionInfo versionInfo)> CheckIsNeedUpdateAsync(string appId, Version curVersion) {
			var versionInfo = await GetNewestVersionAsync(appId);
			if (versionInfo == null) {
				return (false, null);
			}
			var match = System.Text.RegularExpressions.Regex.Match(versionInfo.Version, @"(\d+).(\d+).(\d+).(\d+)");
            if (!match.Success) {
				return (false, null);
			}
			Version version = new Version(int.Parse(match.Groups[1].ToString()), int.Parse(match.Groups[2].ToString()), int.Parse(match.Groups[3].ToString()), int.Parse(match.Groups[4].ToString()));
			if (version > curVersion) {
				return (true, versionInfo);
			}
			return (false, null);
		}
    }

	public class VersionInfo {
		[JsonProperty("appType")]
		public string AppType { get; set; }
		[JsonProperty("createTime")]
		public DateTime? CreateTime { get; set; }
		[JsonProperty("desc")]
		public string Desc { get; set; }
		[JsonProperty("forced")]
		public bool? Forced { get; set; }
		[JsonProperty("index")]
		public int Index { get; set; }
		[JsonProperty("url")]
		public string Url { get; set; }
		[JsonProperty("version")]
		public string Version { get; set; }
	}
}
