/*
 * Keeps a PitchTrackViewerContent object's integer Height and Width in step with this WPF
 * control's rendered size. The size is copied once when new content is assigned to the dependency
 * property, and again on every later resize.
 */
using System.Windows;
using System.Windows.Controls;

namespace Music.Audio2.Controls
{
    public partial class PitchTrackViewer : UserControl
    {
        public PitchTrackViewer()
        {
            InitializeComponent();
        }

        public PitchTrackViewerContent PitchTrackViewerContent
        {
            get { return (PitchTrackViewerContent)GetValue(PitchTrackViewerContentProperty); }
            set { SetValue(PitchTrackViewerContentProperty, value); }
        }

        public static readonly DependencyProperty PitchTrackViewerContentProperty =
            DependencyProperty.Register("PitchTrackViewerContent", typeof(PitchTrackViewerContent), typeof(PitchTrackViewer),
                new PropertyMetadata(null, PitchTrackViewerContentPropertyChanged));

        private static void PitchTrackViewerContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as PitchTrackViewer;
            if (p != null)
            {
                var s = e.NewValue as PitchTrackViewerContent;
                if (s != null)
                {
                    // The casts truncate the size, so 120.7 becomes 120. Before the first layout
                    // pass, ActualHeight and ActualWidth are still 0.
                    s.Height = (int)p.ActualHeight;
                    s.Width = (int)p.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Handles resizes after content is assigned. The property callback only runs when a new
        /// value is set.
        /// </summary>
        private void PitchTrackViewer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged || e.WidthChanged)
            {
                // The property defaults to null, so there may be no content to size yet.
                if (PitchTrackViewerContent != null)
                {
                    PitchTrackViewerContent.Height = (int)ActualHeight;
                    PitchTrackViewerContent.Width = (int)ActualWidth;
                }
            }
        }
    }
}
