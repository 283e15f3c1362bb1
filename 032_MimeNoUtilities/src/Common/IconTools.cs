using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace MimeNo.Utilities.Common
{
    public enum ShellIconSize : uint
    {
        /// <summary>
        /// LargeIcon carries no large-icon bit, since SHGFI_LARGEICON is zero; adding the
        /// use-file-attributes bit lets the shell resolve by attributes, not by reading the file.
        /// </summary>
        SmallIcon = IconTools.ShgfiIcon | IconTools.ShgfiSmallicon,
        LargeIcon = IconTools.ShgfiIcon | IconTools.ShgfiUsefileattributes
    }

    /// <summary>
    /// Class to deal with file icons
    /// </summary>
    public static class IconTools
    {
        #region PInvoke

        /// <summary>
        /// Holds the native entry points so callers see only the managed wrappers.
        /// </summary>
        private class NativeMethods
        {

            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(
                string pszPath,
                uint dwFileAttributes,
                ref Shfileinfo psfi,
                uint cbSizeFileInfo,
                ShellIconSize uFlags);
            
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern bool DestroyIcon(IntPtr handle);

            [DllImport("Shell32.dll")]
            public static extern int ExtractIconEx(string libName, int iconIndex, IntPtr[] largeIcon, IntPtr[] smallIcon, uint nIcons);

        }

        /// <summary>
        /// SHGetFileInfo flag values. The enum members above are composed from them, so changing
        /// one changes ShellIconSize too.
        /// </summary>
        internal const uint ShgfiIcon = 0x000000100;
        internal const uint ShgfiSmallicon = 0x000000001;
        internal const uint ShgfiUsefileattributes = 0x000000010;


        /// <summary>
        /// File attribute values passed as dwFileAttributes. They only take effect when the
        /// use-file-attributes flag is set.
        /// </summary>
        private const uint FileAttributeNormal = 0x00000080;
        private const uint FileAttributeDirectory = 0x00000010;

        /// <summary>
        /// Must match the native SHFILEINFO layout: 260 and 80 are the fixed buffer lengths, and
        /// CharSet.Auto selects the wide layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct Shfileinfo
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        #endregion

        #region File Icon
        /// <summary>
        /// Returns a bitmap from HIcon to be to be used in WPF Image controls
        /// </summary>        
        /// <param name="isDir">Whether the path is a directory</param>
        /// <param name="size">the size</param>
        /// <param name="filename">An existing filename.</param>        
        public static BitmapSource GetImgIconForFile(string filename, ShellIconSize size, bool isDir = false)
        {
            // Returns null when the shell gave no icon, so every caller must handle a null image.
            var icon = GetIconForFile(filename, size, isDir);
            if (icon == null)
                return null;

            var bmp = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                new Int32Rect(0, 0, icon.Width, icon.Height),
                BitmapSizeOptions.FromEmptyOptions());

            // A frozen bitmap can be shared across threads and bound from any WPF dispatcher.
            if (bmp != null && bmp.CanFreeze && !bmp.IsFrozen)
                bmp.Freeze();

            return bmp;
        }

        /// <summary>
        /// Returns an icon for a given file - indicated by filename - that contains an embedded
        /// icon - like an .exe, .dll, .ico etc.
        /// </summary>
        /// <param name="isDir">Whether the path is a directory</param>
        /// <param name="size">the size</param>
        /// <param name="filename">An existing filename.</param>
        public static Icon GetIconForFile(string filename, ShellIconSize size, bool isDir = false)
        {
            var shfi = new Shfileinfo();
            // The normal attribute is always sent. The directory bit is only OR'd in when isDir is
            // set.
            uint flags = FileAttributeNormal;

            if (isDir)
                flags |= FileAttributeDirectory;

            // The return value is ignored. Success is judged only by whether hIcon was filled.
            NativeMethods.SHGetFileInfo(filename,
                flags,
                ref shfi,
                (uint)Marshal.SizeOf(shfi),
                size);

            Icon icon = null;
            // ToInt32 throws OverflowException on a 64-bit process if the handle does not fit in
            // 32 bits.
            if (shfi.hIcon.ToInt32() != 0)
            {
                // The clone owns its own handle, so the shell handle can be destroyed next without
                // invalidating the returned Icon.
                icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
                NativeMethods.DestroyIcon(shfi.hIcon);
            }

            return icon;
        }
        #endregion

        #region Extension Icons

        /// <summary>
        /// Returns an icon for a given file extension
        /// </summary>
        /// <param name="extension">Extension to get the icon for. Extensions have to include the ".".</param>
        /// <return>BitmapSource</return>
        /// <param name="size">size of the resulting icon</param>
        public static BitmapSource GetImgIconForExtension(string extension, ShellIconSize size)
        {
            var icon = GetIconForExtension(extension, size);
            if (icon == null)
                return null;

            var bmp = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                new Int32Rect(0, 0, icon.Width, icon.Height),
                BitmapSizeOptions.FromEmptyOptions());

            if (bmp != null && bmp.CanFreeze && !bmp.IsFrozen)
                bmp.Freeze();

            return bmp;
        }

        /// <summary>
        /// Returns an icon for a given file extension
        /// </summary>
        /// <param name="extension">Extension to get the icon for. Extensions have to include the ".".</param>
        /// <param name="size">size of the resulting icon</param>
        public static Icon GetIconForExtension(string extension, ShellIconSize size)
        {
            // Forces lookup by extension alone, so no file with that name needs to exist.
            size |= (ShellIconSize)ShgfiUsefileattributes;
            return GetIconForFile(extension, size, false);
        }


        #endregion

        #region Library Extension Icons
        /// <summary>
        /// Same bitmap path as above, but the icon comes from the registry's DefaultIcon entry.
        /// </summary>
        public static BitmapSource GetLibImgIconForExtension(string extension, ShellIconSize size)
        {
            var icon = GetLibIconForExtension(extension, size);
            if (icon == null)
                return null;

            var bmp = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                new Int32Rect(0, 0, icon.Width, icon.Height),
                BitmapSizeOptions.FromEmptyOptions());

            if (bmp != null && bmp.CanFreeze && !bmp.IsFrozen)
                bmp.Freeze();

            return bmp;
        }

        public static Icon GetLibIconForExtension(string extension, ShellIconSize size)
        {
            // Resolves in this order: extension key, then its ProgID, then the ProgID's
            // DefaultIcon, falling back to CLSID\{id}\DefaultIcon. Any missing link returns null.
            var ctrt = Registry.ClassesRoot.OpenSubKey(extension);
            if (ctrt == null)
                return null;
                
            // A missing default value becomes an empty string rather than null.
            var filetype = Convert.ToString(ctrt.GetValue(null)); // (Default)            
            var ftrt = Registry.ClassesRoot.OpenSubKey(filetype);
            if (ftrt == null)
                return null;

            var diconrt = ftrt.OpenSubKey("DefaultIcon");
            if (diconrt == null)
            {
                var clsidrt = ftrt.OpenSubKey("CLSID");
                if (clsidrt == null)
                    return null;
                // HKEY_CLASSES_ROOT\CLSID\{20D04FE0-3AEA-1069-A2D8-08002B30309D}                
                var clsid =  "CLSID\\" + Convert.ToString(clsidrt.GetValue(null)) + "\\DefaultIcon";
                diconrt = Registry.ClassesRoot.OpenSubKey(clsid);
                if (diconrt == null)
                    return null;
            }

            // DefaultIcon reads "path,index". A missing index means 0, and a non-numeric index
            // throws from int.Parse.
            var tokens = Convert.ToString(diconrt.GetValue(null)).Split(',');
            var lg = new IntPtr[1];
                                    
            // Only one icon is requested. The same buffer receives either the large or the small
            // icon, depending on the exact size value; any other combined value requests neither.
            if (NativeMethods.ExtractIconEx(tokens[0], tokens.Length > 1 ? int.Parse(tokens[1]) : 0, 
                size == ShellIconSize.LargeIcon ? lg : null, 
                size == ShellIconSize.SmallIcon ? lg : null, 1) > 0)
            {
                // Icon.FromHandle does not take ownership, so the clone gets its own handle and the
                // extracted one is destroyed here.
                var icon = (Icon)Icon.FromHandle(lg[0]).Clone();
                NativeMethods.DestroyIcon(lg[0]);
                return icon;
            }

            return null;
        }
        #endregion
    }
}
