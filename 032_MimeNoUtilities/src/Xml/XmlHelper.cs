/*
 * Keeps per-user login records and last-viewed-lesson records in two XML files, Users.xml and
 * UserChapters.xml, inside a cache folder under the user's Personal folder that GetXmlPath creates
 * on demand. Users.xml holds each user's id, password and a Base64-encoded login time, plus level
 * and key attributes that AddOrUpdateLevelKey encrypts with the user id and GetLocalUserInfo
 * decrypts. UserChapters.xml holds one grade, book and lesson name per user, with a plain-text
 * time. Each reader or writer loads the whole file, edits it in memory and saves it back.
 * AddOrUpdateLevelKey and UpdateUserChapter do nothing for a missing file or user, so
 * AddOrUpdateUser or AddUserChapter must run first.
 */
using BaseExtensions;
using Music.Logger2;
using MimeNo.Utilities.Model;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MimeNo.Utilities.Xml
{
    public static class XmlHelper
    {
        /// <summary>
        /// Returns null when Users.xml is absent, but an empty string when no user element has a
        /// time attribute, so callers must handle both.
        /// </summary>
        public static string GetLastestLoginUser()
        {
            string xmlFilePath = GetXmlPath("Users.xml");
            if (!File.Exists(xmlFilePath))
            {
                return null;
            }

            // Each time attribute holds Base64 of a yyyy-MM-dd HH:mm:ss string. It is decoded and
            // parsed, unparseable text sorts as 1970, and the newest user comes first. A value
            // that is not valid Base64 makes Convert.FromBase64String throw.
            var element = XDocument.Load(xmlFilePath)?.Element("Users")?.Descendants("user")
                .Where(e => e.Attribute("time") != null)
                .OrderByDescending(e => ConvertToDateTime(Encoding.UTF8.GetString(Convert.FromBase64String(e.Attribute("time").Value.Trim()))))
                .FirstOrDefault();
            if (element == null)
            {
                return string.Empty;
            }

            // A missing userid attribute yields null rather than an empty string.
            return element.Attribute("userid")?.Value.Trim();
        }

        /// <summary>
        /// Finds strUid case-insensitively and returns its password, decoded login time, and
        /// decrypted level and key. When the file or user is missing, the strings come back empty
        /// and the time is DateTime.MinValue.
        /// </summary>
        public static (string Value1, DateTime Time, string Level, string Key) GetLocalUserInfo(string strUid)
        {
            string xmlFilePath = GetXmlPath("Users.xml");
            if (!File.Exists(xmlFilePath))
            {
                return (string.Empty, DateTime.MinValue, string.Empty, string.Empty);
            }

            var element = XDocument.Load(xmlFilePath)?.Element("Users")?.Descendants("user")
                .FirstOrDefault(e => string.Compare(e.Attribute("userid")?.Value.Trim(), strUid, StringComparison.OrdinalIgnoreCase) == 0);
            var value1 = element?.Attribute("password")?.Value.Trim();
            var strTime = element?.Attribute("time")?.Value.Trim();
            var level = element?.Attribute("level")?.Value.Trim();
            var key = element?.Attribute("key")?.Value.Trim();

            if (value1 == null)
            {
                value1 = string.Empty;
            }
            // Decodes the same way as GetLastestLoginUser, Base64 to UTF-8 text and then a parse.
            // Text that does not parse gives 1970-01-01 rather than MinValue.
            var time = strTime == null ? DateTime.MinValue : ConvertToDateTime(Encoding.UTF8.GetString(Convert.FromBase64String(strTime)));
            // Decrypted with the same user id and constant that AddOrUpdateLevelKey passes to
            // AesEncrypt.
            level = level == null ? string.Empty : AesHelper.AesDecrypt(level, strUid, "0000000000000000");
            key = key == null ? string.Empty : AesHelper.AesDecrypt(key, strUid, "0000000000000000");
            return (value1, time, level, key);
        }

        /// <summary>
        /// 向本地XML中添加或更新一个用户信息
        /// </summary>
        public static void AddOrUpdateUser(string strUid, string strPwd)
        {
            // Creates an empty Users root when the file is missing; if that save fails, the user
            // is not recorded.
            string xmlFilePath = GetXmlPath("Users.xml");
            if (!File.Exists(xmlFilePath))
            {
                if (!CreateBlankXml(xmlFilePath, "Users"))
                {
                    return;
                }
            }
            XElement lstUsers = XElement.Load(xmlFilePath);
            // The userid is matched case-insensitively, so "ABC" and "abc" share one element.
            var element = lstUsers.Descendants("user")
                .FirstOrDefault(e => string.Compare(e.Attribute("userid")?.Value.Trim(), strUid, StringComparison.OrdinalIgnoreCase) == 0);
            if (element == null)
            {
                // New users get userid, password and a Base64 login time; level and key are added
                // later by AddOrUpdateLevelKey.
                var e = new XElement("user", new XAttribute("userid", strUid), new XAttribute("password", strPwd),
                    new XAttribute("time",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")))));
                lstUsers.Add(e);
            }
            else
            {
                // Requires the existing element to already have password and time attributes. The
                // userid attribute keeps its original casing.
                element.Attribute("password").Value = strPwd;
                element.Attribute("time").Value =
                      Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            lstUsers.Save(xmlFilePath);
        }

        public static void AddOrUpdateLevelKey(string strUid, string strLevel, string strAesKey)
        {
            // Both values are encrypted with the user id before anything is written, so they are
            // stored only in encrypted form.
            strLevel = AesHelper.AesEncrypt(strLevel, strUid, "0000000000000000");
            strAesKey = AesHelper.AesEncrypt(strAesKey, strUid, "0000000000000000");
            string xmlFilePath = GetXmlPath("Users.xml");
            if (!File.Exists(xmlFilePath))
            {
                // Unlike AddOrUpdateUser, this never creates the file or the user, so
                // AddOrUpdateUser must already have run for this id.
                return;
            }
            XElement lstUsers = XElement.Load(xmlFilePath);
            var element = lstUsers.Descendants("user")
                .FirstOrDefault(e => string.Compare(e.Attribute("userid")?.Value.Trim(), strUid, StringComparison.OrdinalIgnoreCase) == 0);
            if (element == null)
            {
                return;
            }
            // A missing attribute is added, and an existing one is overwritten in place.
            if (element.Attribute("key") == null)
            {
                element.SetAttributeValue("key", strAesKey);
            }
            else
            {
                element.Attribute("key").Value = strAesKey;
            }
            if (element.Attribute("level") == null)
            {
                element.SetAttributeValue("level", strLevel);
            }
            else
            {
                element.Attribute("level").Value = strLevel;
            }
            lstUsers.Save(xmlFilePath);
        }

        /// <summary>
        /// 获取当前XML记录的用户的<see cref="UserChapter.Time"/>最晚的<see cref="UserChapter"/>
        /// </summary>
        public static UserChapter GetDefaultChapter(string strUserId)
        {
            // A missing file is created empty for later AddUserChapter calls and null is returned;
            // a missing root also gives null.
            string strXmlPath = GetXmlPath("UserChapters.xml");
            if (!File.Exists(strXmlPath))
            {
                CreateBlankXml(strXmlPath, "Chapters");
                return null;
            }

            var element = XDocument.Load(strXmlPath)?.Element("Chapters");
            if (element == null)
            {
                return null;
            }
            // Attributes are read without null checks, so every UserChapter element must carry
            // uid, gName, bName, cName and time. Among this user's entries the latest time wins,
            // and a time that fails to parse counts as 1970.
            return element.Descendants("UserChapter").Where(xe => string.Compare(xe.Attribute("uid").Value.Trim(), strUserId, StringComparison.OrdinalIgnoreCase) == 0)
                .Select(xe => new UserChapter()
                {
                    UId = xe.Attribute("uid").Value.Trim(),
                    GradeName = xe.Attribute("gName").Value.Trim(),
                    BookName = xe.Attribute("bName").Value.Trim(),
                    ChapterName = xe.Attribute("cName").Value.Trim(),
                    Time = ConvertToDateTime(xe.Attribute("time").Value.Trim())
                }).ToList().OrderByDescending(c => c.Time).FirstOrDefault();
        }

        /// <summary>
        /// 查询XML文件中是否存储某个用户
        /// </summary>
        public static bool IsExistsCurrentUser(string strUserId)
        {
            // Only the uid attribute is checked, case-insensitively; a missing file or root gives
            // false. UpdateUserChapter changes nothing for an id that returns false here.
            string xmlFilePath = GetXmlPath("UserChapters.xml");
            if (!File.Exists(xmlFilePath))
            {
                return false;
            }

            var element = XDocument.Load(xmlFilePath)?.Element("Chapters");
            if (element == null)
            {
                return false;
            }
            return element.Descendants("UserChapter").Where(e => string.Compare(e.Attribute("uid").Value.Trim(), strUserId, StringComparison.OrdinalIgnoreCase) == 0).Any();
        }

        /// <summary>
        /// 更新XML中该用户的最近一次展示章节记忆
        /// </summary>
        public static void UpdateUserChapter(string strUserId, string strGradeName, string strBookName, string strChapterName)
        {
            string xmlFilePath = GetXmlPath("UserChapters.xml");
            if (!File.Exists(xmlFilePath))
            {
                return;
            }

            XElement lstCurrentChapters = XElement.Load(xmlFilePath);
            // Only the first matching entry is updated. Duplicates appended by AddUserChapter keep
            // their old values, but GetDefaultChapter still picks the newest time.
            var element = lstCurrentChapters.Descendants("UserChapter")
                .Where(e => string.Compare(e.Attribute("uid").Value.Trim(), strUserId, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
            if (element == null)
            {
                return;
            }

            element.Attribute("gName").Value = strGradeName;
            element.Attribute("bName").Value = strBookName;
            element.Attribute("cName").Value = strChapterName;
            // Chapter times are stored as plain text, unlike the Base64 times in Users.xml.
            element.Attribute("time").Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            lstCurrentChapters.Save(xmlFilePath);
        }

        /// <summary>
        /// 添加用户的最近一次展示章节记忆
        /// </summary>
        public static void AddUserChapter(UserChapter chapter)
        {
            // Creates the file first when it is missing; if creation fails, the record is dropped
            // without notice.
            string xmlFilePath = GetXmlPath("UserChapters.xml");
            if (File.Exists(xmlFilePath))
            {
                AddUserChapter(chapter, xmlFilePath);
            }
            else
            {
                if (CreateBlankXml(xmlFilePath, "Chapters"))
                {
                    AddUserChapter(chapter, xmlFilePath);
                }
            }
        }
        /// <summary>
        /// 核心新增部分
        /// </summary>
        private static void AddUserChapter(UserChapter chapter, string strFilePath)
        {
            // Appends without looking for an existing entry for the same uid, so two calls leave
            // two elements.
            XElement lstCurrentChapters = XElement.Load(strFilePath);
            // chapter.Time is written as yyyy-MM-dd HH:mm:ss, the same form UpdateUserChapter
            // writes and ConvertToDateTime parses.
            var e = new XElement("UserChapter"
                , new XAttribute("uid", chapter.UId)
                , new XAttribute("gName", chapter.GradeName)
                , new XAttribute("bName", chapter.BookName)
                , new XAttribute("cName", chapter.ChapterName)
                , new XAttribute("time", chapter.Time.ToString("yyyy-MM-dd HH:mm:ss")));
            lstCurrentChapters.Add(e);
            lstCurrentChapters.Save(strFilePath);
        }

        /// <summary>
        /// 创建一个空白的Xml文档
        /// </summary>
        /// <param name="filePath">xml文件地址</param>
        private static bool CreateBlankXml(string filePath, string rootName)
        {
            // Builds a document with a utf-8 declaration and an empty root element named by
            // rootName.
            XDocument xmlDoc = new XDocument();//新建一个XDocument
            XDeclaration dec = new XDeclaration("1.0", "utf-8", null);//创建第一行的文档声明
            xmlDoc.Declaration = dec;

            xmlDoc.Add(new XElement(rootName));
            try
            {
                xmlDoc.Save(filePath);
                return true;
            }
            catch (Exception e)
            {
                // Save failures are logged without waiting for the log call to finish and reported
                // to the caller as false.
                OnlineLogger.Default.TryAddErrorLogAsync(e, "MimeNo", Thread.CurrentThread.ManagedThreadId, "").IgnoreCompletion();
                return false;
            }
        }

        private static string GetXmlPath(string xmlFileName)
        {
            // SpecialFolder.Personal resolves to the user's Documents folder on Windows.
            var strMyDocument = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var strCacheDir = Path.Combine(strMyDocument, "ExampleSoft", "音乐AI课堂(小学版)", "UserCache");
            // Creating the directory here means every caller gets a path whose folder exists, even
            // when it only reads.
            if (!Directory.Exists(strCacheDir))
            {
                Directory.CreateDirectory(strCacheDir);
            }
            return Path.Combine(strCacheDir, xmlFileName);
        }

        private static DateTime ConvertToDateTime(string text)
        {
            // TryParse uses the current culture. Any failure yields 1970-01-01 00:00:00, which
            // sorts older than real entries in the newest-first queries.
            if (!DateTime.TryParse(text, out var time))
            {
                time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            }

            return time;
        }
    }
}
