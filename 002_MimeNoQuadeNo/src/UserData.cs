/*
 * Builds a user record from a callback URL. FromSchemaUrl has ParseUrlArgs split the query string
 * into decoded name-value pairs, checks that the required keys are present and the timestamp is
 * numeric, then copies fields into a new instance. CurUserData is one static slot shared by all
 * callers.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Web;

namespace MimeNo.QuadeNo {
	/// <summary>
	/// 中国大唱响用户中心接入.
	/// </summary>
	public class UserData {

		/// <summary>
		/// 当前用户数据.
		/// </summary>
		public static UserData CurUserData { get; set; }

		/// <summary>
		/// 用户ID.
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// 用户手机号hash码.
		/// </summary>
		public string CellPhoneNumberHash { get; set; }

		/// <summary>
		/// 用户姓名.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// 单位名称.
		/// </summary>
		public string CompanyName { get; set; }

		/// <summary>
		/// 解析从中心回调返回的Url参数用来初始化对象.
		/// </summary>
		/// <param name="schemaUrl">中国大唱响在调用接入方提供的访问地址时返回的URL.</param>
		/// <returns></returns>
		public static UserData FromSchemaUrl(string schemaUrl) {
			UserData data = new UserData();

			Dictionary<string, string> urlArgs = ParseUrlArgs(schemaUrl, out string _);

			// A null dictionary, from an empty URL or one ending in '?', is reported as a missing
			// user ID.
			if (urlArgs == null || !urlArgs.ContainsKey("userid") || string.IsNullOrWhiteSpace(urlArgs["userid"])) {
				throw new ArgumentNullException("userid", "缺少用户ID.");
			}
			if (!urlArgs.ContainsKey("hashsjhm") || string.IsNullOrWhiteSpace(urlArgs["hashsjhm"])) {
				throw new ArgumentNullException("hashsjhm", "缺少用户手机号校验码.");
			}
			if (!urlArgs.ContainsKey("timestamp") || string.IsNullOrWhiteSpace(urlArgs["timestamp"])) {
				throw new ArgumentNullException("timestamp", "缺少时间戳.");
			}
			if (!urlArgs.ContainsKey("sign") || string.IsNullOrWhiteSpace(urlArgs["sign"])) {
				throw new ArgumentNullException("sign", "缺少签名.");
			}

			// The timestamp only has to parse as a long; the parsed value is discarded.
			if (!long.TryParse(urlArgs["timestamp"], out long _)) {
				throw new ArgumentException("时间戳解析失败!", "时间戳错误.");
			}

			data.UserId = urlArgs["userid"];
			data.CellPhoneNumberHash = urlArgs["hashsjhm"];
			// The xm and dwmc keys are not checked first, so a URL lacking either throws
			// KeyNotFoundException here.
			data.UserName = urlArgs["xm"];
			data.CompanyName = urlArgs["dwmc"];

			return data;
		}

		private static Dictionary<string, string> ParseUrlArgs(string url, out string baseUrl) {
			baseUrl = "";
			if (string.IsNullOrEmpty(url)) {
				return null;
			}

			// 声明一个字典用以存参数
			Dictionary<string, string> dic = new Dictionary<string, string>();

			// 检查是不是干净的url
			int split = url.IndexOf('?');
			{
				// With no '?', split is -1, so Substring(split + 1) later treats the whole URL as
				// parameters.
				baseUrl = split == -1 ? url : url.Substring(0, split);
				if (split == (url.Length - 1)) return null;
			}

			// 有参数，则分解参数为名值对
			string param = url.Substring(split + 1);

			// [(^|&)?(\w+)=([^&]+)(&|$)?]
			// 1 (^|&)?      开头
			// 2 (\w+)       参数名
			// 3 ([^&]+)     参数值
			// 4 (&|$)?      开尾
			Regex reg = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
			// Decoding runs after matching, so "a=1&b=x%26y" gives a→1 and b→x&y; a pair with an
			// empty value such as "c=" is skipped.
			foreach (Match m in reg.Matches(param)) {
				// Dictionary.Add throws ArgumentException if a name repeats.
				dic.Add(  HttpUtility.UrlDecode(m.Result("$2")),  HttpUtility.UrlDecode(m.Result("$3"))  );
			}

			return dic;
		}
	}
}
