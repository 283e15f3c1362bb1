/*
 * Holds the fixed table of instruments, each pairing a MIDI instrument id with a Chinese display
 * name and an icon from this assembly's InstrumentImg resources. The table is built once, on the
 * first read of InstrumentInfoList, and every icon is loaded at that moment. Later reads return
 * the same list. InstrumentIdToImg searches it by id and uses the first entry, piano, as its
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using WpfFrame;

namespace Music.Staff.Model;

/// <summary>
/// Ids are zero-based General MIDI program numbers, e.g. 0 piano, 40 violin, 56 trumpet, 73 flute.
/// The 35 entries are not ordered by id (47 follows 109), so lookups search by MidiInstrumentId
/// rather than index by id; index 0 matters only as the converter's fallback.
/// </summary>
public static class InstrumentInfo
{
    /// <summary>
    /// Returns the one shared, mutable List, so adding, removing or reordering entries through it
    /// changes every later lookup, and moving piano off index 0 changes the fallback. Lazy's
    /// default mode runs the builder at most once, even when several threads read the list first.
    /// </summary>
    public static List<InstrumentInfoWithIcon> InstrumentInfoList => LazyInstrumentInfoList.Value;

    /// <summary>
    /// Called once per entry while the table is built.
    /// </summary>
    private static BitmapImage GetIcon(string strImg)
    {
        return BitmapSourceExt.GetBitmapFromResources(strImg, 64);
    }
    // 使用 Lazy<T> 进行惰性初始化
    private static readonly Lazy<List<InstrumentInfoWithIcon>> LazyInstrumentInfoList = new(() =>
        [
          new(0, "钢琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/钢琴.png")),
          new(6, "拨弦古钢琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/拨弦古钢琴.png")),
          new(10, "八音盒", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/八音盒.png")),
          new(12, "马林巴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/马林巴.png")),
          new(13, "木琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/木琴.png")),
          new(21, "手风琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/手风琴.png")),
          new(22, "口琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/口琴.png")),
          new(24, "吉他", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/吉他.png")),
          new(27, "电吉他", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/电吉他.png")),
          new(33, "电贝司", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/电贝司.png")),
          new(40, "小提琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/小提琴.png")),
          new(41, "中提琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/中提琴.png")),
          new(42, "大提琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/大提琴.png")),
          new(43, "低音提琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/低音提琴.png")),
          new(46, "竖琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/竖琴.png")),
          new(56, "小号", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/小号.png")),
          new(57, "长号", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/长号.png")),
          new(58, "大号", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/大号.png")),
          new(60, "圆号", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/圆号.png")),
          new(65, "萨克斯", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/萨克斯.png")),
          new(68, "双簧管", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/双簧管.png")),
          new(69, "英国管", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/英国管.png")),
          new(70, "大管", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/大管.png")),
          new(71, "单簧管", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/单簧管.png")),
          new(72, "短笛", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/短笛.png")),
          new(73, "长笛", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/长笛.png")),
          new(74, "竖笛", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/竖笛.png")),
          new(75, "排箫", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/排箫.png")),
          new(105, "班卓琴", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/班卓琴.png")),
          new(109, "风笛", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/新风笛.png")),
          new(47, "定音鼓", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/定音鼓.png")),
          new(112, "铃铛", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/铃铛.png")),
          new(115, "木鱼", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/木鱼.png")),
          new(116, "太鼓", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/太鼓.png")),
          new(117, "嗵鼓", GetIcon(@"pack://application:,,,/Music.Staff;component/InstrumentImg/嗵鼓.png")),
        ]);
}
