/*
 * Calls a JSON server over HttpWebRequest and unwraps its {code, msg, data} reply. Every public
 * method builds its request with CreateRequest, which sets the verb, both timeouts and the
 * Authorization header. Most then pass it to Send with an optional content type and body; Send
 * reads the reply as UTF-8 text and Unwrap turns its data into T. The HttpGet overloads that take
 * a func skip the envelope and hand the caller the raw response.
 */
using Music.Exceptions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Music.Http2
{
    /// <summary>
    /// 服务端接口调用.
    /// 服务端回复 {code, msg, data}: code 为 "200" 时返回 data, 否则抛出带 msg 的 FriendlyMessageException.
    /// token 原样作为 Authorization 发送(已带 "Bearer ").网络失败时 WebException 原样抛出.
    /// </summary>
    public static class HttpHelper
    {
        private const int DefaultTimeout = 30000;
        private const string JsonContentType = "application/json;charset=UTF-8";

        public static T HttpGet<T>(string url, string token = null)
        {
            return Send<T>(CreateRequest("GET", url, token, DefaultTimeout), null, null);
        }

        public static T HttpGet<T>(string url, NameValueCollection query)
        {
            // The query is appended to the url with AppendQuery before the request is built.
            return HttpGet<T>(AppendQuery(url, query));
        }

        public static T HttpGet<T>(string url, string name, string value)
        {
            return HttpGet<T>(url, new NameValueCollection { { name, value } });
        }

        /// <summary>
        /// 返回回复的原文, 不解信封
        /// </summary>
        public static string HttpGet(string url, string token)
        {
            // Any reply that arrives is read as text, error statuses included; only a missing
            // reply throws.
            return HttpGet(url, response =>
            {
                if (response == null) throw new WebException("服务器没有响应.\r\nurl:" + url);
                return ReadBody(response);
            }, token: token);
        }

        /// <summary>
        /// 把原始回复交给 func, 包括非 200 的回复; 服务器没有回复时传入 null
        /// </summary>
        public static T HttpGet<T>(string url, Func<HttpWebResponse, T> func, int timeout = DefaultTimeout, string token = "")
        {
            var request = CreateRequest("GET", url, token, timeout);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // A WebException without an HTTP reply, such as a timeout or a refused connection,
                // leaves response null, and func receives that null.
                response = ex.Response as HttpWebResponse;
            }
            // A using statement on a null reference skips Dispose, so the null case needs no
            // separate branch.
            using (response)
            {
                return func(response);
            }
        }

        public static T HttpPost<T>(string url, NameValueCollection form, string authorization)
        {
            // Each key and value is percent-escaped and a null value becomes an empty string, so
            // {name: "a b", id: null} gives "name=a%20b&id=".
            var body = string.Join("&", form.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(form[k] ?? string.Empty)));
            return Send<T>(CreateRequest("POST", url, authorization, DefaultTimeout), "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body));
        }

        public static T HttpPost<T>(string url, string token)
        {
            // Passing an empty array rather than null makes Send set ContentLength to 0 and open
            // the request stream, so the request states an empty body.
            return Send<T>(CreateRequest("POST", url, token, DefaultTimeout), null, new byte[0]);
        }

        public static T HttpPostJson<T>(string url, string json, string token = "", int timeOut = DefaultTimeout)
        {
            return Send<T>(CreateRequest("POST", url, token, timeOut), JsonContentType, Encoding.UTF8.GetBytes(json));
        }

        public static T HttpPut<T>(string url, string token)
        {
            return Send<T>(CreateRequest("PUT", url, token, DefaultTimeout), null, new byte[0]);
        }

        public static T HttpPutJson<T>(string url, string json)
        {
            return Send<T>(CreateRequest("PUT", url, null, DefaultTimeout), JsonContentType, Encoding.UTF8.GetBytes(json));
        }

        public static T HttpDelete<T>(string url, string token)
        {
            return Send<T>(CreateRequest("DELETE", url, token, DefaultTimeout), null, null);
        }

        /// <summary>
        /// 以 multipart/form-data 上传文件(字段名 file), 返回服务端给出的 data(文件地址)
        /// </summary>
        public static string HttpPostUploadFile(string url, string filePath, string token = "", int timeOut = DefaultTimeout)
        {
            // The "N" format gives 32 hex digits with no dashes, so the boundary is unlikely to
            // occur inside the file bytes.
            var boundary = "----" + Guid.NewGuid().ToString("N");
            using (var body = new MemoryStream())
            {
                var head = $"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{Path.GetFileName(filePath)}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                var bytes = Encoding.UTF8.GetBytes(head);
                body.Write(bytes, 0, bytes.Length);
                // The whole file is copied into memory first, because Send needs the body's length
                // for ContentLength before it writes.
                using (var file = File.OpenRead(filePath))
                {
                    file.CopyTo(body);
                }
                // The closing delimiter is the boundary followed by "--", which ends the multipart
                // body.
                bytes = Encoding.UTF8.GetBytes($"\r\n--{boundary}--\r\n");
                body.Write(bytes, 0, bytes.Length);
                return Send<string>(CreateRequest("POST", url, token, timeOut), "multipart/form-data; boundary=" + boundary, body.ToArray());
            }
        }

        private static HttpWebRequest CreateRequest(string method, string url, string token, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeout;
            // Timeout covers GetResponse and GetRequestStream, while ReadWriteTimeout covers
            // writing the body and reading the reply, so one value limits both.
            request.ReadWriteTimeout = timeout;
            // A null or empty token sends no Authorization header at all.
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers[HttpRequestHeader.Authorization] = token;
            }
            return request;
        }

        private static T Send<T>(HttpWebRequest request, string contentType, byte[] body)
        {
            // A null body writes nothing and sends no Content-Length, which is what the GET and
            // DELETE calls pass.
            if (body != null)
            {
                if (contentType != null) request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            string text;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    text = ReadBody(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                // 出错的回复若带有信封, 以其 msg 告知用户; 否则原样抛出
                JObject error;
                using (errorResponse)
                {
                    error = TryParseEnvelope(ReadBody(errorResponse));
                }
                // A bare throw rethrows the original WebException unchanged, so callers still see
                // its status and stack trace.
                if (error == null) throw;
                throw new FriendlyMessageException((string)error["msg"]);
            }
            return Unwrap<T>(text, request.RequestUri.ToString());
        }

        private static T Unwrap<T>(string text, string url)
        {
            var envelope = TryParseEnvelope(text);
            if (envelope == null)
            {
                throw new FriendlyMessageException("服务器回复格式错误.", "url:" + url + "\r\n" + text);
            }
            // The code is compared as text; Newtonsoft converts a numeric 200 to "200", so both
            // forms of the code are accepted.
            if ((string)envelope["code"] != "200")
            {
                throw new FriendlyMessageException((string)envelope["msg"]);
            }
            var data = envelope["data"];
            // A missing or null data field gives default(T), for example null for string or 0 for
            // int, instead of an error.
            return data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>();
        }

        private static JObject TryParseEnvelope(string text)
        {
            try
            {
                // Invalid JSON, a top-level array or an object without "code" all give null here,
                // and the caller then decides whether to rethrow or report a format error.
                return JToken.Parse(text) is JObject obj && obj["code"] != null ? obj : null;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        private static string ReadBody(HttpWebResponse response)
        {
            // The body is always decoded as UTF-8, whatever charset the reply declares.
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string AppendQuery(string url, NameValueCollection query)
        {
            var pairs = query.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(query[k] ?? string.Empty));
            // The separator depends on whether the url already has a query, so "a?x=1" with {y:
            // "b"} gives "a?x=1&y=b".
            return url + (url.Contains("?") ? "&" : "?") + string.Join("&", pairs);
        }
    }
}
