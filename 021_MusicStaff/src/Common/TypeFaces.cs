/*
 * Provides one shared Bravura Typeface, loaded by pack URI from the Fonts folder of the
 * Music.Resources assembly and built on first access.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Music.Staff.Common;

public class TypeFaces
{
    // 使用 Lazy<T> 进行延迟初始化
    private static readonly Lazy<Typeface> LazyMusicFont = new(() =>
        new Typeface(new FontFamily(new Uri("pack://application:,,,/Music.Resources;component/"), "./Fonts/#Bravura"),
                     FontStyles.Normal, FontWeights.Normal, FontStretches.Normal));

    // 通过属性公开延迟初始化的实例
    public static Typeface BravuraMusicFont => LazyMusicFont.Value;
}
