/*
 * Pairs the image drawn for a beat's accidental with a flag saying whether it is a sharp; both
 * stay settable after construction.
 */
using System.Windows.Controls;

namespace Music.ImageScore.Drawing;

public class BeatAccidentalInfo
{
    public BeatAccidentalInfo(System.Windows.Controls.Image accidentalImage, bool isSharp)
    {
        AccidentalImage = accidentalImage;
        IsSharp = isSharp;
    }

    public System.Windows.Controls.Image AccidentalImage { get; set; }
    public bool IsSharp { get; set; }
}
