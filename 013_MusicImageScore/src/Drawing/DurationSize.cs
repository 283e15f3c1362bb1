/*
 * Immutable triple of a note duration, its number of dots and a size factor, all fixed at
 * construction.
 */
using Music.MusicXml.Enums;

namespace Music.ImageScore.Drawing;

public class DurationSize
{
    public DurationSize(Duration duration, int countOfDot, double sizeRate)
    {
        Duration = duration;
        CountOfDot = countOfDot;
        SizeRate = sizeRate;
    }

    public Duration Duration { get; }
    public int CountOfDot { get; }
    public double SizeRate { get; }
}
