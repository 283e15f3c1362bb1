/*
 * Supplies shared WPF icons for the resource selector, each loaded once from a pack URI in this
 * assembly's Image folder through a Lazy field. The constructor forces the four single icons to
 * load and freezes them, so later readers get read-only bitmaps. File-type icons sit in a separate
 * lazy dictionary keyed by FileTypeInfo and are decoded at a fixed width. All fields are static,
 * so every instance shares the same images.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Music.Common.Enums;

namespace MimeNo.ResourceSelect
{
    /// <summary>
    /// 资源组件
    /// </summary>
    public class ResourceSelectModule
    {
        /// <summary>
        /// Width passed to GetIcon for the file-type icons only; the four single icons keep the
        /// default of 0.
        /// </summary>
        private const int Decodewidth = 61;
        /// <summary>
        /// 构造
        /// </summary>
        [Unity.InjectionConstructor]
        public ResourceSelectModule()
        {
            // Reading Value runs the Lazy factory on first access. Freeze throws when CanFreeze is
            // false, hence that check. IsFrozen skips bitmaps that an earlier instance already
            // froze, since the fields are static and shared.
            if (!ImgFolder.Value.IsFrozen && ImgFolder.Value.CanFreeze) ImgFolder.Value.Freeze();
            if (!ImgComputerHome.Value.IsFrozen && ImgComputerHome.Value.CanFreeze) ImgComputerHome.Value.Freeze();
            if (!ImgNetDirkHome.Value.IsFrozen && ImgNetDirkHome.Value.CanFreeze) ImgNetDirkHome.Value.Freeze();
            if (!ImgArrowHome.Value.IsFrozen && ImgArrowHome.Value.CanFreeze) ImgArrowHome.Value.Freeze();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// 获取Image文件夹下面的图片
        /// </summary>
        private static BitmapImage GetIcon(string strImg, int width = 0)
        {
           // Passes the URI and width straight to the helper; whatever it returns is what each
           // Lazy field caches for the life of the process.
           return  WpfFrame.BitmapSourceExt.GetBitmapFromResources(strImg, width);
        }
        /// <summary>
        /// 文件夹图标
        /// </summary>
        public static readonly Lazy<BitmapImage> ImgFolder = new Lazy<BitmapImage>(()=> GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/folder.png"));
        /// <summary>
        /// 本地
        /// </summary>
        public static readonly Lazy<BitmapImage> ImgComputerHome = new Lazy<BitmapImage>(() => GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/computer.png"));
        /// <summary>
        /// 教研室网盘
        /// </summary>
        public static readonly Lazy<BitmapImage> ImgNetDirkHome = new Lazy<BitmapImage>(() => GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/netdirk.png"));
        /// <summary>
        /// 右箭头
        /// </summary>
        public static readonly Lazy<BitmapImage> ImgArrowHome = new Lazy<BitmapImage>(() => GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/RightArrow.png"));
        /// <summary>
        /// 类型图标
        /// </summary>
        public static readonly Lazy<Dictionary<FileTypeInfo, BitmapImage>> FileTypeMappingImgs =
            new Lazy<Dictionary<FileTypeInfo, BitmapImage>>(() =>
            {
                // The plain file entry maps to null, so callers must handle a missing image for
                // that type. These bitmaps are not frozen by the constructor, because it never
                // reads this dictionary.
                return new Dictionary<FileTypeInfo, BitmapImage>()
                {
                    {FileTypeInfo.file, null},
                    {FileTypeInfo.gp3, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/staff.png", Decodewidth)},
                    {FileTypeInfo.dtx, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/drum.png", Decodewidth)},
                    {FileTypeInfo.ppt, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/ppt.png", Decodewidth)},
                    {FileTypeInfo.Word, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/word.png", Decodewidth)},
                    {FileTypeInfo.PDF, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/pdf.png", Decodewidth)},
                    {FileTypeInfo.Audio, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/audio.png", Decodewidth)},
                    {FileTypeInfo.Video, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/video.png", Decodewidth)},
                    {FileTypeInfo.Image, GetIcon(@"pack://application:,,,/MimeNo.ResourceSelect;component/Image/image.png", Decodewidth)},
                };
            });
    }
}
