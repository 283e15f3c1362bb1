/*
 * Builds the balloon-style note images as two brush lists, one labelled for JianPu and one for
 * note names, exposed through INoteImageBrushesSet. Each list holds eight brushes in the same
 * order: index 0 is the rest image, then indexes 1 through 7 follow the do, re, mi, fa, sol, la
 * and si files. All images come from pack URIs into this assembly's resources and are loaded when
 * the object is constructed, so creating a set does its image work up front.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Music.ImageScore.Drawing;

public class NoteImageBalloonBrushesSet : INoteImageBrushesSet
{
    public NoteImageBalloonBrushesSet()
    {
        // The JianPu folder in each URI selects the label style; keeping this order equal to the
        // NoteName list means one index names the same note in both lists.
        ImageBrushesWithJianPu =
        [
            new ImageBrush(
                new BitmapImage(
                    new Uri(
                        "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/rest.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/do.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/re.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/mi.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/fa.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/sol.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/la.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/JianPu/si.png")))
        ];
        // Same eight-entry order as the JianPu list, read from the NoteName folder instead.
        ImageBrushesWithNoteName =
        [
            new ImageBrush(
                new BitmapImage(
                    new Uri(
                        "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/rest.png"))
            ),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/do.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/re.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/mi.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/fa.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/sol.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/la.png"))),
            new ImageBrush(
                new BitmapImage(new Uri(
                    "pack://application:,,,/Music.ImageScore;component/Resources/Balloon/NoteName/si.png")))
        ];
    }

    /// <summary>
    /// Typed as IReadOnlyList&lt;ImageBrush&gt;, the same type DrawingParameters accepts for
    /// NoteImageBrushes.
    /// </summary>
    public IReadOnlyList<ImageBrush> ImageBrushesWithJianPu { get; }

    /// <summary>
    /// Fixed after construction, since neither list has a setter.
    /// </summary>
    public IReadOnlyList<ImageBrush> ImageBrushesWithNoteName { get; }
}
