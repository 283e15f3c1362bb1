/*
 * Hosts a note grid (MidiForm) and a pitch trace (TrackControl) inside a main scroll viewer whose
 * offsets stay linked two ways with a horizontal and a vertical side viewer. When a VoiceRange is
 * set, the vertical scroll is framed around that span of notes on load, on every MidiForm resize
 * and on demand. The same computation also stores the span's pixel bounds in HeightRange. Detected
 * pitches are plotted by mapping a fraction of the take onto the grid width, and the view can
 * scroll so the newest point stays visible.
 */
using MimeNo.MusicalForm.Model;
using MimeNo.MusicalForm.ViewModel;
using MimeNo.Utilities;
using Music.Audio2.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MimeNo.MusicalForm.Utils;

namespace MimeNo.MusicalForm.Controls {
    /// <summary>
    /// PitchDetectedControl.xaml 的交互逻辑
    /// </summary>
    public partial class PitchDetectedControl : UserControl {
        private Ellipse _ellip = new Ellipse() { Fill = Brushes.White, Stroke = Brushes.Red, Width = 12, Height = 12, StrokeThickness = 1.5 };
        private Point _prevPoint = new System.Windows.Point(0, 0);
        /// <summary>
        /// Pixel pair (targetHeightUp, targetHeightDown) that this class writes each time it frames
        /// VoiceRange.
        /// </summary>
        public Tuple<double, double> HeightRange;

        /// <summary>
        /// 调用外部数据定义导出值域（音符索引）
        /// </summary>
        public Tuple<int, int> VoiceRange { get; set; }
        /// <summary>
        /// The scroll handlers link ScrollMain with ScrollX and ScrollY in both directions, so
        /// dragging any of the three viewers moves the matching axis of the others.
        /// </summary>
        public PitchDetectedControl () {
            InitializeComponent();
            ScrollMain.ScrollChanged += ScrollMain_ScrollChanged;
            ScrollY.ScrollChanged += ScrollY_ScrollChanged;
            ScrollX.ScrollChanged += ScrollX_ScrollChanged;
            MidiForm.SizeChanged += MidiFormSizeChanged;
            MidiForm.SampleMidiNoteChanged += MidiFormSampleMidiNoteChanged;
            Loaded += PitchDetectedControl_Loaded;
        }
        /// <summary>
        /// Any change to the grid's sample notes triggers a redraw of the pitch trace through
        /// Redrawing(true).
        /// </summary>
        private void MidiFormSampleMidiNoteChanged(object sender, EventArgs e) {
            TrackControl.Redrawing(true);
        }
        private void PitchDetectedControl_Loaded(object sender, RoutedEventArgs e) {
            if (VoiceRange != null) {
                double Offset = 0;
                // Invoke is synchronous, so Offset is assigned before the second action reads it;
                // if either Dispatcher is null that call is skipped, and Offset keeps 0 and
                // scrolls to the top.
                MidiForm.Dispatcher?.Invoke(new Action(() => {

                    double targetHeightUp = (ControlsConstant.NoteCount - VoiceRange.Item1 + ControlsConstant.NoteStart + 1) * ControlsConstant.ModHeight;
                    // Rows count down from the top, so the higher note lies nearer the top. For
                    // VoiceRange (60, 72), Up minus Down is (72 − 60 + 2) rows, which is 14 rows,
                    // one spare row on each side.
                    double targetHeightDown = (ControlsConstant.NoteCount - VoiceRange.Item2 + ControlsConstant.NoteStart - 1) * ControlsConstant.ModHeight;
                    
                    // For (60, 72) the check compares 16 rows against the viewport height. If the
                    // span does not fit, the top of the span sits one row below the viewport top;
                    // otherwise it sits two rows below.
                    if (targetHeightUp - targetHeightDown + ControlsConstant.ModHeight * 2 > ScrollMain.ViewportHeight) {
                        Offset = targetHeightDown - ControlsConstant.ModHeight;
                    } else {
                        Offset = targetHeightDown - ControlsConstant.ModHeight * 2;
                    }
                    HeightRange = new Tuple<double, double>(targetHeightUp, targetHeightDown);

                }));
                Action action = new Action(() => {
                    ScrollMain.ScrollToVerticalOffset(Offset);
                    ScrollMain.ScrollToHorizontalOffset(0);
                });
                ScrollMain.Dispatcher?.Invoke(action);
            }
        }
        /// <summary>
        /// Repeats the load-time framing after every MidiForm resize, because the viewport height
        /// used in the fit test may have changed; it also resets the horizontal scroll to 0.
        /// </summary>
        private void MidiFormSizeChanged(object sender, SizeChangedEventArgs e) {
            if (VoiceRange != null) {
                double Offset = 0;
                MidiForm.Dispatcher?.Invoke(new Action(() => {

                    double targetHeightUp = (ControlsConstant.NoteCount - VoiceRange.Item1 + ControlsConstant.NoteStart + 1) * ControlsConstant.ModHeight;
                    double targetHeightDown = (ControlsConstant.NoteCount - VoiceRange.Item2 + ControlsConstant.NoteStart - 1) * ControlsConstant.ModHeight;

                    if (targetHeightUp - targetHeightDown + ControlsConstant.ModHeight * 2 > ScrollMain.ViewportHeight) {
                        Offset = targetHeightDown - ControlsConstant.ModHeight;
                    } else {
                        Offset = targetHeightDown - ControlsConstant.ModHeight * 2;
                    }

                    HeightRange = new Tuple<double, double>(targetHeightUp, targetHeightDown);
                }));
                Action action = new Action(() => {
                    ScrollMain.ScrollToVerticalOffset(Offset);
                    ScrollMain.ScrollToHorizontalOffset(0);
                });
                ScrollMain.Dispatcher?.Invoke(action);
            }
        }
        /// <summary>
        /// The side viewers only push their offsets into ScrollMain; ScrollMain_ScrollChanged
        /// pushes them back out.
        /// </summary>
        private void ScrollX_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            var xOffset = e.HorizontalOffset;
            ScrollMain.ScrollToHorizontalOffset(xOffset);
        }
        private void ScrollY_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            var offset = e.VerticalOffset;
            ScrollMain.ScrollToVerticalOffset(offset);
        }
        private void ScrollMain_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            var offset = e.VerticalOffset;
            ScrollY.ScrollToVerticalOffset(offset);
            var xOffset = e.HorizontalOffset;
            ScrollX.ScrollToHorizontalOffset(xOffset);
        }
        /// <summary>
        /// Same framing as on load, but run as a single dispatcher action, and it leaves the
        /// horizontal offset unchanged.
        /// </summary>
        public void SetScrollVertical() {
            if (VoiceRange != null) {
                double Offset = 0;
                Action action = new Action(() => {

                    double targetHeightUp = (ControlsConstant.NoteCount - VoiceRange.Item1 + ControlsConstant.NoteStart + 1) * ControlsConstant.ModHeight;
                    double targetHeightDown = (ControlsConstant.NoteCount - VoiceRange.Item2 + ControlsConstant.NoteStart - 1) * ControlsConstant.ModHeight;

                    if (targetHeightUp - targetHeightDown + ControlsConstant.ModHeight * 2 > ScrollMain.ViewportHeight) {
                        Offset = targetHeightDown - ControlsConstant.ModHeight;
                    } else {
                        Offset = targetHeightDown - ControlsConstant.ModHeight * 2;
                    }
                    HeightRange = new Tuple<double, double>(targetHeightUp, targetHeightDown);
                    ScrollMain.ScrollToVerticalOffset(Offset);
                });
                ScrollMain.Dispatcher?.Invoke(action);
            }
        }
        public void Clear() {
        }
        /// <summary>
        /// Draws one tracked pitch: position is the fraction of the take reached, so it falls on the
        /// same x as the notes sung at that moment; pitch is a MIDI note number; time is the take's
        /// clock in ms. With followPoint, a point leaving the view scrolls it on.
        /// </summary>
        public void AddPitchPoint(double position, double pitch, double time, bool followPoint) {
            // Position is a fraction of the grid width: 0.5 on a 2000-pixel-wide MidiForm gives x
            // = 1000.
            var x = position * MidiForm.Width;
            TrackControl.AddTrackPoint(x, pitch);
            // If the point is outside the visible strip, the view scrolls to put it a quarter
            // viewport from the left. With an 800-pixel viewport, x = 1000 gives offset 800, so
            // the point shows 200 pixels in.
            if (followPoint && (x < ScrollMain.HorizontalOffset || x > ScrollMain.HorizontalOffset + ScrollMain.ViewportWidth)) {
                ScrollMain.ScrollToHorizontalOffset(x - ScrollMain.ViewportWidth / 4);
            }
        }
        public void ScrollToHome() {
            Action action = new Action(() => {
                ScrollMain.ScrollToHorizontalOffset(0);
            });
            // Unlike the framing methods, this queues the scroll with BeginInvoke and returns
            // before the scroll happens.
            ScrollMain.Dispatcher?.BeginInvoke(action);
        }
    }
}
