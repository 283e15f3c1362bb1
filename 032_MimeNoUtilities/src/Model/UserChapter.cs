/*
 * A plain record of the chapter a user last showed: UId, the grade, book and chapter names, and a
 * Time.
 */
using System;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 用户最近一次展示的章节(存于 UserChapters.xml)
    /// </summary>
    public class UserChapter
    {
        public string UId { get; set; }

        public string GradeName { get; set; }

        public string BookName { get; set; }

        public string ChapterName { get; set; }

        public DateTime Time { get; set; }
    }
}
