/*
 * Draws a beat ruler on a 24-pixel-high Grid. Beat ticks sit 2 × ModWidth pixels apart. Every
 * BeatCountPerStaff-th beat, starting at x = 0, gets a full-height tick and its 1-based bar
 * number, and the other beats get half-height ticks. Both properties are registered with
 * AffectsRender, so changing either one redraws the ruler.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Music.Audio2.Controls
{
    /// <summary>
    /// 节拍时间线: a tick for every beat (2 × ModWidth pixels apart) and a longer one with the bar
    /// number every BeatCountPerStaff beats.
    /// </summary>
    public class ScrollGrid : Grid
    {
        public static readonly DependencyProperty ModWidthProperty = DependencyProperty.Register(
            nameof(ModWidth), typeof(double), typeof(ScrollGrid),
            new FrameworkPropertyMetadata(50.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BeatCountPerStaffProperty = DependencyProperty.Register(
            nameof(BeatCountPerStaff), typeof(int), typeof(ScrollGrid),
            new FrameworkPropertyMetadata(4, FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly Pen _pen = new Pen(Brushes.Gray, 1);

        public ScrollGrid()
        {
            // Default height, which a style or a caller may override.
            Height = 24;
        }

        /// <summary>
        /// 半拍宽度(像素)
        /// </summary>
        public double ModWidth
        {
            get => (double)GetValue(ModWidthProperty);
            set => SetValue(ModWidthProperty, value);
        }

        /// <summary>
        /// 每小节拍数
        /// </summary>
        public int BeatCountPerStaff
        {
            get => (int)GetValue(BeatCountPerStaffProperty);
            set => SetValue(BeatCountPerStaffProperty, value);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // For example, ModWidth 50 gives 100-pixel beats. With BeatCountPerStaff 4, bar labels
            // 1, 2, 3 fall at x = 0, 400 and 800.
            var beatWidth = ModWidth * 2;
            // A zero beat width would make the loop below endless, and a zero beat count would
            // throw on the modulo, so nothing is drawn in those cases.
            if (beatWidth <= 0 || BeatCountPerStaff <= 0)
            {
                return;
            }

            // The DPI scale lets FormattedText lay out the bar numbers for the current display.
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            // Using <= draws a tick that falls exactly on the right edge.
            for (var beat = 0; beat * beatWidth <= ActualWidth; beat++)
            {
                var x = beat * beatWidth;
                var isBarStart = beat % BeatCountPerStaff == 0;
                // Bar ticks run from the top. Beat ticks start halfway down.
                dc.DrawLine(_pen, new Point(x, isBarStart ? 0 : ActualHeight / 2), new Point(x, ActualHeight));
                if (isBarStart)
                {
                    var text = new FormattedText((beat / BeatCountPerStaff + 1).ToString(CultureInfo.InvariantCulture),
                        CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 11, Brushes.Gray, pixelsPerDip);
                    dc.DrawText(text, new Point(x + 2, 0));
                }
            }
        }
    }
}
