/*
 * Static helpers for per-user data folders, window placement, file names and size text. The
 * directory extensions all go through CreateAndGetDataDirectory, so listing a folder first creates
 * it, and a new name gives an empty list rather than an exception. FilterFileName relies on
 * IsUrlPath to decide whether a string is an existing local file that should be kept as it is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Music.Common.Screen;

namespace MimeNo.Utilities.Common
{
    /// <summary>
    /// 描述：工具程序 -所需处理方法
    /// 时间：2018/1/30 14:50:10
    /// </summary>
    public static class Utils
    {
        public const string Msgfilename = "Message_";
        public const string Msgfiledir = "Messages";
        public const string CacheFileDir = "Cache";
        public const string Basedir = "MimeNo";
        /// <summary>
        /// XDocument.Load is called directly, so a missing file or malformed XML throws rather than
        /// returning null.
        /// </summary>
        public static XDocument LoadXml(string xmlPath)
        {
            return XDocument.Load(xmlPath);
        }
        public static void SetWindowPosition(IntPtr  ptr,bool isPrimary )
        {
            // With one screen or none, the window is left where it is.
            if (Screen.AllScreens.Count <= 1)
            {
                return;
            }
            // For a secondary target, the first non-primary screen in AllScreens is used. The
            // window is then moved and sized to cover that screen's whole bounds, with each value
            // cast to int.
            var rect = isPrimary
                ? Screen.PrimaryScreen.Bounds
                : Screen.AllScreens.Find((s) => !s.Primary).Bounds;

            NativeMethods.MoveWindow(ptr, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height, true);
        }

        /// <summary>
        /// Builds LocalApplicationData, then fixed vendor and product folders, then Data, then
        /// dirName; for example, "Cache" ends in Data\Cache. Any missing level is created. A rooted
        /// dirName replaces the whole base, because Path.Combine drops the earlier parts.
        /// </summary>
        public static String CreateAndGetDataDirectory(this string dirName)
        {
            string dir= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"ExampleSoft","音乐AI课堂(小学版)","Data");
            dir = Path.Combine(dir, dirName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return dir;
        }

        /// <summary>
        /// Returns bare names, not full paths, of the immediate subfolders only; a new or empty
        /// folder gives an empty list.
        /// </summary>
        public static List<String> GetSubDirNames(this string dirName)
        {
            var dirPath = CreateAndGetDataDirectory(dirName);
            var di = new DirectoryInfo(dirPath);
            var diArr=di.GetDirectories();
            if (diArr == null)
            {
                return null;
            }
            return diArr.Select(t => t.Name).ToList();
        }

        /// <summary>
        /// Returns full paths of the files directly inside the folder; subfolders are not searched.
        /// </summary>
        public static List<String> GetFiles(this string dirName)
        {
            var dirPath = CreateAndGetDataDirectory(dirName);
            var di=new DirectoryInfo(dirPath);
            return di.GetFiles().Select(t=>t.FullName).ToList();
        }

        public  static string FilterFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return fileName;
            }
            // An existing local file keeps its path untouched, because stripping would remove its
            // separators and drive colon.
            if (!IsUrlPath(fileName) && File.Exists(fileName))
            {
                return   fileName;
            }
            // Any other name loses every invalid file-name character, so "a/b:c?.mp3" becomes
            // "abc.mp3".
            var sb=new StringBuilder(fileName);
            foreach (char cInvalidChar in Path.GetInvalidFileNameChars())
            {
                sb.Replace(( cInvalidChar).ToString(), string.Empty);
            }
            var str = sb.ToString(); 

            sb.Clear();

            return str;
        }

        public static bool IsUrlPath(string fileName)
        {
            return fileName?.TrimStart("file:///".ToCharArray()).IndexOf(':') != 1;
        }

        /// <summary>
        /// Sizes up to 1 MiB are shown in K, so 512 gives "0.5K". Exactly 1073741824 gives "1024M",
        /// because the G branch needs a strictly larger size. Values are rounded to two decimals
        /// and formatted with the current culture.
        /// </summary>
        public static String GetSize(long size)
        {
            // Binary units: 1536 gives "1.5K", 1048576 gives "1024K", and 5 GiB gives "5G".
            if ((size > 1024 * 1024 * 1024))
            {
                return   Math.Round(size / (1024 * 1024 * 1024 *1.0),2) + "G";
            }
            else if ((size > 1024 * 1024 && size <= 1024*1024*1024))
            {
                return Math.Round(size / (1024 * 1024 * 1.0), 2) + "M"; ;
            }
            else
            {
                return Math.Round(size / 1024.0, 2) + "K"; ;
            }
           
        }









    }
}
