using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BaseExtensions
{
    public static class GeneralExt
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string ToIndentedJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        public static string Base64Encode(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static bool IsBase64(this string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length % 4 != 0) return false;
            return Convert.TryFromBase64String(text, new byte[text.Length], out _);
        }

        public static string DecodeBase64(this string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// 不等待任务完成;任务出错时读取并记录其异常,避免未观察的异常
        /// </summary>
        public static void IgnoreCompletion(this Task task)
        {
            task?.ContinueWith(t => Trace.TraceError(t.Exception?.ToString()),
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// 列表的浅拷贝
        /// </summary>
        public static List<T> Clone<T>(this List<T> list)
        {
            return list == null ? null : new List<T>(list);
        }

        /// <summary>
        /// 是否数字字符;allowSign 为 true 时负号也算
        /// </summary>
        public static bool IsCharNumber(this char c, bool allowSign)
        {
            return (c >= '0' && c <= '9') || (allowSign && c == '-');
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}
