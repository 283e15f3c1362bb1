/*
 * Shows a DrumPatternEditor's pattern as a grid with a row per drum track and a column per step,
 * and drives its playback, tempo, saving and export. Opening a file, by navigation or through the
 * FilePath property, stops playback and loads into the editor; the editor's DrumChanged event then
 * rebuilds the grid, and each PlayingEvent moves the step marker. _cells keeps the Border of every
 * track and step, so a click or a played step restyles single cells without a rebuild. _isPlaying
 * is set only by Play, is cleared by Pause and Stop, and decides whether the marker is drawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MimeNo.Pattern;
using MimeNo.Pattern.Structure;
using Microsoft.Win32;
using Prism.Regions;

namespace MimeNo.DrumControl
{
    /// <summary>
    /// The drum machine screen: a grid of drums by steps over DrumPatternEditor, with play, tempo,
    /// save and export. Navigation parameters: FilePath (the .drum file to open), CanChangeSpeed
    /// (the tempo can be changed) and CanBeat (the steps can be hit and cleared). Placed in another
    /// screen (ReadStaff's tone groups), it shows the file bound to FilePath.
    /// </summary>
    public partial class DrumMachineView : UserControl, INavigationAware
    {
        /// <summary>
        /// Every new value, null included, goes through Open, so a null FilePath loads the default
        /// drum set rather than leaving the old pattern.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register(nameof(FilePath),
            typeof(string), typeof(DrumMachineView), new PropertyMetadata(null, (d, e) => ((DrumMachineView)d).Open((string)e.NewValue)));

        private readonly DrumPatternEditor _editor = new DrumPatternEditor(DrumConsts.DefaultBeatCount, DrumConsts.DefaultTempo);

        /// <summary>
        /// Indexed [track, step]; it starts empty so ShowStep loops over nothing before the first
        /// grid is built.
        /// </summary>
        private Border[,] _cells = new Border[0, 0];

        private bool _isPlaying;

        public DrumMachineView()
        {
            InitializeComponent();
            // The slider takes the editor's tempo before its handler is attached, so this first
            // assignment does not write back into the editor.
            SliderTempo.Value = _editor.Tempo;
            SliderTempo.ValueChanged += SliderTempo_OnValueChanged;
            _editor.DrumChanged += (sender, e) => BuildGrid();
            // BeginInvoke queues the marker update on the view's dispatcher, so the cells are
            // touched only on the UI thread whichever thread raises the event.
            _editor.PlayingEvent += (sender, e) => Dispatcher.BeginInvoke(new Action(() => ShowStep(e)));
            Unloaded += (sender, e) => Stop();
        }

        public string FilePath
        {
            get => (string)GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Stop();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only an explicit false disables: a missing or non-bool CanChangeSpeed leaves the
            // slider enabled, and CanBeat works the same for the grid.
            SliderTempo.IsEnabled = !(navigationContext.Parameters["CanChangeSpeed"] is bool canChangeSpeed) || canChangeSpeed;
            GridDrums.IsHitTestVisible = !(navigationContext.Parameters["CanBeat"] is bool canBeat) || canBeat;
            Open(navigationContext.Parameters["FilePath"] as string);
        }

        /// <summary>
        /// Stops and shows the .drum file, or the default drum set when there is none.
        /// </summary>
        private void Open(string filePath)
        {
            // Playback is stopped before loading so it does not run on while the pattern is
            // replaced.
            Stop();
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                _editor.LoadDrums(filePath, true);
            }
            else
            {
                _editor.LoadDefaultDrum("drums.json", true);
            }

            // Setting the slider here raises its ValueChanged handler, which writes this tempo
            // back into the editor as an int.
            SliderTempo.Value = _editor.Tempo;
        }

        private void BuildGrid()
        {
            GridDrums.Children.Clear();
            GridDrums.RowDefinitions.Clear();
            GridDrums.ColumnDefinitions.Clear();
            var tracks = _editor.AudioTracks;
            if (tracks == null)
            {
                return;
            }

            _cells = new Border[tracks.Count, _editor.NoteCount];
            // The loop runs to NoteCount inclusive, giving NoteCount + 1 columns: column 0 holds
            // the track names and step s sits in column s + 1.
            for (var s = 0; s <= _editor.NoteCount; s++)
            {
                GridDrums.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            for (var t = 0; t < tracks.Count; t++)
            {
                GridDrums.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var name = new Border
                {
                    Background = tracks[t].HueBrush,
                    Margin = new Thickness(2),
                    Child = new TextBlock { Text = tracks[t].TrackName, Margin = new Thickness(8, 4, 8, 4) },
                };
                Grid.SetRow(name, t);
                GridDrums.Children.Add(name);

                for (var s = 0; s < _editor.NoteCount; s++)
                {
                    // Tag carries { track, step } so the shared click handler knows which hit to
                    // toggle.
                    var cell = new Border
                    {
                        Width = 32,
                        Height = 32,
                        Margin = new Thickness(2),
                        CornerRadius = new CornerRadius(16),
                        BorderBrush = Brushes.Red,
                        Tag = new[] { t, s },
                    };
                    cell.MouseLeftButtonDown += Cell_OnMouseLeftButtonDown;
                    Grid.SetRow(cell, t);
                    Grid.SetColumn(cell, s + 1);
                    GridDrums.Children.Add(cell);
                    _cells[t, s] = cell;
                    UpdateCell(t, s);
                }
            }
        }

        /// <summary>
        /// Beats alternate between the odd and the even colours; a hit shows its intensity.
        /// </summary>
        private void UpdateCell(int track, int step)
        {
            // Beats are counted from 0, so beats 0, 2, 4… use the odd brushes; were HitsPerBeat 4,
            // steps 0–3 are odd, 4–7 even and 8–11 odd again.
            var isOddBeat = step / DrumConsts.HitsPerBeat % 2 == 0;
            if (!_editor[track, step])
            {
                _cells[track, step].Background = isOddBeat ? DrumBrush.OddRgBrush : DrumBrush.EvenRgBrush;
                return;
            }

            // The brushes run from the 64 to the 255 shade and intensity minus one picks among
            // them, so intensity 1 gives the first brush and 4 the last.
            var intensity = Math.Clamp(_editor.GetIntensity(track, step), DrumConsts.LowIntensity, DrumConsts.MaxIntensity);
            var brushes = isOddBeat
                ? new[] { DrumBrush.OddNodeBrush64, DrumBrush.OddNodeBrush128, DrumBrush.OddNodeBrush192, DrumBrush.OddNodeBrush255 }
                : new[] { DrumBrush.EvenNodeBrush64, DrumBrush.EvenNodeBrush128, DrumBrush.EvenNodeBrush192, DrumBrush.EvenNodeBrush255 };
            _cells[track, step].Background = brushes[intensity - 1];
        }

        private void Cell_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var index = (int[])((Border)sender).Tag;
            // Toggles the hit and recolours only this cell; the grid is not rebuilt.
            _editor[index[0], index[1]] = !_editor[index[0], index[1]];
            UpdateCell(index[0], index[1]);
        }

        /// <summary>
        /// Marks the step being played.
        /// </summary>
        private void ShowStep(DrumPlayingEvent e)
        {
            for (var t = 0; t < _cells.GetLength(0); t++)
            {
                for (var s = 0; s < _cells.GetLength(1); s++)
                {
                    // Every cell is visited so the previous step loses its border; when not
                    // playing all borders go to 0, so a marker update still queued after Stop
                    // clears the marker instead of drawing it.
                    _cells[t, s].BorderThickness = new Thickness(_isPlaying && s == e.NoteStep ? 2 : 0);
                }
            }
        }

        private void Stop()
        {
            // The flag is cleared first so that pending ShowStep calls draw no marker.
            _isPlaying = false;
            _editor.Stop();
        }

        private void ButtonPlay_OnClick(object sender, RoutedEventArgs e)
        {
            _isPlaying = true;
            _editor.Play();
        }

        private void ButtonPause_OnClick(object sender, RoutedEventArgs e)
        {
            // Pause reaches the editor only while playing, so a second press does nothing.
            if (_isPlaying)
            {
                _isPlaying = false;
                _editor.Pause();
            }
        }

        private void ButtonStop_OnClick(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void SliderTempo_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates the slider's value, e.g. 120.7 becomes tempo 120.
            _editor.Tempo = (int)e.NewValue;
        }

        private void ButtonClear_OnClick(object sender, RoutedEventArgs e)
        {
            _editor.ClearDrum();
        }

        private void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            var file = AskFile("鼓谱|*.drum", ".drum");
            if (file != null)
            {
                _editor.SaveDrums(file);
            }
        }

        private void ButtonSaveWave_OnClick(object sender, RoutedEventArgs e)
        {
            var file = AskFile("WAV|*.wav", ".wav");
            if (file != null)
            {
                _editor.SaveWaveFile(file, 1);
            }
        }

        private void ButtonSaveMp3_OnClick(object sender, RoutedEventArgs e)
        {
            var file = AskFile("MP3|*.mp3", ".mp3");
            if (file != null)
            {
                _editor.SaveMp3File(file, 1);
            }
        }

        private string AskFile(string filter, string extension)
        {
            // The dialog proposes the editor's current file name without its extension.
            var dialog = new SaveFileDialog
            {
                Filter = filter,
                DefaultExt = extension,
                FileName = System.IO.Path.GetFileNameWithoutExtension(_editor.FileName),
            };
            // ShowDialog returns a nullable bool; only true counts, so cancelling gives null and
            // the callers save nothing.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
