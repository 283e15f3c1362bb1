/*
 * Hosts a score player view for teaching: a score is opened from a resource dialog, shown and
 * played through the base player. It can then be transposed to another key signature, have one
 * bar's rhythm rewritten, be reloaded from its file, or be exported as WAV or MP3. Commands are
 * built once in the constructor, and their CanExecute checks re-run as Score, PlayState and
 * IsFileOpened change, so editing only runs while playback is stopped or uninitialised. Base-class
 * overrides for Score and PlayState changes refresh the tempo, the track list and the enabled
 * flags, while accompaniment mode hides the editing buttons, trims the track list and turns off
 * horizontal layout. Failures are logged and resurfaced as friendly message exceptions.
 */
using BaseExtensions;
using Music;
using Music.Audio2.Controls;
using Music.Audio2.Midi;
using Music.AudioBase.Enum;
using Music.Exceptions;
using Music.Logger2;
using Music.MusicXml;
using Music.MusicXml.GdiRender.Rendering;
using Music.MusicXml.Model;
using Music.Staff;
using Prism.Common;
using Prism.Regions;
using Microsoft.Win32;
using MimeNo.ResourceSelect.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using Music.Audio2.SoundPlay;
using static Music.MusicXml.FeatureExtract.ToneModeExt;

namespace MimeNo.ClassTools
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class ClassTeaching : BeatScorePlayerControlBase, INavigationAware
    {
        #region DependencyProperty
        /// <summary>
        /// Defaults to true. The change callback raises ShowSaveAsButton also when the value
        /// arrives through a binding or style, which calls SetValue directly and skips the CLR
        /// setter below.
        /// </summary>
        public static readonly DependencyProperty CanSaveProperty = DependencyProperty.Register(
            "CanSave", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(true, CanSavePropertyChanged));
        public static readonly DependencyProperty IsShowChangeTempoButtonProperty = DependencyProperty.Register(
            "IsShowChangeTempoButton", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(true));
        public static readonly DependencyProperty CanChangeKeySigProperty = DependencyProperty.Register(
            "CanChangeKeySig", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(true));
        public static readonly DependencyProperty CanChangeInstrumentProperty = DependencyProperty.Register(
            "CanChangeInstrument", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(true));
        public static readonly DependencyProperty CanDragNoteProperty = DependencyProperty.Register(
            "CanDragNote", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(true));
        /// <summary>
        /// The only one of these properties that starts false; Reset and InitOptStyle put it back
        /// to false.
        /// </summary>
        public static readonly DependencyProperty IsBarSelectingProperty = DependencyProperty.Register(
          "IsBarSelecting", typeof(bool), typeof(ClassTeaching), new PropertyMetadata(false));
        #endregion
        #region static fields
        /// <summary>
        /// Natural note letters in order; LstStepTones holds, at the same index, each letter's
        /// semitone offset from C within an octave. The transposition code uses both lists to shift
        /// letters and to test pitches.
        /// </summary>
        private static readonly List<char> LstSteps = new List<char> { 'C', 'D', 'E', 'F', 'G', 'A', 'B' };
        private static readonly List<int> LstStepTones = new List<int> { 0, 2, 4, 5, 7, 9, 11 };
        #endregion
        #region Internal Fields

        private DelegateCommand _loadedCommand;
        private DelegateCommand _openCommand;
        private DelegateCommand _keySigChangeCommand;
        private DelegateCommand _resetCommand;
        private DelegateCommand _saveAsCommand;
        private IEnumerable<Track> _trackInfos;
        private bool _isAccompany;
        /// <summary>
        /// Starts true, matching the default non-accompaniment mode, in which the IsAccompany
        /// setter also keeps it true.
        /// </summary>
        private bool isHorizontalLayout = true;
        private bool isScrollRealTime = true;
        private bool _zoomIn;

        #endregion

        public ClassTeaching()
        {
            InitializeComponent();
            InitCommands();
        }

        #region Public Properties

        /// <summary>
        /// Called when the base class swaps Score. It copies the score's tempo into the player,
        /// rebuilds the track list for the current mode, and re-raises the two computed flags that
        /// depend on IsFileOpened, since they have no setter of their own.
        /// </summary>
        protected override void OnScoreChanged(Score oldValue, Score newValue)
        {
            //重设速度.
            Tempo = Score.Tempo;
            //重设轨道列表.
            UpdateTrackInfos();
            OnPropertyChanged(nameof(IsBarSelectingEnabled));
            OnPropertyChanged(nameof(IsShowJianPuEnabled));
        }

        public DelegateCommand LoadedCommand
        {
            get => _loadedCommand;
            private set
            {
                if (Equals(_loadedCommand, value))
                {
                    return;
                }

                _loadedCommand = value;
                OnPropertyChanged(nameof(LoadedCommand));
            }
        }

        public DelegateCommand OpenCommand
        {
            get => _openCommand;
            private set
            {
                if (Equals(_openCommand, value))
                {
                    return;
                }

                _openCommand = value;
                OnPropertyChanged(nameof(OpenCommand));
            }
        }

        public DelegateCommand KeySigChangeCommand
        {
            get => _keySigChangeCommand;
            private set
            {
                if (Equals(_keySigChangeCommand, value))
                {
                    return;
                }

                _keySigChangeCommand = value;
                OnPropertyChanged(nameof(KeySigChangeCommand));
            }
        }

        public DelegateCommand ResetCommand
        {
            get => _resetCommand;
            private set
            {
                if (Equals(_resetCommand, value))
                {
                    return;
                }

                _resetCommand = value;
                OnPropertyChanged(nameof(ResetCommand));
            }
        }

        public DelegateCommand SaveAsCommand
        {
            get => _saveAsCommand;
            private set
            {
                if (Equals(_saveAsCommand, value))
                {
                    return;
                }

                _saveAsCommand = value;
                OnPropertyChanged(nameof(SaveAsCommand));
            }
        }

        /// <summary>
        /// Each editing command runs only while PlayState is Uninited or Stopped, and all but Open
        /// also need a loaded score. ObservesProperty makes the command re-query that check
        /// whenever a listed property raises a change, so buttons enable and disable as playback
        /// starts and stops.
        /// </summary>
        private void InitCommands()
        {
            LoadedCommand = new DelegateCommand(Load);

            OpenCommand = new DelegateCommand(async () =>
            {
                await OpenAsync();
            }, () => PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped)
                .ObservesProperty(() => PlayState);

            KeySigChangeCommand = new DelegateCommand(async () =>
            {
                await KeySigChange();
            }, () => IsFileOpened && (PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped))
                .ObservesProperty(() => Score)
                .ObservesProperty(() => PlayState)
                .ObservesProperty(() => IsFileOpened);

            ResetCommand = new DelegateCommand(Reset, () =>
                    IsFileOpened && (PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped))
                .ObservesProperty(() => Score)
                .ObservesProperty(() => PlayState)
                .ObservesProperty(() => IsFileOpened);

            SaveAsCommand = new DelegateCommand(SaveAs,
                    () => IsFileOpened && (PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped))
                .ObservesProperty(() => Score)
                .ObservesProperty(() => PlayState)
                .ObservesProperty(() => IsFileOpened);
        }

        /// <summary>
        /// Playback state feeds IsBarSelectingEnabled and IsShowJianPuEnabled, so both are
        /// re-raised after the base handling.
        /// </summary>
        protected override void OnPlayStateChanged()
        {
            base.OnPlayStateChanged();
            OnPropertyChanged(nameof(IsBarSelectingEnabled));
            OnPropertyChanged(nameof(IsShowJianPuEnabled));
        }

        /// <summary>
        /// 设置打开按钮是否可见.
        /// </summary>
        public bool ShowOpenButton => !IsAccompany;

        /// <summary>
        /// Every command and enabled flag that needs a loaded score keys off this null check.
        /// </summary>
        public bool IsFileOpened => Score != null;

        /// <summary>
        /// 设置保存按钮是否可见.
        /// </summary>
        public bool ShowSaveAsButton => !IsAccompany && CanSave;

        /// <summary>
        /// The setter raises ShowSaveAsButton itself; CanSavePropertyChanged raises it as well,
        /// covering changes made without this setter.
        /// </summary>
        public bool CanSave
        {
            get => (bool)GetValue(CanSaveProperty);
            set
            {
                if (CanSave == value)
                {
                    return;
                }

                SetValue(CanSaveProperty, value);
                OnPropertyChanged(nameof(ShowSaveAsButton));
                OnPropertyChanged(nameof(CanSave));
            }
        }

        private static void CanSavePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ClassTeaching ctrl))
            {
                return;
            }
            ctrl.OnPropertyChanged(nameof(ShowSaveAsButton));
        }

        /// <summary>
        /// 设置重置按钮是否可见.
        /// </summary>
        public bool ShowResetButton => !IsAccompany;

        /// <summary>
        /// 轨道列表.
        /// </summary>
        public IEnumerable<Track> TrackInfos
        {
            get => _trackInfos;
            private set
            {
                if (Equals(TrackInfos, value))
                {
                    return;
                }

                _trackInfos = value;
                OnPropertyChanged(nameof(TrackInfos));
            }
        }

        /// <summary>
        /// Called from OnScoreChanged and from the IsAccompany setter, so the list follows both the
        /// loaded score and the mode.
        /// </summary>
        private void UpdateTrackInfos()
        {
            if (IsAccompany)
            {
                // In accompaniment mode only the first track is listed, and only when the score
                // holds more than one. Otherwise the list is emptied.
                if (Score?.Tracks != null && Score.Tracks.Count > 1)
                {
                    var trackInfo = new List<Track>
                    {
                        Score.Tracks[0]
                    };
                    TrackInfos = trackInfo;
                }
                else
                {
                    TrackInfos = null;
                }
            }
            else
            {
                // In normal mode the score's own list is exposed directly, or null when no score
                // is loaded.
                TrackInfos = Score?.Tracks;
            }
        }

        /// <summary>
        /// 是否伴奏模式.
        /// </summary>
        public bool IsAccompany
        {
            get => _isAccompany;
            // Raises every visibility flag derived from the mode before rebuilding the track list.
            // Horizontal layout is forced on outside accompaniment mode and off inside it,
            // overriding any earlier IsHorizontalLayout value.
            set
            {
                if (_isAccompany == value)
                {
                    return;
                }
                _isAccompany = value;

                OnPropertyChanged(nameof(ShowOpenButton));
                OnPropertyChanged(nameof(ShowSaveAsButton));
                OnPropertyChanged(nameof(ShowResetButton));
                OnPropertyChanged(nameof(ShowCheckBarSelecting));

                UpdateTrackInfos();
                IsHorizontalLayout = !_isAccompany;
                OnPropertyChanged(nameof(IsAccompany));
            }
        }

        /// <summary>
        /// 是否水平排版.
        /// </summary>
        public bool IsHorizontalLayout
        {
            get => isHorizontalLayout;
            set
            {
                if (isHorizontalLayout == value)
                {
                    return;
                }

                isHorizontalLayout = value;
                OnPropertyChanged(nameof(IsHorizontalLayout));
            }
        }

        /// <summary>
        /// 是否实时滚动.
        /// </summary>
        public bool IsScrollRealTime
        {
            get => isScrollRealTime;
            set
            {
                if (isScrollRealTime == value)
                {
                    return;
                }

                isScrollRealTime = value;
                OnPropertyChanged(nameof(IsScrollRealTime));
            }
        }

        /// <summary>
        /// 简谱可用.
        /// </summary>
        public bool IsShowJianPuEnabled => IsFileOpened &&
                                   (PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped);

        /// <summary>
        /// 设置改变速度按钮是否可见.
        /// </summary>
        public bool IsShowChangeTempoButton
        {
            get => (bool)GetValue(IsShowChangeTempoButtonProperty);
            set
            {
                if (IsShowChangeTempoButton == value)
                {
                    return;
                }

                SetValue(IsShowChangeTempoButtonProperty, value);
                OnPropertyChanged(nameof(IsShowChangeTempoButton));
            }
        }

        public bool ShowCheckBarSelecting => !IsAccompany;

        /// <summary>
        /// 可以改变音调.
        /// </summary>
        public bool CanChangeKeySig
        {
            get => (bool)GetValue(CanChangeKeySigProperty);
            set
            {
                if (CanChangeKeySig == value)
                {
                    return;
                }

                SetValue(CanChangeKeySigProperty, value);
                OnPropertyChanged(nameof(CanChangeKeySig));
            }
        }

        /// <summary>
        /// 可以改变乐器.
        /// </summary>
        public bool CanChangeInstrument
        {
            get => (bool)GetValue(CanChangeInstrumentProperty);
            set
            {
                if (CanChangeInstrument == value)
                {
                    return;
                }

                SetValue(CanChangeInstrumentProperty, value);
                OnPropertyChanged(nameof(CanChangeInstrument));
            }
        }

        /// <summary>
        /// 可以拖拽音符.
        /// </summary>
        public bool CanDragNote
        {
            get => (bool)GetValue(CanDragNoteProperty);
            set
            {
                if (CanDragNote == value)
                {
                    return;
                }

                SetValue(CanDragNoteProperty, value);
                OnPropertyChanged(nameof(CanDragNote));
            }
        }

        /// <summary>
        /// 是否启用选择小节.
        /// </summary>
        public bool IsBarSelecting
        {
            get => (bool)GetValue(IsBarSelectingProperty);
            set
            {
                if (IsBarSelecting == value)
                {
                    return;
                }

                SetValue(IsBarSelectingProperty, value);
                OnPropertyChanged(nameof(IsBarSelecting));
            }
        }

        /// <summary>
        /// 选择小节可用.
        /// </summary>
        public bool IsBarSelectingEnabled => IsFileOpened &&
                                  (PlayState == PlayStatus.Uninited || PlayState == PlayStatus.Stopped);

        #endregion
        #region Private Method

        /// <summary>
        /// Runs through LoadedCommand; it clears the volume check box and bar selection and sets
        /// the base scale of 1.2 that ZoomIn also returns to.
        /// </summary>
        private void Load()
        {
            InitOptStyle();
            CtrlMusicScore.Scale = 1.2f;
        }

        /// <summary>
        /// Clears the option styles before showing the resource dialog. When the dialog is not
        /// confirmed nothing else changes; otherwise the chosen path goes to OpenFile.
        /// </summary>
        private async Task OpenAsync()
        {
            InitOptStyle();
            //选择资源
            (bool isOK, string resourcePath) = await OpenResource.ShowAsDialog("staff|xml", "TONE_CREATING");
            if (!isOK)
            {
                return;
            }

            OpenFile(resourcePath);
        }

        /// <summary>
        /// Public entry point for loading a score by path. Playback stops first, then ScoreFileName
        /// is assigned and Score is checked at once: a null score or an empty track list is
        /// rejected, while a null track list passes this check. Every exception in the block,
        /// including that rejection, is logged and replaced by one generic open-failure message.
        /// </summary>
        public void OpenFile(string openingFile)
        {
            try
            {
                //修改之前先进入停止状态,准备改变当前的输入和输出设备
                Stop();

                ScoreFileName = openingFile;
                if (Score == null || Score.Tracks?.Count == 0)
                {
                    throw new FriendlyMessageException("无效五线谱文件.");
                }
            }
            catch (Exception ex)
            {
                OnlineLogger.Default.TryAddErrorLogAsync(ex, "MimeNo", Thread.CurrentThread.ManagedThreadId, "").IgnoreCompletion();
                throw new FriendlyMessageException("打开文件失败.");
            }
        }

        /// <summary>
        /// Bar selection is cleared even when there is nothing to reload. With an existing score
        /// file, playback stops and Score is parsed again from that file, so transpositions and
        /// rhythm edits made in memory are not in the new score. A parse failure is logged and
        /// rethrown as a generic reset-failure message.
        /// </summary>
        private void Reset()
        {
            IsBarSelecting = false;

            if (string.IsNullOrWhiteSpace(ScoreFileName) || !System.IO.File.Exists(ScoreFileName))
            {
                return;
            }
            Stop();
            try
            {
                Score = Score.FromXmlFile(ScoreFileName, "", true);
            }
            catch (Exception ex)
            {
                OnlineLogger.Default.TryAddErrorLogAsync(ex, "MimeNo", Thread.CurrentThread.ManagedThreadId, "").IgnoreCompletion();
                throw new FriendlyMessageException("重置失败.");
            }
        }

        /// <summary>
        /// 放大显示的五线谱.
        /// </summary>
        public bool ZoomIn
        {
            get => _zoomIn;
            set
            {
                if (_zoomIn == value)
                {
                    return;
                }

                _zoomIn = value;
                OnPropertyChanged(nameof(ZoomIn));
                // Switches between 2.2 when zoomed and the 1.2 set in Load.
                CtrlMusicScore.Scale = _zoomIn ? 2.2f : 1.2f;
            }
        }

        /// <summary>
        /// Shared by Load and OpenAsync to put the volume check box and bar selection back into
        /// their off state.
        /// </summary>
        private void InitOptStyle()
        {
            ChkVolume.IsChecked = false;
            IsBarSelecting = false;
        }

        private void SaveAs()
        {
            // Throws when nothing is loaded. A cancelled dialog or an empty file choice leaves
            // targetFile empty and returns without exporting.
            if (Score == null)
            {
                throw new FriendlyMessageException("没有可保存的内容.");
            }
            //选取保存文件
            string targetFile = string.Empty;
            SaveFileDialog saveFileDlg = new SaveFileDialog
            {
                Filter = "音频 (*.wav)|*.wav|MP3(*.mp3)|*.mp3",
                RestoreDirectory = true
            };
            if (saveFileDlg.ShowDialog() == true)
            {
                targetFile = saveFileDlg.FileName;
            }

            if (string.IsNullOrWhiteSpace(targetFile))
            {
                return;
            }

            Export2WavOrMp3(targetFile);
        }

        /// <summary>
        /// Writes the score as MIDI to a temporary file and hands that file to the player to render
        /// into the target file. The finally block deletes the temporary file on every path,
        /// including when ScorePlayer is missing, and any failure is logged and reported as a
        /// generic save failure.
        /// </summary>
        private void Export2WavOrMp3(string targetFileName)
        {
            string midifile = System.IO.Path.GetTempFileName();
            try
            {
                if (ScorePlayer == null)
                {
                    throw new FriendlyMessageException("保存失败,未能加载音源.");
                }

                MusicXmlToAudio.ToMidi(Score, midifile, -1, -1);

                // The extension is compared in lower case, so ".MP3" also counts; any other
                // extension gives false.
                bool isMp3 = System.IO.Path.GetExtension(targetFileName).ToLower() == ".mp3";

                ((InnerMidiPlayer)ScorePlayer).ExportMidi2WavOrMp3(midifile, targetFileName, isMp3);
            }
            catch (Exception ex)
            {
                OnlineLogger.Default.TryAddErrorLogAsync(ex, "MimeNo", Thread.CurrentThread.ManagedThreadId, "").IgnoreCompletion();
                throw new FriendlyMessageException("保存失败.");
            }
            finally
            {
                System.IO.File.Delete(midifile);
            }
        }

        /// <summary>
        /// Shows the key-signature dialog preset to the first bar's key and waits until it closes.
        /// OK closes the dialog and transposes only when the chosen key differs from the current
        /// one; Cancel only closes it. An exception from the transposition, such as the range
        /// error, is raised inside the OK handler after the dialog has closed.
        /// </summary>
        private async Task KeySigChange()
        {
            //获取当前调号
            var currentKeySig = GetCurrentKeySig();
            var keySigChange = new KeySigChange2 { KeySig = currentKeySig };

            MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowCustomizeMessageBox(keySigChange);
            keySigChange.OkAction += () =>
            {
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
                if (currentKeySig != keySigChange.KeySig)
                {
                    KeySigChange(currentKeySig, keySigChange.KeySig);
                }
            };
            keySigChange.CancelAction += () =>
            {
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            };
            await messageBoxViewModel.WaitMessageBoxClose();
        }

        /// <summary>
        /// Transposes every non-rest note from the key stored in the first master bar to newKeySig,
        /// then writes newKeySig into all master bars. isUp records the direction chosen in the
        /// dialog, because the distance between the two keys' positions in KeyNoteToneChange cannot
        /// by itself tell an upward move from a downward one.
        /// </summary>
        private void KeySigChange(int currentKeySig, int newKeySig)
        {
            bool isUp = newKeySig > currentKeySig; //设置调号是否比当前的调号大.

            // From here currentKeySig holds the target key.
            currentKeySig = newKeySig;

            if (Score?.MasterBars == null || Score.MasterBars.Count <= 0)
            {
                return;
            }

            // The old key is read from the first master bar rather than from the argument, and the
            // interval computed from it is applied to notes in every bar.
            MasterBar masterBar = Score.MasterBars.First();

            KeyValuePair<KeySigType, int> oldKeyNoteValue = KeyNoteToneChange.Find(t => (int)t.Key == masterBar.KeySignature);
            KeyValuePair<KeySigType, int> newKeyNoteValue = KeyNoteToneChange.Find(t => (int)t.Key == currentKeySig);

            int valueChanged;

            // index compares the two keys' positions, and valueChanged is the semitone shift for
            // every note. When the position moves the same way as isUp, the plain difference of
            // tone values is used. An upward move whose position did not increase wraps up an
            // octave: old 7 and new 2 give 12 - 7 + 2 = 7. A downward move whose position did not
            // decrease wraps down: old 2 and new 7 give -12 + 7 - 2 = -7.
            int index = KeyNoteToneChange.IndexOf(newKeyNoteValue) - KeyNoteToneChange.IndexOf(oldKeyNoteValue);
            if ((index > 0 & isUp) || (index < 0 && !isUp))
            {
                valueChanged = newKeyNoteValue.Value - oldKeyNoteValue.Value;
            }
            else if (index <= 0 & isUp)
            {
                valueChanged = 12 - oldKeyNoteValue.Value + newKeyNoteValue.Value;
            }
            else
            {
                valueChanged = -12 + newKeyNoteValue.Value - oldKeyNoteValue.Value;
            }

            // Gathers notes from every track, staff, bar and voice, skipping bars without voices
            // and skipping rest beats, so the range check and the rewrite work on the same set.
            List<Note> notes = Score.Tracks.SelectMany(t => t.Staffs)
                .SelectMany(t => t.Bars).Where(t => t.Voices != null).SelectMany(t => t.Voices).SelectMany(t => t.Beats)
                .Where(t => !t.IsRest).SelectMany(t => t.Notes).ToList();

            // The whole transposition is refused if any shifted RealValue would fall outside
            // 9..96. This check comes before any key signature or note is written, so a refusal
            // leaves the score unchanged.
            if (notes.FindIndex(n => n.RealValue + valueChanged > 96 || n.RealValue + valueChanged < 9) != -1)
            {
                throw new FriendlyMessageException("音域超出范围.");
            }

            foreach (var master in Score.MasterBars)
            {
                master.KeySignature = currentKeySig;
            }

            // keyNoteChange is the letter distance between the two keys' start-note steps; for
            // example, G to D gives 1 - 4 = -3. Every note's letter moves by the same amount,
            // wrapped into 0..6 below.
            char oldStep = KeySigStartNoteStep[oldKeyNoteValue.Key].Step;
            char newStep = KeySigStartNoteStep[newKeyNoteValue.Key].Step;
            var keyNoteChange = LstSteps.IndexOf(newStep) - LstSteps.IndexOf(oldStep);

            notes.ForEach(n =>
            {
                int keyNodeIndex = LstSteps.IndexOf(n.Step) + keyNoteChange;
                if (keyNodeIndex >= 7)
                {
                    keyNodeIndex -= 7;
                }
                else if (keyNodeIndex < 0)
                {
                    keyNodeIndex += 7;
                }
                // noteValue is the target pitch. Keeping the shifted letter, the loop looks from
                // one octave below the note's current octave to one above it for the first octave
                // whose natural pitch for that letter lies within 3 semitones. Example: letter D
                // (tone 2) with noteValue 51 matches octave 4, since 4*12+2 = 50 and 51 lies in
                // 47..53.
                int noteValue = n.RealValue + valueChanged;
                n.Step = LstSteps[keyNodeIndex];
                int newOctave = n.Octave - 1;
                int stepTone = LstStepTones[LstSteps.IndexOf(n.Step)];
                for (; newOctave < n.Octave + 2; newOctave++)
                {
                    if (newOctave * 12 + stepTone - 3 <= noteValue && newOctave * 12 + stepTone + 3 >= noteValue)
                    {
                        break;
                    }
                }

                // No octave in that window fits, so the note keeps its old octave and alteration,
                // with only the letter already changed above.
                if (newOctave == n.Octave + 2)
                {
                    return;
                }

                // At a distance of exactly 3, the letter moves one step toward the pitch instead.
                // At -3 it moves down one letter, wrapping from C to B in the octave below; at +3
                // it moves up one, wrapping from B to C in the next octave. Example: D in octave 4
                // (50) with noteValue 47 becomes C in octave 4.
                if (newOctave * 12 + stepTone - 3 == noteValue)
                {
                    keyNodeIndex--;
                    if (keyNodeIndex == -1)
                    {
                        n.Step = 'B';
                        n.Octave = newOctave - 1;
                    }
                    else
                    {
                        n.Step = LstSteps[keyNodeIndex];
                        n.Octave = newOctave;
                    }
                }
                else if (newOctave * 12 + stepTone + 3 == noteValue)
                {
                    keyNodeIndex++;
                    if (keyNodeIndex == 7)
                    {
                        n.Step = 'C';
                        n.Octave = newOctave + 1;
                    }
                    else
                    {
                        n.Step = LstSteps[keyNodeIndex];
                        n.Octave = newOctave;
                    }
                }
                else
                {
                    n.Octave = newOctave;
                }
                // Whatever spelling was chosen, Alter takes the gap between the target pitch and
                // ValueWithoutAlter for the new letter and octave.
                n.Alter = noteValue - n.ValueWithoutAlter;
            });

            // Redraws the tracks so the new key signature and the new spellings are shown.
            CtrlMusicScore.InvalidateTracks();
        }

        /// <summary>
        /// Returns 0 when there is no master bar. Otherwise the first bar's key stands for the
        /// whole score, the same bar KeySigChange reads the old key from.
        /// </summary>
        private int GetCurrentKeySig()
        {
            if (Score?.MasterBars == null || Score.MasterBars.Count == 0)
            {
                return 0;
            }

            var masterBar = Score.MasterBars.First();
            return masterBar.KeySignature;
        }

        /// <summary>
        /// Handler with a (sender, bar) signature that forwards to UpdateRhythmic and awaits it.
        /// </summary>
        private async void UpdateBarRhythmic(object sender, BarRenderBase bar)
        {
            await UpdateRhythmic(bar);
        }

        /// <summary>
        /// Opens the rhythm dialog for the given bar at the current tempo and waits for it to
        /// close. A null bar render or missing bar data is rejected before any dialog opens.
        /// </summary>
        private async Task UpdateRhythmic(BarRenderBase barRenderBase)
        {
            if (barRenderBase == null)
            {
                throw new FriendlyMessageException("请选择小节.");
            }

            if (barRenderBase.Bar == null)
            {
                throw new FriendlyMessageException("小节数据错误.");
            }

            var rhythmic = new Rhythmic(barRenderBase.Bar, Tempo);
            MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowCustomizeMessageBox(rhythmic);
            // On confirmation with changes, each voice of the bar is rebuilt in place from the
            // dialog's voice at the same index, so the dialog must supply at least as many voices
            // as the bar has. The links to neighbouring beats and the voice and staff indexes are
            // read from the old beats before the list is cleared, then restored on the new first
            // and last beats.
            rhythmic.CloseAction = isOk =>
            {
                if (isOk && rhythmic.IsUpdated)
                {
                    for (var i = 0; i < barRenderBase.Bar.Voices.Count; i++)
                    {
                        var oldVoice = barRenderBase.Bar.Voices[i];
                        var destVoice = rhythmic.Voices[i];
                        var previousBeat = oldVoice.Beats[0].PreviousBeat;
                        var nextBeat = oldVoice.Beats[oldVoice.Beats.Count - 1].NextBeat;

                        int voiceIndex = oldVoice.Beats[0].VoiceIndex;
                        int staffIndex = oldVoice.Beats[0].StaffIndex;

                        // In normal mode, tie and legato flags are carried over beat by beat; in
                        // rhythmic mode the voice's existing ties are cleared instead.
                        if (!rhythmic.IsRhythmicMode)
                        {
                            AdjustNotesTie(oldVoice.Beats, destVoice.Beats);
                        }
                        else
                        {
                            oldVoice.ClearNotesTie();
                        }

                        oldVoice.Beats.Clear();
                        foreach (var beat in destVoice.Beats)
                        {
                            beat.VoiceIndex = voiceIndex;
                            beat.StaffIndex = staffIndex;
                            oldVoice.AddBeat(beat);
                        }

                        oldVoice.Beats[0].PreviousBeat = previousBeat;
                        oldVoice.Beats[oldVoice.Beats.Count - 1].NextBeat = nextBeat;
                        oldVoice.Finish();
                    }
                    // Each voice is finished first, then the whole score, before the control
                    // redraws with InvalidateTracks(true).
                    Score.Finish();


                    CtrlMusicScore.InvalidateTracks(true);

                    // The dialog is disposed only after a confirmed change, while the message box
                    // below is closed on every outcome.
                    rhythmic.Dispose();
                }
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            };
            await messageBoxViewModel.WaitMessageBoxClose();
        }

        /// <summary>
        /// 改变乐谱的节拍后,必须调整连音线.
        /// </summary>
        /// <param name="oldBeats"></param>
        /// <param name="newBeats"></param>
        private static void AdjustNotesTie(List<Beat> oldBeats, List<Beat> newBeats)
        {
            // Copies by position, so newBeats needs at least as many beats as oldBeats, and each
            // new beat needs at least as many notes as the old beat at the same index. The tie
            // note references are copied as they are, and each old beat's notes are cleared once
            // copied.
            for (var i = 0; i < oldBeats.Count; i++)
            {
                newBeats[i].IsLegatoOrigin = oldBeats[i].IsLegatoOrigin;
                newBeats[i].IsLegatoDestination = oldBeats[i].IsLegatoDestination;
                for (var j = 0; j < oldBeats[i].Notes.Count; j++)
                {
                    newBeats[i].Notes[j].IsTieStart = oldBeats[i].Notes[j].IsTieStart;
                    newBeats[i].Notes[j].IsTieStop = oldBeats[i].Notes[j].IsTieStop;
                    newBeats[i].Notes[j].TieStartNote = oldBeats[i].Notes[j].TieStartNote;
                    newBeats[i].Notes[j].TieEndNote = oldBeats[i].Notes[j].TieEndNote;
                }

                oldBeats[i].Notes.Clear();
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for any navigation request to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A caller can pass an Action<ClassTeaching> under the "CallBack" key to receive this
            // instance after navigation, for instance to call OpenFile or to set IsAccompany.
            if (navigationContext.Parameters["CallBack"] is Action<ClassTeaching> callBack)
            {
                callBack.Invoke(this);
            }
        }

        #endregion
    }
}
