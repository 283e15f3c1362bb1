/*
 * Mutable holder for an X position and a width; ToString prints X first, then the width.
 */
namespace Music.Staff.Model;

internal class WidthAndX(double width, double x)
{
    public double Width { get; set; } = width;
    public double X { get; set; } = x;

    public override string ToString()
    {
        return $"X:{X}  宽度:{Width}";
    }
}
