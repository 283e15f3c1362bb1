/*
 * Drives a sectioned singing-practice page. On navigation it turns either one score plus a split
 * configuration, or a set of score files, into BarSplitViewModel segments, exports a MusicXML file
 * for each segment, and selects the first segment. Selecting a segment loads its notes into the
 * pitch display and subscribes to that segment's record requests. Those requests prepare the
 * display and a temporary wav path, start 16000 Hz capture with a thread-pool loop that feeds
 * detected pitch points to the UI thread, and stop capture. When capture stops in any state other
 * than Paused, the score file and recording go to a scoring service, and the weighted result is
 * shown in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BaseExtensions;
using MimeNo.MusicalForm.Model;
using MimeNo.MusicalForm.Utils;
using MimeNo.MusicalForm.View;
using MimeNo.Utilities.Model;
using Music.Audio2;
using Music.Audio2.Controls;
using Music.AudioBase.Enum;
using Music.Exceptions;
using Music.HttpClient2.Answer;
using Music.MusicXml.Enums;
using Music.MusicXml.Export;
using Music.MusicXml.Import;
using Music.MusicXml.Model;
using Music.PitchTrack4CS;
using Prism.Regions;
using Unity;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;

namespace MimeNo.MusicalForm.ViewModel;

/// <summary>
/// The view model for the music form .
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class MusicFormViewModel : NotificationObject, INavigationAware
{
    #region fields

    /// <summary>
    /// The music form.
    /// </summary>
    private MusicForm _owner;

    /// <summary>
    /// The midi notes.
    /// </summary>
    private List<MidiNote> _midiNotes;

    /// <summary>
    /// Lowest and highest positive RelativeNumber among the current notes. It is set by
    /// GetScoreOfNote and passed to the pitch display.
    /// </summary>
    private Tuple<int, int> _voiceRange;
    
    /// <summary>
    /// Single recorder shared by every segment. SaveRecordFile makes it write the capture to the
    /// path given to StartRecord, which is the file later uploaded for scoring.
    /// </summary>
    private readonly RecordWaveInEventCore _recordCore = new RecordWaveInEventCore
    {
        SaveRecordFile = true
    };
    
    /// <summary>
    /// The un load command.
    /// </summary>
    private DelegateCommand _unLoadCommand;

    /// <summary>
    /// The current bar split view model.
    /// </summary>
    private BarSplitViewModel _currentBarSplitViewModel;

    /// <summary>
    /// The play time length.
    /// </summary>
    private double _playTimeLength;

    /// <summary>
    /// The recorded wav file.
    /// </summary>
    private string _recordedWavFile;

    /// <summary>
    /// 演唱片段视图模型集合
    /// </summary>
    private ObservableCollection<BarSplitViewModel> _barSplits;

    #endregion

    #region weight

    /// <summary>
    /// 音准占比
    /// </summary>
    public const double ConstPitchWeight = 0.3;

    /// <summary>
    /// 节奏占比
    /// </summary>
    public const double ConstRhythmWeight = 0.3;

    /// <summary>
    /// 速度占比
    /// </summary>
    public const double ConstTempoWeight = 0.2;

    /// <summary>
    /// 感情占比
    /// </summary>
    public const double ConstEmotionWeight = 0.1;

    /// <summary>
    /// 规范度
    /// </summary>
    public const double ConstCompleteWeight = 0.1;

    /// <summary>
    /// Regex class that matches anything other than ASCII letters, digits, the CJK range U+4E00 to
    /// U+9FA5, and whitespace. It is used to strip such characters from segment names before they
    /// become file names.
    /// </summary>
    private const string InvalidNameCharsPattern = "[^a-zA-Z0-9\\u4e00-\\u9fa5\\s]";

    #endregion

    #region constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="MusicFormViewModel" /> class.
    /// </summary>
    [InjectionConstructor]
    public MusicFormViewModel()
    {
        // The recorder handlers are attached once here and never detached, so they live as long as
        // this view model.
        UnLoadCommand = new DelegateCommand(UnLoad);
        _recordCore.RecordingStarted += _recordCore_RecordingStarted;
        _recordCore.RecordingStopped += _recordCore_RecordingStopped;
    }

    #endregion

    #region property

    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>The owner.</value>
    public MusicForm Owner
    {
        get { return _owner; }
        set
        {
            // Equals on the MusicForm reference means that reassigning the same window raises no
            // change notification.
            if (Equals(_owner, value))
            {
                return;
            }

            _owner = value;
            OnPropertyChanged("Owner");
        }
    }

    /// <summary>
    /// Gets or sets the midi notes.
    /// </summary>
    /// <value>The midi notes.</value>
    public List<MidiNote> MidiNotes
    {
        get { return _midiNotes; }
        set
        {
            if (Equals(MidiNotes, value))
            {
                return;
            }

            _midiNotes = value;
            OnPropertyChanged("MidiNotes");
        }
    }

    /// <summary>
    /// Gets or sets the voice range.
    /// </summary>
    /// <value>The voice range.</value>
    public Tuple<int, int> VoiceRange
    {
        get { return _voiceRange; }
        set
        {
            if (Equals(VoiceRange, value))
            {
                return;
            }

            _voiceRange = value;
            OnPropertyChanged("VoiceRange");
        }
    }

    /// <summary>
    /// when page unloaded stop record
    /// </summary>
    private void UnLoad()
    {
        // Only an active recording is stopped, so unloading while idle or paused leaves the
        // recorder alone.
        if (_recordCore.RecordState == RecordState.Recording)
        {
            StopRecord();
        }
    }

    /// <summary>
    /// Gets or sets the un load command.
    /// </summary>
    /// <value>The un load command.</value>
    public DelegateCommand UnLoadCommand
    {
        get { return _unLoadCommand; }
        private set
        {
            if (Equals(_unLoadCommand, value))
            {
                return;
            }

            _unLoadCommand = value;
            OnPropertyChanged("UnLoadCommand");
        }
    }

    /// <summary>
    /// Gets or sets the current bar split view model.
    /// </summary>
    /// <value>The current bar split view model.</value>
    public BarSplitViewModel CurrentBarSplitViewModel
    {
        // The setter has no equality check. Assigning the same segment again still stops playback
        // and recording, resets the display, reloads the notes and re-subscribes the handlers.
        get { return _currentBarSplitViewModel; }
        set
        {
            // Teardown must run while the field still holds the old segment, so that its events
            // are detached from the right instance.
            CurrentBarSplitChanging();
            var oldValue = _currentBarSplitViewModel;
            _currentBarSplitViewModel = value;
            // Receives the previous segment so that its accompaniment, beat and tempo settings can
            // be carried over to the new one.
            CurrentBarSplitChanged(oldValue);
            OnPropertyChanged("CurrentBarSplitViewModel");
        }
    }

    /// <summary>
    /// Stops any recording and the old segment's beat and audio, clears the pitch display and note
    /// scores, then detaches the three record handlers so that the old segment can no longer drive
    /// the recorder.
    /// </summary>
    private void CurrentBarSplitChanging()
    {
        if (_recordCore.RecordState == RecordState.Recording)
        {
            StopRecord();
        }
        CurrentBarSplitViewModel?.StopBeatAndAudio();
        StopRecord();
        ResetPitchDetectedControl();
        if (CurrentBarSplitViewModel != null)
        {
            _currentBarSplitViewModel.RequestPreparingRecord -= CurrentBarSplitViewModel_RequestPreparingRecord;
            _currentBarSplitViewModel.RequestStartRecord -= CurrentBarSplitViewModel_RequestStartRecord;
            _currentBarSplitViewModel.RequestStopRecording -= CurrentBarSplitViewModel_RequestStopRecording;
        }
    }

    /// <summary>
    /// The old value is null on the first selection. In that case the new segment keeps its own
    /// player settings and only gets its notes loaded and handlers attached.
    /// </summary>
    private void CurrentBarSplitChanged(BarSplitViewModel? oldValue)
    {
        if (_currentBarSplitViewModel != null)
        {
            // Runs before the handlers are attached, so MidiNotes and PlayTimeLength inputs are
            // ready before any record request can arrive.
            GetScoreOfNote();

            if (oldValue != null)
            {
                _currentBarSplitViewModel.ScorePlayer.IsAccompanyEnable = oldValue.ScorePlayer.IsAccompanyEnable;
                _currentBarSplitViewModel.IsBeatEnable = oldValue.IsBeatEnable;
                _currentBarSplitViewModel.AudioPlayer.Tempo = oldValue.AudioPlayer.Tempo;
            }

            _currentBarSplitViewModel.RequestPreparingRecord += CurrentBarSplitViewModel_RequestPreparingRecord;
            _currentBarSplitViewModel.RequestStartRecord += CurrentBarSplitViewModel_RequestStartRecord;
            _currentBarSplitViewModel.RequestStopRecording += CurrentBarSplitViewModel_RequestStopRecording;
        }
    }

    /// <summary>
    /// get score of note
    /// </summary>
    private void GetScoreOfNote()
    {
        // Requires the segment's Score to be loaded and to have at least one master bar.
        // RemoveTracksExceptFirst fills Score before a segment is selected.
        ControlsConstant.BeatCountPerBar = _currentBarSplitViewModel.Score.MasterBars[0].TimeSignatureNumerator;

        // Produces one note summary per note of the first track, plus the singing tempo and the
        // key signature. Both of these apply to every note built below.
        var noteSummaries = ScoreLoader.ResolveMusicXmlOfFirstTrack(
            _currentBarSplitViewModel.Score, out var singingSpeed, out var keySignature);

        // Display times are truncated to int. Notes whose RealValue is not positive keep the
        // default NoteNumber.
        MidiNotes = noteSummaries.Select(
            noteSummary =>
            {
                var midiNote = new MidiNote
                {
                    NoteId = noteSummary.NoteId,
                    AbsoluteTime = (int)noteSummary.AbsoluteDisplayStartTime,
                    BarIndex = noteSummary.BarIndex,
                    EndTime = (int)noteSummary.AbsoluteDisplayEndTime,
                    Tempo = singingSpeed,
                    LyricText = noteSummary.LyricText,
                    IsX = noteSummary.IsX
                };

                if (noteSummary.RealValue > 0)
                {
                    // Shifts the value up an octave. For example, a RealValue of 48 gives
                    // NoteNumber 60.
                    midiNote.NoteNumber = (noteSummary.RealValue + 12);
                }

                // IsShengdiao is the same for every note: true when the key signature is zero or
                // positive.
                midiNote.IsShengdiao = keySignature >= 0;

                return midiNote;
            }
        ).ToList();

        // Only notes with a positive RelativeNumber count toward the range. If there are none,
        // VoiceRange keeps the value from the previous segment.
        var relativeNotes = MidiNotes.Where(item => item.RelativeNumber > 0)
           .ToList();

        if (relativeNotes.Any())
        {
            var min = relativeNotes.Min(item => item.RelativeNumber);
            var max = relativeNotes.Max(item => item.RelativeNumber);
            VoiceRange = new Tuple<int, int>(min, max);
        }

        if (MidiNotes.Count > 0)
        {
            //计算midiform长度
            var lastNote = MidiNotes.Last();
            if (lastNote != null)
            {
                // Converts the last note's end tick to display width at 100 units per beat. For
                // example, EndTime 9600 with BeatLength 960 gives 1000. BeatLength is whatever
                // SetControlsConstantInfos last stored, because that method runs only when a
                // recording is being prepared.
                var endTime = lastNote.EndTime * 50.0 * 2 / ControlsConstant.BeatLength;

                // Short pieces are stretched to a minimum width of 1440. For example, an endTime
                // of 1000 gives ModWidth 1440 / 1000 × 50 = 72. An endTime of 2000 keeps ModWidth
                // 50 and a width of 2000.
                if (endTime < 1440d)
                {
                    ControlsConstant.ModWidth = (float)(1440d / endTime) * 50.0;
                    ControlsConstant.MidiFormWidth = 1440d;
                    Owner.PitchDetectedControl.ScXBeatTimeLine.ModWidth = ControlsConstant.ModWidth;
                }
                else
                {
                    ControlsConstant.MidiFormWidth = endTime;
                    ControlsConstant.ModWidth = 50.0;
                    Owner.PitchDetectedControl.ScXBeatTimeLine.ModWidth = ControlsConstant.ModWidth;
                }

                Owner.PitchDetectedControl.MidiForm.Width = ControlsConstant.MidiFormWidth;
            }
        }
         
        // The timeline and the note form both take the first bar's numerator as beats per staff,
        // so time-signature changes later in the piece are not reflected.
        Owner.PitchDetectedControl.ScXBeatTimeLine.BeatCountPerStaff = 
            _currentBarSplitViewModel.Score.MasterBars[0].TimeSignatureNumerator;

        Owner.PitchDetectedControl.MidiForm.BeatCountPerStaff =
            Owner.PitchDetectedControl.ScXBeatTimeLine.BeatCountPerStaff;

        // Redraws the track and then hands over the range and notes. Owner and its
        // PitchDetectedControl must already be set, or these calls throw.
        Owner.PitchDetectedControl.TrackControl.InvalidateVisual();
        Owner.PitchDetectedControl.VoiceRange = VoiceRange;
        Owner.PitchDetectedControl.MidiForm.SampleMidiNoteList = MidiNotes;
    }

    /// <summary>
    /// Handles the RequestPreparingRecord event of the currentBarSplitViewModel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void CurrentBarSplitViewModel_RequestPreparingRecord(object sender, EventArgs e)
    {
        // A segment without a loaded score or tracks ignores the prepare request, so PreRecord
        // does not run and no wav path is created.
        if (_currentBarSplitViewModel.Score?.Tracks == null)
        {
            return;
        }

        SetControlsConstantInfos();

        PreRecord();
    }

    private void SetControlsConstantInfos()
    {
        // Leaves the shared constants untouched when the score has no bars.
        if (_currentBarSplitViewModel.Score?.MasterBars == null || _currentBarSplitViewModel.Score.MasterBars.Count <= 0)
        {
            return;
        }

        ControlsConstant.BeatCountPerBar = _currentBarSplitViewModel.Score.MasterBars[0].TimeSignatureNumerator;
        // Sets ticks per beat: 960 for quarter-note beats, 480 for eighth-note beats. Any other
        // denominator keeps the previous BeatLength.
        if (_currentBarSplitViewModel.Score.MasterBars[0].TimeSignatureDenominator == 4)
        {
            ControlsConstant.BeatLength = 960d;
        }
        else if (_currentBarSplitViewModel.Score.MasterBars[0].TimeSignatureDenominator == 8)
        {
            ControlsConstant.BeatLength = 480d; 
        }
    }

    /// <summary>
    /// Handles the RequestStartRecord event of the currentBarSplitViewModel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void CurrentBarSplitViewModel_RequestStartRecord(object sender, EventArgs e)
    {
        // Uses the RecordedWavFile chosen in PreRecord, so a prepare request is expected to come
        // before each start request.
        StartRecord();
    }

    /// <summary>
    /// Handles the RequestStopRecording event of the currentBarSplitViewModel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void CurrentBarSplitViewModel_RequestStopRecording(object sender, EventArgs e)
    {
        StopRecord();
    }

    /// <summary>
    /// Gets or sets the play time length.
    /// </summary>
    /// <value>The play time length.</value>
    public double PlayTimeLength
    {
        get { return _playTimeLength; }
        set
        {
            // The value is compared exactly, so only a different double raises PropertyChanged.
            if (_playTimeLength != value)
            {
                _playTimeLength = value;
                OnPropertyChanged("PlayTimeLength");
            }
        }
    }

    /// <summary>
    /// Gets or sets the RecordedWavFile.
    /// </summary>
    /// <value>The wav file.</value>
    private string RecordedWavFile
    {
        get { return _recordedWavFile; }
        set
        {
            // Ordinal comparison: paths that differ only in case count as different values.
            if (string.Equals(_recordedWavFile, value, StringComparison.Ordinal))
            {
                return;
            }

            _recordedWavFile = value;
            OnPropertyChanged("RecordedWavFile");
        }
    }

    /// <summary>
    /// Pres the record.
    /// </summary>
    private void PreRecord()
    {
        ResetPitchDetectedControl();

        Owner.PitchDetectedControl.TrackControl.IsTracking = true;

        // Each recording gets a fresh temporary name. GetTempFileName creates an empty file, and
        // the recording is written under that name plus ".wav".
        RecordedWavFile = Path.GetTempFileName() + ".wav";
        if (MidiNotes != null && MidiNotes.Count > 0)
        {
            var midiNote = MidiNotes.Last();
            // Every note takes the player's current tempo, so relative timings follow the speed
            // chosen in the segment.
            foreach (var note in MidiNotes)
            {
                note.Tempo = CurrentBarSplitViewModel.AudioPlayer.Tempo;
            }

            // The last note's RelativeEnd becomes the total length that DoTrackPitch divides by to
            // get a 0 to 1 position.
            PlayTimeLength = midiNote.RelativeEnd;
        }
    }

    /// <summary>
    /// Resets the pitch detected control.
    /// </summary>
    private void ResetPitchDetectedControl()
    {
        // Scrolls back to the start, stops tracking and zeroes every note's score. Both selection
        // changes and each new prepare request call this.
        Owner.PitchDetectedControl.ScrollToHome();
        Owner.PitchDetectedControl.TrackControl.IsTracking = false;
        if (MidiNotes != null)
        {
            foreach (var item in MidiNotes)
            {
                // Note scores are reset so that results from the previous take do not carry over.
                item.Score = 0;
            }
        }
    }

    /// <summary>
    /// Starts the record.
    /// </summary>
    private void StartRecord()
    {
        // Clears the recorder before starting, so audio left from a previous take is not fed to
        // the pitch tracker.
        _recordCore.Clear();
        // Records at 16000 Hz to the path prepared by PreRecord, then starts the consumer loop
        // that reads the recorder's byte queue.
        _recordCore.StartRecord(RecordedWavFile, 16000);
        StartTrackPitch();
    }

    private void _recordCore_RecordingStarted(object sender, RecordingEventArgs e)
    {
    }

    /// <summary>
    /// Starts the track pitch.
    /// </summary>
    private void StartTrackPitch()
    {
        // Runs on a pool thread for the whole recording. It polls the queue, sleeping 8 ms when it
        // is empty, and exits as soon as the state leaves Recording. Buffers still queued at that
        // point are not processed.
        ThreadPool.QueueUserWorkItem(state =>
        {
            double startTime = 0;
            while (_recordCore.RecordState == RecordState.Recording)
            {
                if (_recordCore.RecordedByteDataQueue.TryDequeue(out var buffer))
                {
                    // Each dequeued buffer advances the clock by 10 before tracking. The first
                    // buffer is therefore placed at time 10, the third at 30.
                    startTime += 10;
                    DoTrackPitch(buffer, startTime);
                }
                else
                {
                    Thread.Sleep(8);
                }
            }

            // The tracking flag belongs to a UI element, so it is cleared through the control's
            // dispatcher rather than from the pool thread.
            Action action = () => { Owner.PitchDetectedControl.TrackControl.IsTracking = false; };
            Owner.PitchDetectedControl.TrackControl.Dispatcher?.BeginInvoke(action);
        });
    }

    /// <summary>
    /// Dos the track pitch.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="time">The position.</param>
    private void DoTrackPitch(byte[] buffer, double time)
    {
        if (buffer == null)
        {
            return;
        }

        // Relative position of this buffer in the piece. For example, time 500 with PlayTimeLength
        // 2000 gives 0.25.
        var position = time / PlayTimeLength;
        var pitchInfo = TrackPitchApi.GetPitch(buffer);
        pitchInfo.PitchValue = Math.Round(pitchInfo.PitchValue, 2);
        // The reference note is the last one that has already started at this time. Before the
        // first note there is none, and the pitch is not octave-corrected.
        var midiNote = MidiNotes.LastOrDefault(item => time >= item.RelativeStart);
        if (midiNote != null && pitchInfo.PitchValue > 0)
        {
            // Folds octave errors by one octave toward the expected note. For example, a detected
            // 72.4 against RelativeNumber 60 rounds to a difference of 12, which is at least 11,
            // so the value becomes 60.4. A detected 47.6 against 60 becomes 59.6.
            if (Math.Round(pitchInfo.PitchValue - midiNote.RelativeNumber, 0) >= 11)
            {
                pitchInfo.PitchValue -= 12;
            }
            else if (Math.Round(midiNote.RelativeNumber - pitchInfo.PitchValue, 0) >= 11)
            {
                pitchInfo.PitchValue += 12;
            }
        }

        // DoTrackPitch runs on the pool thread, so the point is added through the display's
        // dispatcher.
        Owner.PitchDetectedControl?.Dispatcher?.BeginInvoke(new Action(() =>
        {
            Owner.PitchDetectedControl.AddPitchPoint(position, pitchInfo.PitchValue, time, true);
        }));
    }

    private void StopRecord()
    {
        // Stopping the recorder raises RecordingStopped, which may start scoring.
        _recordCore.StopRecord();
        TrackPitchApi.Uninstall1();
    }

    private void _recordCore_RecordingStopped(object? sender, RecordingEventArgs e)
    {
        // A Paused state when the stop event arrives marks the take as not to be scored. Only
        // other states lead to ShowEncourage.
        var isLocalMusic = _recordCore.RecordState == RecordState.Paused;
        Owner?.PitchDetectedControl.ScrollToHome();
        if (!isLocalMusic)
        {
            // The event may come from a non-UI thread, so scoring, which shows message boxes and
            // dialogs, is started on the window's dispatcher.
            Owner?.Dispatcher?.InvokeAsync(ShowEncourage);
        }
    }

    private async Task ShowEncourage()
    {
        // Scoring needs the online service, so local users get no evaluation at all.
        if (User.Default.IsLocal)
        {
            return;
        }

        var messageBox = MessageBoxManager.Default.ShowWaitingMessageBox("正在评分，请稍候...");
        try
        {
            // Sends the segment's exported score, the recorded wav and the tempo as text, and
            // awaits the detailed result.
            var result =
                await ScoreClient.Default.GetScoreResultDetailByFileAsync(CurrentBarSplitViewModel.StaffXmlFile, RecordedWavFile, CurrentBarSplitViewModel.AudioPlayer.Tempo.ToString());

            var scorePitch = result.PitchAccuracy;
            var scoreRhythm = result.RhythmAccuracy;
            // The tempo sub-score reuses the rhythm accuracy.
            var scoreTempo = scoreRhythm;
            // Completeness is the share of expected notes the service counted, rounded to a whole
            // percentage. For example, 45 of 50 notes gives 90.
            var scoreComplete = Math.Round((double)result.NoteCount / MidiNotes.Count * 100, 0);
            var scoreEmotion = Math.Round((scorePitch + scoreRhythm + scoreTempo + scoreComplete) / 4, 0);

            // Worked example: pitch 80, rhythm 70, tempo 70, complete 90 gives emotion
            // Math.Round(310 / 4) = 78. The total is 80×0.3 + 70×0.3 + 70×0.2 + 78×0.1 + 90×0.1 =
            // 75.8.
            var scoreTotal = scorePitch * ConstPitchWeight + scoreRhythm * ConstRhythmWeight + scoreTempo * ConstTempoWeight + scoreEmotion * ConstCompleteWeight + scoreComplete * ConstCompleteWeight;
            
            await ScoreResult.ShowAsDialog(scoreTotal, scorePitch, scoreRhythm, scoreTempo, scoreEmotion, scoreComplete);
        }
        catch (Exception ex)
        {
            // Any failure, including a failed upload or dialog, is rethrown as a friendly message.
            // The finally block still closes the waiting box.
            throw new FriendlyMessageException("评分失败.", ex);
        }
        finally
        {
            MessageBoxManager.Default.CloseMessageBox(messageBox);
        }
    }

    /// <summary>
    /// 演唱片段视图模型集合
    /// </summary>
    public ObservableCollection<BarSplitViewModel> BarSplits
    {
        get { return _barSplits; }
        set
        {
            if (Equals(BarSplits, value))
            {
                return;
            }

            _barSplits = value;
            OnPropertyChanged("BarSplits");
        }
    }

    /// <summary>
    /// 加载自由目录中的多文件数据
    /// </summary>
    /// <param name="filesList">文件列表</param>
    private void Load(List<string> filesList)
    {
        // The collection is created once and then reused and cleared, so bindings to BarSplits
        // stay attached across loads.
        BarSplits ??= new ObservableCollection<BarSplitViewModel>();

        BarSplits.Clear();
        if (filesList.Count == 0)
        {
            // The check runs after Clear, so an empty list leaves no segments and then throws.
            throw new FriendlyMessageException("数据错误.", "分段唱教学资源数据错误.文件列表为空.");
        }

        // Files ending in xml or staff are parsed in sorted order. Each one that loads with tracks
        // becomes one whole-piece segment.
        var xmlFiles = filesList.Where(item => item.EndsWith("xml", StringComparison.OrdinalIgnoreCase) || item.EndsWith("staff",StringComparison.OrdinalIgnoreCase))
                                .OrderBy(t => t).ToArray();
        foreach (var xmlFile in xmlFiles)
        {
            CreateOneBarSplit(xmlFile);
        }

        var exampleWavFiles = filesList.Where(item => item.EndsWith("wav", StringComparison.OrdinalIgnoreCase))
            .OrderBy(t => t).ToArray();
        // Pairs the n-th sorted wav with the n-th split. This lines up with the sorted xml files
        // only if every xml file added a split; wav files beyond the splits are left unused.
        for (var i = 0; i < exampleWavFiles.Length && i < BarSplits.Count; i++)
        {
            BarSplits[i].ExampleWavFile = exampleWavFiles[i];
        }
    }

      /// <summary>
      /// 加载教材数据
      /// </summary>
      /// <param name="xmlFile">xml文件</param>
      /// <param name="splitConfigs">切分配置</param>
      /// <param name="wavFilesList">wav文件么列表</param>
      private void Load(string xmlFile, List<string> splitConfigs, List<string> wavFilesList)
    {
        // Clearing before the existence check means a missing score file leaves the page empty
        // before the exception is thrown.
        BarSplits ??= new ObservableCollection<BarSplitViewModel>();

        BarSplits.Clear();
        if (!File.Exists(xmlFile))
        {
            throw new FriendlyMessageException("数据错误.", "分段唱教学资源数据错误.没有xml文件.");
        }

        // Each config is split on '-' into title, start bar and end bar, so "Intro-1-4" gives
        // title "Intro" covering bars 1 to 4. Entries with fewer than three parts are dropped, and
        // extra parts are ignored.
        var barSplitViewModelList = splitConfigs.Select(b => b.Split('-')).Where(v => v.Length > 2)
                                                .Select(v => CreateBarSplitViewModel(v[0], v[1], v[2])).ToList();
        // Sample wav files are paired with segments by position in the order given. Segments
        // beyond the wav count get no example.
        for (var i = 0; i < wavFilesList.Count && i < barSplitViewModelList.Count; i++)
        {
            barSplitViewModelList[i].ExampleWavFile = wavFilesList[i];
        }

        if (barSplitViewModelList.Count > 0)
        {
            // Order matters: GenerateStaff sets StaffXmlFile, RemoveTracksExceptFirst then loads
            // each Score from that file, and selecting a segment reads Score in GetScoreOfNote.
            GenerateStaff(barSplitViewModelList, xmlFile);
            RemoveTracksExceptFirst(barSplitViewModelList);
        }

        BarSplits.AddRange(barSplitViewModelList);

        // Selecting the first segment, or null when the list is empty, loads its notes into the
        // display.
        CurrentBarSplitViewModel = BarSplits.FirstOrDefault();
    }

    /// <summary>
    /// 自由目录中读取数据时，创建一个演唱片段视图模型
    /// </summary>
    /// <param name="fileName">文件名</param>
    private void CreateOneBarSplit(string fileName)
    {
        var barSplitViewModel = new BarSplitViewModel();

        // A file that fails to produce tracks is skipped silently, and no segment is added for it.
        var score = Score.FromXmlFile(fileName);
        if (score?.Tracks != null && score.Tracks.Count > 0)
        {
            barSplitViewModel.StartBar = 0;
            // StartBar 0 with EndBar equal to the bar count makes Export select indices −1 to
            // Count−1, which is every bar of the piece.
            barSplitViewModel.EndBar = score.MasterBars.Count;

            var destFolder = CreateFolder(Path.GetFileNameWithoutExtension(fileName));
            if (string.IsNullOrWhiteSpace(destFolder))
            {
                return;
            }
            // The file name is the stripped base name followed by start and end bars. For example,
            // "Song A" with 12 bars becomes "Song A012.xml".
            var splitName = System.Text.RegularExpressions.Regex.Replace(Path.GetFileNameWithoutExtension(fileName), InvalidNameCharsPattern, "") + $"{barSplitViewModel.StartBar}{barSplitViewModel.EndBar}";
            var destFile = destFolder + $@"\{splitName}.xml";

            if (File.Exists(destFile))
            {
                barSplitViewModel.StaffXmlFile = destFile;
            }

            // Export always writes the file and sets StaffXmlFile, whether or not the file already
            // existed.
            Export(score, barSplitViewModel, destFile, score.GetTempo());

            BarSplits.Add(barSplitViewModel);

            // Reloads the Score of every segment added so far, so the segment selected next has a
            // loaded score.
            RemoveTracksExceptFirst(BarSplits);

            // Runs after each added file, so the first segment is selected, and its notes
            // reloaded, once per loaded file.
            CurrentBarSplitViewModel = BarSplits.FirstOrDefault();
        }
    }

    /// <summary>
    /// 创建一个演唱片段视图模型
    /// </summary>
    private static BarSplitViewModel CreateBarSplitViewModel(string title, string strStartBar, string strEndBar)
    {
        var barSplitViewModel = new BarSplitViewModel
        {
            Title = title
        };
        
        // A start or end that is not an integer becomes 0.
        if (!int.TryParse(strStartBar, out var startBar))
        {
            startBar = 0;
        }
        if (!int.TryParse(strEndBar, out var endBar))
        {
            endBar = 0;
        }

        barSplitViewModel.StartBar = startBar;
        barSplitViewModel.EndBar = endBar;

        return barSplitViewModel;
    }

    /// <summary>
    /// 生成各演唱片段的乐谱文件
    /// </summary>
    private static void GenerateStaff(IEnumerable<BarSplitViewModel> barSplits, string xmlFile)
    {
        // The source score is parsed once and sliced for every segment.
        var score = Score.FromXmlFile(xmlFile);

        var fileName = Path.GetFileNameWithoutExtension(xmlFile);

        if (score?.Tracks != null && score.Tracks.Count > 0)
        {
            var destFolder = CreateFolder(fileName);
            if (string.IsNullOrWhiteSpace(destFolder))
            {
                return;
            }

            // Segment files already present in the temp folder are reused without re-exporting.
            // Only missing ones are cut from the source score.
            foreach (var item in barSplits.AsParallel())
            {
                // Names are the stripped title followed by start and end bars. For example,
                // "Part-A" with bars 3 to 5 gives "PartA35.xml".
                var splitName = System.Text.RegularExpressions.Regex.Replace(item.Title, InvalidNameCharsPattern, "");
                var destFile = Path.Combine(destFolder, $"{splitName}{item.StartBar}{item.EndBar}.xml");
                
                if (File.Exists(destFile))
                {
                    item.StaffXmlFile = destFile;
                }
                else
                {
                    Export(score, item, destFile, score.GetTempo());
                }
            }
        }
    }

    /// <summary>
    /// 创建目录
    /// </summary>
    private static string CreateFolder(string strName)
    {
        // Builds the folder as the temp path, a separator and the given name.
        // Directory.CreateDirectory is called only when the folder does not exist yet.
        var strMakePath = Path.GetTempPath();
        strMakePath = strMakePath.Substring(strMakePath.Length - 1) == "\\" ? strMakePath : strMakePath + "\\";
        var makePathBuilder = new StringBuilder();
        makePathBuilder.Append(strMakePath);
        //第二层
        makePathBuilder.AppendFormat("\\{0}", strName);

        var folderPath = makePathBuilder.ToString();
        makePathBuilder.Clear();

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        return folderPath;
    }

    /// <summary>
    /// 切分数据，并输出到文件
    /// </summary>
    private static void Export(Score score, BarSplitViewModel barSplitViewModel, string targetFileName, int tempo)
    {
        // The clone carries the score-level data, and its bars and tracks are replaced below with
        // the selected range.
        var newScore = score.DeepClone();
        newScore.Tempo = tempo;

        // Split bars are 1-based and master bar indices are 0-based. StartBar 3 and EndBar 5 keep
        // indices 2, 3 and 4.
        var masterBars = score.MasterBars.Where(mb => mb.Index >= barSplitViewModel.StartBar - 1
                                                      && mb.Index <= barSplitViewModel.EndBar - 1).ToList();
        newScore.MasterBars ??= new List<MasterBar>();
        newScore.MasterBars.Clear();
        newScore.MasterBars.AddRange(masterBars);

        foreach (var item in newScore.MasterBars)
        {
            // Every kept bar gets the same tempo automation, so the exported segment plays at one
            // fixed tempo.
            item.TempoAutomation = new Automation() { Type = AutomationType.Tempo, Value = tempo };
        }

        //清空过滤掉的节拍
        newScore.Tracks ??= new List<Track>();
        newScore.Tracks.Clear();

        //只保留Staff的Bar
        foreach (var track in score.Tracks)
        {
            // Each track is rebuilt with the source's metadata and the same number of staffs. Each
            // staff is then filled only with bars whose IndexInStaff falls in the same 0-based
            // range as the master bars.
            var newTrack = new Track(track.Staffs.Count)
            {
                Id = track.Id,
                Name = track.Name,
                Capo = track.Capo,
                Index = track.Index,
                ShortName = track.ShortName,
                StaffTuning = (int[])track.StaffTuning.Clone(),
                IsPercussion = track.IsPercussion,
                Divisions = track.Divisions,
                TranspositionPitch = track.TranspositionPitch,
                DisplayTranspositionPitch = track.DisplayTranspositionPitch
            };

            newTrack.ScoreInstrument.AddRange(track.ScoreInstrument);
            newTrack.MidiInstrumentList.AddRange(track.MidiInstrumentList);
            if (newTrack.PlaybackInfo != null)
            {
                newTrack.PlaybackInfo = track.PlaybackInfo.Clone();
            }

            for (var i = 0; i < track.Staffs.Count; i++)
            {
                var newStaff = new Staff();
                var newBars = track.Staffs[i].Bars.Clone();
                var selectBars = newBars.FindAll(mb => mb.IndexInStaff >= barSplitViewModel.StartBar - 1
                                                       && mb.IndexInStaff <= barSplitViewModel.EndBar - 1);

                newStaff.Bars.AddRange(selectBars);
                newTrack.Staffs[i] = newStaff;

                selectBars.Clear();
                newBars.Clear();
            }

            newScore.Tracks.Add(newTrack);
        }

        // The file is written before StaffXmlFile is set, so a failed write leaves the segment
        // without a score path.
        Export2MusicXml.ToXmlFile(newScore, targetFileName, true);
        barSplitViewModel.StaffXmlFile = targetFileName;
    }

    /// <summary>
    /// 去除除第一个乐谱track之外的其他tracks, 防止用演唱评分的演唱轨作为新的乐谱track显示。
    /// </summary>
    /// <param name="barSplitViewModelList">切分模型</param>
    private static void RemoveTracksExceptFirst(IEnumerable<BarSplitViewModel> barSplitViewModelList)
    {
        // Segments without a score file are skipped and keep their current Score.
        foreach (var item in barSplitViewModelList.Where(b => !string.IsNullOrWhiteSpace(b.StaffXmlFile)).AsParallel())
        {
            item.Score = Score.FromXmlFile(item.StaffXmlFile);
            if (item.Score?.Tracks != null && item.Score.Tracks.Count > 0)
            {
                // TrackInfos gets only the first track, so the other tracks in the file are not
                // shown as staff tracks.
                item.TrackInfos = new List<Track>()
                {
                    item.Score.Tracks[0]
                };
            }
        }
    }

    #endregion

    #region INavigationAware

    /// <summary>
    /// When implemented in a derived class, returns a value indicating whether the object is a suitable navigation target.
    /// </summary>
    /// <param name="navigationContext">The navigation context.</param>
    /// <returns>
    /// A value indicating whether this object is a suitable navigation target.
    /// </returns>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Always true, so Prism reuses an existing instance for navigation to this view.
        return true;
    }

    /// <summary>
    /// 加载导航参数中的文件, 并切分成演唱片段。
    /// </summary>
    /// <param name="navigationContext">导航上下文</param>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Nothing loads unless "FileNames" is a List<string> and "IsMultiFile" is a bool.
        if (navigationContext.Parameters["FileNames"] is List<string> filesList)
        {
            if (navigationContext.Parameters["IsMultiFile"] is bool isMultiFile)
            {
                if (isMultiFile)
                {
                    Load(filesList);
                    return;
                }

                var xmlFile = filesList.FirstOrDefault(t => t.EndsWith("xml", StringComparison.OrdinalIgnoreCase));
                var txtFile = filesList.FirstOrDefault(t => t.EndsWith("txt", StringComparison.OrdinalIgnoreCase));
                var wavFilesList = filesList.Where(t => t.EndsWith("wav", StringComparison.OrdinalIgnoreCase)).ToList();

                if (string.IsNullOrWhiteSpace(txtFile))
                {
                    throw new FriendlyMessageException("分段唱功能异常.", "没有找到分段切分数据.");
                }

                // The text file must contain a '|'. The part after the first '|' is split on
                // commas into segment configs, so "x|Intro-1-4,Verse-5-12" gives two configs.
                var configs = File.ReadAllText(txtFile).Split('|')[1].Split(',').ToList();

                Load(xmlFile, configs, wavFilesList);
            }
        }
    }

    /// <summary>
    /// 导航离开当前页面时调用
    /// </summary>
    /// <param name="navigationContext">导航上下文</param>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    #endregion
}
