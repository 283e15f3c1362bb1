/*
 * Draws the first staff of the first track as an image score on ScoreCanvas, beside a staff view
 * that a toggle swaps in, and keeps loop flags and bar buttons matched to the inherited loop bar
 * ids. Each DrawScore rebuilds the drawing status and parameters that the loop and drag handlers
 * read. A drag runs from mouse down, which creates the adorner and captures the mouse, through
 * mouse move to mouse up, which rewrites pitches and redraws both views.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Music.Audio2.Controls;
using Music.ImageScore.Drawing;
using Music.MusicXml.Export;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Model;

namespace Music.ImageScore.View
{
    /// <summary>
    /// Shows a score as an image score (coloured pitch rows with note pictures, crowned rhythm
    /// patterns and their pitch contour) or as staff, and plays it with count-in and beat. A click on a bar number sets the loop start, or the loop end
    /// when it lies after the start; a second click on the same bar clears it. A note dragged to
    /// another row takes that row's pitch (with ByBarId, every note of its bar moves as many rows).
    /// </summary>
    public partial class ImageScoreViewer : BeatScorePlayerControlBase
    {
        /// <summary>
        /// Raised by the open button: the host picks a file and calls OpenScore.
        /// </summary>
        public static readonly RoutedEvent OnOpenScoreEvent = EventManager.RegisterRoutedEvent(
            nameof(OnOpenScore), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageScoreViewer));

        public static readonly DependencyProperty ShowSaveButtonProperty = DependencyProperty.Register(
            nameof(ShowSaveButton), typeof(bool), typeof(ImageScoreViewer), new PropertyMetadata(false));

        /// <summary>
        /// Brush set whose ImageBrushesWithJianPu every drawing uses.
        /// </summary>
        private readonly INoteImageBrushesSet _noteImageBrushesSet = new NoteImageBalloonBrushesSet();
        /// <summary>
        /// Both are replaced on every DrawScore; until the first draw they are null, which
        /// UpdateLoopFlags checks through _drawingStatus.
        /// </summary>
        private DrawingParameters _drawingParameters;
        private DrawingStatus _drawingStatus;
        /// <summary>
        /// Non-null only between mouse down on a note and mouse up; mouse move and mouse up do
        /// nothing while it is null.
        /// </summary>
        private DragAdorner _dragAdorner;
        /// <summary>
        /// Note the drag began on; its LineIndex is the row the move is counted from.
        /// </summary>
        private NoteSummary _dragNoteSummary;

        public ImageScoreViewer()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler OnOpenScore
        {
            add => AddHandler(OnOpenScoreEvent, value);
            remove => RemoveHandler(OnOpenScoreEvent, value);
        }

        public bool ShowSaveButton
        {
            get => (bool)GetValue(ShowSaveButtonProperty);
            set => SetValue(ShowSaveButtonProperty, value);
        }

        /// <summary>
        /// Disable turns note dragging off; ByBarId moves every non-rest beat of the dragged beat's
        /// voice; any other value moves the dragged beat alone.
        /// </summary>
        public DragToAdjustmentNoteValueModes DragToAdjustmentNoteValueMode { get; set; }

        public ScoreViewModes ScoreViewMode => TbStaff.IsChecked == true ? ScoreViewModes.StaffScore : ScoreViewModes.ImageScore;

        /// <summary>
        /// Stops playing and shows the MusicXML file.
        /// </summary>
        public void OpenScore(string fileName)
        {
            Stop();
            ScoreFileName = fileName;
        }

        protected override void OnScoreChanged(Score oldValue, Score newValue)
        {
            DrawScore();
        }

        private void DrawScore()
        {
            var track = Score.Tracks[0];
            _drawingStatus = ScoreDrawer.InitDrawingStatus(track);
            _drawingParameters = new DrawingParameters(ScoreCanvas, track.Staffs[0].Bars, _noteImageBrushesSet.ImageBrushesWithJianPu)
            {
                CanShowNoteLineTitle = true,
                Scale = 1
            };
            // Each rhythm pattern's first beat gets a crown and starts a new stretch of the pitch contour.
            _drawingParameters.RhythmPatternsFirstBeat.AddRange(Score.GetRhythmPatternBeats().Where(b => b.Count > 0).Select(b => b[0]));
            // DrawBars fills _drawingStatus, so the bar buttons and note visuals used below exist
            // only after it; their click handlers are hooked again after each draw.
            ScoreDrawer.DrawBars(_drawingParameters, _drawingStatus);
            foreach (var button in _drawingStatus.BarIdButtonDictionary.Values)
                button.Click += BarIdButton_OnClick;
            // A redraw leaves the loop bar ids unchanged, so their change callbacks do not run;
            // the flags and button states are placed here instead.
            UpdateLoopFlags();
        }

        protected override void OnLoopStartBarIdChanged(int oldValue, int newValue)
        {
            UpdateLoopFlags();
        }

        protected override void OnLoopEndBarIdChanged(int oldValue, int newValue)
        {
            UpdateLoopFlags();
        }

        private void BarIdButton_OnClick(object sender, RoutedEventArgs e)
        {
            var barId = ((Bar)((ToggleButton)sender).DataContext).IndexInStaff;
            // No start yet, or a bar at or before the start, moves the start; a later bar sets the
            // end. With start 3, bar 1 becomes the start and bar 6 the end.
            if (LoopStartBarId == -1 || barId <= LoopStartBarId)
                ((ICommand)SetLoopStartByBarCommand).Execute(barId);
            else
                ((ICommand)SetLoopEndByBarCommand).Execute(barId);
            // A ToggleButton flips its own IsChecked on click, so the buttons are reset to the
            // loop even when the command changes neither bar id.
            UpdateLoopFlags();
        }

        /// <summary>
        /// Flags the loop bars and checks the bar buttons inside the loop.
        /// </summary>
        private void UpdateLoopFlags()
        {
            if (_drawingStatus == null)
                return;
            var bars = _drawingParameters.Bars;
            if (LoopStartBarId >= 0 && LoopStartBarId < bars.Count)
                ScoreDrawer.SetStartFlagByBar(ScoreCanvas, _drawingStatus, bars[LoopStartBarId], _drawingParameters.LoopFlagZIndex);
            else if (_drawingStatus.StartFlag != null)
            {
                ScoreCanvas.Children.Remove(_drawingStatus.StartFlag);
                _drawingStatus.StartFlag = null;
            }

            if (LoopEndBarId >= 0 && LoopEndBarId < bars.Count)
                ScoreDrawer.SetEndFlagByBar(ScoreCanvas, _drawingStatus, bars[LoopEndBarId], _drawingParameters.LoopFlagZIndex);
            else if (_drawingStatus.EndFlag != null)
            {
                ScoreCanvas.Children.Remove(_drawingStatus.EndFlag);
                _drawingStatus.EndFlag = null;
            }

            // A missing start counts from bar 0 and a missing end up to the last bar: with start
            // 2, no end and 8 bars, buttons 2 to 7 are checked; with neither set, none are.
            var start = LoopStartBarId < 0 ? 0 : LoopStartBarId;
            var end = LoopEndBarId < 0 ? bars.Count - 1 : LoopEndBarId;
            foreach (var (bar, button) in _drawingStatus.BarIdButtonDictionary.Select(p => (p.Key, p.Value)))
                button.IsChecked = (LoopStartBarId >= 0 || LoopEndBarId >= 0) && bar.IndexInStaff >= start && bar.IndexInStaff <= end;
        }

        private void ScoreCanvas_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up to the NoteBorder; the loop also stops at a non-Visual ancestor such as a
            // text element, which then fails the test below.
            var element = e.OriginalSource as DependencyObject;
            while (element is Visual && !(element is NoteBorder))
                element = VisualTreeHelper.GetParent(element);
            if (DragToAdjustmentNoteValueMode == DragToAdjustmentNoteValueModes.Disable || !(element is NoteBorder noteBorder))
                return;
            // The clicked border is matched back to its NoteSummary; rests and borders with no
            // summary start no drag.
            var noteSummary = _drawingStatus.BeatsVisualObjectsDictionary.Values.FirstOrDefault(v => v.NoteBorder == noteBorder)?.NoteSummary;
            if (noteSummary == null || noteSummary.IsRest)
                return;

            var barBound = _drawingStatus.BarBoundsDictionary[noteSummary.Beat.ParentVoice.ParentBar];
            var point = e.GetPosition(ScoreCanvas);
            _dragNoteSummary = noteSummary;
            // The adorner is confined to the note's bar rectangle and reports the LineIndex read
            // on mouse up.
            _dragAdorner = new DragAdorner(ScoreCanvas, noteBorder, new Rect(barBound.TopLeft, barBound.BottomRight), point, point,
                _drawingParameters.ScaledNoteLineSpacing, _drawingStatus.NoteLinesInfoList, _drawingParameters.NoteImageBrushes);
            AdornerLayer.GetAdornerLayer(ScoreCanvas).Add(_dragAdorner);
            // Capturing lets mouse up reach the canvas even when the button is released outside
            // it.
            ScoreCanvas.CaptureMouse();
            e.Handled = true;
        }

        private void ScoreCanvas_OnMouseMove(object sender, MouseEventArgs e)
        {
            _dragAdorner?.Update(e.GetPosition(ScoreCanvas));
        }

        private void ScoreCanvas_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragAdorner == null)
                return;
            ScoreCanvas.ReleaseMouseCapture();
            AdornerLayer.GetAdornerLayer(ScoreCanvas).Remove(_dragAdorner);
            // Rows moved, read before the adorner is dropped; zero means the note returned to its
            // row and nothing is rewritten or redrawn.
            var rows = _dragAdorner.LineIndex - _dragNoteSummary.LineIndex;
            _dragAdorner = null;
            if (rows == 0)
                return;

            var beats = DragToAdjustmentNoteValueMode == DragToAdjustmentNoteValueModes.ByBarId
                ? _dragNoteSummary.Beat.ParentVoice.Beats.Where(b => !b.IsRest).ToList()
                : new() { _dragNoteSummary.Beat };
            var lines = _drawingStatus.NoteLinesInfoList;
            foreach (var beat in beats)
            {
                var lineIndex = _drawingStatus.BeatsVisualObjectsDictionary[beat].NoteSummary.LineIndex + rows;
                // Only each beat's first note changes; a target past either end is clamped, so
                // with 20 rows, row 18 moved by 5 lands on row 19.
                SetNoteToLine(beat.Notes.First(), lines[Math.Clamp(lineIndex, 0, lines.Count - 1)]);
            }

            // The image score is redrawn from the changed notes and the staff view's tracks are
            // invalidated.
            DrawScore();
            StaffScore.InvalidateTracks(true);
        }

        /// <summary>
        /// Gives the note the row's letter and pitch, keeping the track's transposition.
        /// </summary>
        private static void SetNoteToLine(Note note, NoteLineInfo line)
        {
            // Transposition is the gap between the written pitch and RealValue; adding it to the
            // row's value keeps that gap after the move.
            var transposition = note.Octave * 12 + note.StepTone + (int)note.Alter - note.RealValue;
            var value = line.RealValue + transposition;
            note.Step = line.Step;
            // StepTone is read after Step is set. With transposition 0, row value 62 and StepTone
            // 2, Octave is round(60/12) = 5 and Alter 62 − 60 − 2 = 0; value 63 gives Alter 1.
            note.Octave = (int)Math.Round((value - note.StepTone) / 12.0);
            note.Alter = value - note.Octave * 12 - note.StepTone;
        }

        private void ButtonOpen_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(OnOpenScoreEvent, this));
        }

        private void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            if (Score == null)
                return;
            var dialog = new SaveFileDialog { Filter = "MusicXML|*.xml", FileName = Path.GetFileNameWithoutExtension(ScoreFileName) };
            if (dialog.ShowDialog() == true)
                Score.ToXmlFile(dialog.FileName);
        }

        private void ToggleButtonStaff_OnClick(object sender, RoutedEventArgs e)
        {
            // Exactly one of the staff view and the image scroll viewer is visible, chosen by the
            // toggle state.
            var isStaff = ScoreViewMode == ScoreViewModes.StaffScore;
            StaffScore.Visibility = isStaff ? Visibility.Visible : Visibility.Collapsed;
            ImageScrollViewer.Visibility = isStaff ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
