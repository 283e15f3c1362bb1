/*
 * Builds the cake-style note images as two brush lists, one labelled for JianPu and one for note
 * names, exposed through INoteImageBrushesSet. Both lists have eight entries in one order: index 0
 * is the rest image, and indexes 1 through 7 follow the do, re, mi, fa, sol, la and si files.
 * Every image is loaded from a pack URI into this assembly's resources during construction, so the
 * whole set is ready once the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Music.ImageScore.Drawing;

public class NoteImageCakeBrushesSet : INoteImageBrushesSet
{
    public NoteImageCakeBrushesSet()
    {
        // Files come from the Cake/JianPu folder; the order must stay equal to the NoteName list
        // so an index means the same note in either.
        ImageBrushesWithJianPu =
        [
            new ImageBrush(
                new BitmapImage(
                    new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/rest.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/do.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/re.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/mi.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/fa.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/sol.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/la.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/JianPu/si.png")))
        ];
        // Same eight-entry order as the JianPu list, taken from the Cake/NoteName folder.
        ImageBrushesWithNoteName =
        [
            new ImageBrush(
                new BitmapImage(
                    new Uri(
                        "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/rest.png"))
            ),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/do.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/re.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/mi.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/fa.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/sol.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/la.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Cake/NoteName/si.png")))
        ];
    }

    /// <summary>
    /// Typed as IReadOnlyList&lt;ImageBrush&gt;, matching what DrawingParameters takes as
    /// NoteImageBrushes.
    /// </summary>
    public IReadOnlyList<ImageBrush> ImageBrushesWithJianPu { get; }

    /// <summary>
    /// No setter, so the lists cannot be replaced after construction.
    /// </summary>
    public IReadOnlyList<ImageBrush> ImageBrushesWithNoteName { get; }
}
