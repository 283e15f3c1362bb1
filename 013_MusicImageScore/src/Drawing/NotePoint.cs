/*
 * Mutable X and Y coordinate pair for a note.
 */
namespace Music.ImageScore.Drawing;

internal class NotePoint
{
    public double NoteY { get; set; }
    public double NoteX { get; set; }
}
