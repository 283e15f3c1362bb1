/*
 * Resolves shell icons for file paths, directories, shortcuts and bare extensions, and memoizes
 * them in two process-wide dictionaries. GetIcon keys most results by extension, shares one entry
 * for every directory, and fetches .lnk shortcuts afresh on each call. GetIconWithExtension keeps
 * its own small-icon cache. Dispose empties and drops both caches, so neither lookup method may
 * run after it.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MimeNo.Utilities.Common;

namespace MimeNo.ResourceSelect.Common
{
    /// <summary>
    /// 获取后缀对应的图标
    /// </summary>
    public static class IconManager
    {
        /// <summary>
        /// Key for the one shared folder icon in _dicExtImages. Extension keys from
        /// Path.GetExtension start with a dot, so this key cannot collide with them.
        /// </summary>
        const string FolderSpecialNameAsExt = "?FOLDER?";
        static System.Lazy<Dictionary<string, ImageSource>> _dicExtImages = new System.Lazy<Dictionary<string, ImageSource>>(() => new Dictionary<string, ImageSource>());
        static readonly string Lnkext = ".lnk";

        static System.Lazy<Dictionary<string, ImageSource>> _dicNetworkExtImages = new System.Lazy<Dictionary<string, ImageSource>>(() => new Dictionary<string, ImageSource>());

        public static ImageSource GetIcon(string strFilePath, bool isSmallIcon, bool isDir)
        {
            if (string.IsNullOrWhiteSpace(strFilePath))
                return null;
            if (!isDir)
                strFilePath = Utils.FilterFileName(strFilePath);
            string ext = Path.GetExtension(strFilePath);
            ShellIconSize size = ShellIconSize.LargeIcon;
            if (isSmallIcon)
                size = ShellIconSize.SmallIcon;

            // The comparison ignores case, so C:\a\Song.LNK takes this branch too. Shortcut icons
            // are looked up per path and are never cached below.
            if (isDir || string.Compare(ext, Lnkext, true) == 0)
            {
                if (Directory.Exists(strFilePath) || string.Compare(ext, Lnkext, true) == 0)
                {
                    if (string.Compare(ext, Lnkext, true) != 0 && _dicExtImages.Value.ContainsKey(FolderSpecialNameAsExt))
                    {
                        return _dicExtImages.Value[FolderSpecialNameAsExt];
                    }

                    BitmapSource bitmapSource = IconTools.GetImgIconForFile(strFilePath, size, isDir);
                    if (bitmapSource == null)
                        return null;
                    if (string.Compare(ext, Lnkext, true) != 0)
                    {
                        // Only directories and existing files are cached. A directory fills the
                        // shared folder slot, so later directories skip the shell call above.
                        if (Directory.Exists(strFilePath))
                            _dicExtImages.Value.Add(FolderSpecialNameAsExt, bitmapSource);
                        else if (File.Exists(strFilePath))
                            _dicExtImages.Value.Add(ext, bitmapSource);
                    }
                    return bitmapSource;
                }
                else
                {
                    return null;
                }
            }
            if (string.IsNullOrWhiteSpace(ext))
                return null;
            // Example: b.mp3 and then c.mp3 both map to .mp3, so the second call returns the first
            // bitmap. The key keeps the path's own case, so .MP3 gets a separate entry.
            if (_dicExtImages.Value.ContainsKey(ext))
                return _dicExtImages.Value[ext];
            BitmapSource value = IconTools.GetImgIconForExtension(ext, size);
            if (value != null)
                _dicExtImages.Value.Add(ext, value);
            return value;
        }

        /// <summary>
        /// 获取扩展名图标
        /// </summary>
        /// <param name="strExt">不含分隔符.的扩展名</param>
        /// <returns></returns>
        public static ImageSource GetIconWithExtension(string strExt)
        {
            if (string.IsNullOrWhiteSpace(strExt))
                return null;
            // Example: mp3 becomes .mp3. A failed lookup is not cached, so it reaches the shell
            // again on the next call.
            string ext = "." + strExt;
            if (_dicNetworkExtImages.Value.ContainsKey(ext))
                return _dicNetworkExtImages.Value[ext];
            BitmapSource bitmapSource = IconTools.GetImgIconForExtension(ext, ShellIconSize.SmallIcon);
            if (bitmapSource != null)
            {
                _dicNetworkExtImages.Value.Add(ext, bitmapSource);
                return bitmapSource;
            }
            else
            {
                return null;
            }
        }

        public static void Dispose()
        {
            _dicExtImages?.Value?.Clear();
            _dicExtImages = null;
            _dicNetworkExtImages?.Value?.Clear();
            _dicNetworkExtImages = null;
        }
    }

}
