using System;
using System.Security.Cryptography;
using System.Text;

namespace BaseExtensions
{
    /// <summary>
    /// AES 加解密.密钥取 UTF-8 字节,补零或截断到 16/24/32 字节.
    /// </summary>
    public static class AesHelper
    {
        /// <summary>
        /// 当前登录教师的内容密钥(由服务端下发后设置)
        /// </summary>
        public static string Key { get; set; }

        /// <summary>
        /// 以 ECB/PKCS7 解密数据
        /// </summary>
        public static byte[] Decrypt(byte[] data, string key)
        {
            using (var aes = Create(key))
            {
                return aes.DecryptEcb(data, PaddingMode.PKCS7);
            }
        }

        /// <summary>
        /// 以 CBC/PKCS7 加密文本,返回 Base64
        /// </summary>
        public static string AesEncrypt(string text, string key, string iv)
        {
            using (var aes = Create(key))
            {
                var bytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), ToIv(iv), PaddingMode.PKCS7);
                return Convert.ToBase64String(bytes);
            }
        }

        /// <summary>
        /// 解密 AesEncrypt 的结果
        /// </summary>
        public static string AesDecrypt(string text, string key, string iv)
        {
            using (var aes = Create(key))
            {
                // Key and IV must be the same strings used for AesEncrypt; a mismatch usually
                // fails the PKCS7 padding check and throws CryptographicException. Text that is
                // not Base64 throws FormatException.
                var bytes = aes.DecryptCbc(Convert.FromBase64String(text), ToIv(iv), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(bytes);
            }
        }

        private static Aes Create(string key)
        {
            var raw = Encoding.UTF8.GetBytes(key ?? string.Empty);
            // Key length picks the AES size: up to 16 UTF-8 bytes gives AES-128, 17 to 24 gives
            // AES-192, more gives AES-256. A 20-byte key is zero-padded to 24; a 40-byte key is
            // cut to 32.
            var size = raw.Length > 24 ? 32 : raw.Length > 16 ? 24 : 16;
            var keyBytes = new byte[size];
            Array.Copy(raw, keyBytes, Math.Min(raw.Length, size));
            var aes = Aes.Create();
            aes.Key = keyBytes;
            return aes;
        }

        private static byte[] ToIv(string iv)
        {
            // The IV is always 16 bytes; shorter text is zero-padded and longer text is cut.
            var ivBytes = new byte[16];
            var raw = Encoding.UTF8.GetBytes(iv ?? string.Empty);
            Array.Copy(raw, ivBytes, Math.Min(raw.Length, 16));
            return ivBytes;
        }
    }
}
