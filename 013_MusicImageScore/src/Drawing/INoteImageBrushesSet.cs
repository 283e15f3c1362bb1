/*
 * Exposes two read-only lists of WPF image brushes for score notes, one for jianpu numbers and one
 * for note names.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Music.ImageScore.Drawing
{
    /// <summary>
    /// 歌谱音符图像笔刷集。
    /// </summary>
    public interface INoteImageBrushesSet
    {
        IReadOnlyList<ImageBrush> ImageBrushesWithJianPu { get; }
        IReadOnlyList<ImageBrush> ImageBrushesWithNoteName { get; }
    }
}
