/*
 * Records the canvas rectangle one bar occupies as two corner points, so a point can be matched to
 * its bar by vertical position alone.
 */
using System.Windows;
using Music.MusicXml.Model;

namespace Music.ImageScore.Drawing;

public class BarBound
{
    public BarBound(Point topLeft, Point bottomRight, Bar bar)
    {
        TopLeft = topLeft;
        BottomRight = bottomRight;
        Bar = bar;
    }

    public Point TopLeft { get; }
    public Point BottomRight { get; }
    public double Height => BottomRight.Y - TopLeft.Y;
    public Bar Bar { get; }

    /// <summary>
    /// Both edges are inclusive, so a point lying exactly on the top or bottom counts as inside;
    /// the X coordinate is never checked.
    /// </summary>
    public bool IsContainPointY(Point point)
    {
        return TopLeft.Y <= point.Y && BottomRight.Y >= point.Y;
    }
}
