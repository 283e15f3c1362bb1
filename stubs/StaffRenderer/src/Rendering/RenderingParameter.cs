// Stand-in for the staff renderer's drawing parameters: the colours of the seven scale degrees.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Music.MusicXml.GdiRender.Rendering
{
    public static class RenderingParameter
    {
        /// <summary>
        /// One colour per scale degree, do (index 0) to si (index 6).
        /// </summary>
        public static readonly Lazy<List<Color>> LazyLstNoteColors = new(() =>
        [
            Colors.Red, Colors.Orange, Colors.Gold, Colors.Green, Colors.DeepSkyBlue, Colors.Blue, Colors.Purple
        ]);
    }
}
