using System;
using System.Collections.Generic;
using Music.Common.Enums;

namespace Music.Common.Files
{
    public static class FileTypeMap
    {
        private static readonly Dictionary<string, FileTypeInfo> Map = new Dictionary<string, FileTypeInfo>(StringComparer.OrdinalIgnoreCase)
        {
            { "gp3", FileTypeInfo.gp3 }, { "gp4", FileTypeInfo.gp3 }, { "gp5", FileTypeInfo.gp3 }, { "gpx", FileTypeInfo.gp3 },
            { "xml", FileTypeInfo.gp3 }, { "musicxml", FileTypeInfo.gp3 }, { "staff", FileTypeInfo.gp3 },
            { "dtx", FileTypeInfo.dtx },
            { "ppt", FileTypeInfo.ppt }, { "pptx", FileTypeInfo.ppt },
            { "doc", FileTypeInfo.Word }, { "docx", FileTypeInfo.Word },
            { "pdf", FileTypeInfo.PDF },
            { "wav", FileTypeInfo.Audio }, { "mp3", FileTypeInfo.Audio }, { "wma", FileTypeInfo.Audio }, { "m4a", FileTypeInfo.Audio },
            { "wmv", FileTypeInfo.Video }, { "avi", FileTypeInfo.Video }, { "mp4", FileTypeInfo.Video }, { "mkv", FileTypeInfo.Video },
            { "mpg", FileTypeInfo.Video }, { "mpeg", FileTypeInfo.Video },
            { "png", FileTypeInfo.Image }, { "jpg", FileTypeInfo.Image }, { "jpeg", FileTypeInfo.Image }, { "bmp", FileTypeInfo.Image },
            { "gif", FileTypeInfo.Image },
        };

        /// <summary>
        /// 由扩展名(可带点)取得文件类别,未知的为 file
        /// </summary>
        public static FileTypeInfo GetFileType(string ext)
        {
            return Map.TryGetValue((ext ?? string.Empty).TrimStart('.'), out var type) ? type : FileTypeInfo.file;
        }
    }
}
