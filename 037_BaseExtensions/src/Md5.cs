using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BaseExtensions
{
    /// <summary>
    /// MD5 摘要,结果为小写十六进制字符串
    /// </summary>
    public static class Md5
    {
        public static string GetMd5(string text)
        {
            return GetMd5(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string GetMd5(byte[] data)
        {
            return ToHex(MD5.HashData(data));
        }

        public static string GetMd5(FileInfo file)
        {
            using (var stream = file.OpenRead())
            {
                return ToHex(MD5.HashData(stream));
            }
        }

        private static string ToHex(byte[] hash)
        {
            return System.Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
