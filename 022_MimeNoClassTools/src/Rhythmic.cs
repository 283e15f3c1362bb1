/*
 * A WPF control for building one bar from ready-made rhythm patterns. The user picks patterns from
 * a filtered, paged list, appends them to a blank bar, can undo the last appended group, can set
 * an accidental on a chosen note, and can reset to a copy of the original bar. The constructor
 * takes the time signature (4/4 when missing) and binds the commands; Window_Loaded loads the
 * copied bar and the first pattern page. The first append swaps the copy for an empty one-bar
 * score, and each append pushes its beats on a stack that Del pops. Ok accepts only a full bar,
 * publishes its voices and calls CloseAction(true).
 */
using Music.Audio2.Controls;
using Music.Common;
using Music.Exceptions;
using Music.MusicXml;
using Music.MusicXml.Enums;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Model;
using MimeNo.ClassTools.Enum;
using MimeNo.ClassTools.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfFrame.Commands;

namespace MimeNo.ClassTools
{
    /// <summary>
    /// Rhythmic.xaml 的交互逻辑
    /// </summary>
    public partial class Rhythmic : BeatScorePlayerControlBase
    {
        #region Fields

        /// <summary>
        /// Source bar. LoadOriginalBar copies it into Score, and CreateBlankScore takes its time
        /// signature, key and clef from it.
        /// </summary>
        readonly Bar _bar;
        /// <summary>
        /// Tempo given to both the copied score and the blank score.
        /// </summary>
        readonly int _tempo;

        /// <summary>
        /// Bound track list; it is set again to Score.Tracks each time Score is replaced.
        /// </summary>
        IEnumerable<Track> tracks;
        /// <summary>
        /// False while Score shows the copy of the original bar. The first AddRhythmic sets it to
        /// true after switching to a blank score, and Reset sets it back to false.
        /// </summary>
        bool isRhythmicMode;

        /// <summary>
        /// Result of the dialog; only Ok_Executed sets it.
        /// </summary>
        List<Voice> voices;

        /// <summary>
        /// Set to true after an append or an accidental change and cleared by Reset; Del leaves it
        /// unchanged.
        /// </summary>
        bool isUpdated = false;
        ObservableCollection<RhythmicModel> rhythmics;
        ObservableCollection<RhythmicTypeModel> rhythmicTypes;

        /// <summary>
        /// Every pattern that matches the current filter; GetRhythmics slices pages from it into
        /// Rhythmics.
        /// </summary>
        List<RhythmicModel> _lstFilterRhythmics;

        /// <summary>
        /// Time signature read from the bar's master bar, with 4 used for either part when it is
        /// missing; GetBarRemainDuration uses both.
        /// </summary>
        readonly int _numerator;
        readonly int _denominator;

        /// <summary>
        /// Number of patterns shown per page.
        /// </summary>
        private int pageSize = 6;
        /// <summary>
        /// Each entry holds the beat clones that one AddRhythmic appended, so Del undoes one whole
        /// pattern at a time, newest first. The stack is created on the first append.
        /// </summary>
        Stack<List<Beat>> _stackWaitingDeleted;

        /// <summary>
        /// One-based page number that nothing here clamps; see GetRhythmics for how out-of-range
        /// values behave.
        /// </summary>
        int _curPageNumber;
        #endregion       

        #region Properties
        public IEnumerable<Track> Tracks
        {
            get => tracks;
            set
            {
                // Notifies only when the new value differs by Equals; the other properties follow
                // the same pattern.
                if (Equals(Tracks, value))
                {
                    return;
                }

                tracks = value;
                OnPropertyChanged("Tracks");
            }
        }

        public bool IsRhythmicMode
        {
            get => isRhythmicMode;
            set
            {
                if (isRhythmicMode == value)
                {
                    return;
                }

                isRhythmicMode = value;
                OnPropertyChanged("IsRhythmicMode");
            }
        }

        public List<Voice> Voices
        {
            get => voices;
            private set
            {
                if (Equals(Voices, value))
                {
                    return;
                }

                voices = value;
                OnPropertyChanged("Voices");
            }
        }

        public bool IsUpdated
        {
            get => isUpdated;
            set
            {
                if (isUpdated == value)
                {
                    return;
                }

                isUpdated = value;
                OnPropertyChanged("IsUpdated");
            }
        }

        public ObservableCollection<RhythmicModel> Rhythmics
        {
            get { return rhythmics; }
            private set
            {
                if (Equals(Rhythmics, value))
                {
                    return;
                }

                rhythmics = value;
                OnPropertyChanged("Rhythmics");
            }
        }

        public ObservableCollection<RhythmicTypeModel> RhythmicTypes
        {
            get { return rhythmicTypes; }
            private set
            {
                if (Equals(RhythmicTypes, value))
                {
                    return;
                }

                rhythmicTypes = value;
                OnPropertyChanged("RhythmicTypes");
            }
        }

        /// <summary>
        /// Has no equality check and no bounds. Every assignment, even of the same value, re-slices
        /// the current page and re-enables the paging buttons, so GetFilterRhythmics uses it to
        /// show page 1.
        /// </summary>
        public int CurrentPageNumber
        {
            get => _curPageNumber;
            set
            {
                _curPageNumber = value;
                OnPropertyChanged("CurrentPageNumber");
                GetRhythmics();
                SetBtnEnable();
            }
        }

        /// <summary>
        /// Changing this does not re-page by itself; the new size applies the next time
        /// CurrentPageNumber is set.
        /// </summary>
        public int PageSize
        {
            get => pageSize;
            set
            {
                if (pageSize == value)
                {
                    return;
                }

                pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        private DelegateCommand okCommand;
        /// <summary>
        /// Created in InitCommandBindings and bound directly instead of through CommandBindings.
        /// </summary>
        public DelegateCommand OkCommand
        {
            get => okCommand;
            private set
            {
                if (Equals(okCommand, value))
                {
                    return;
                }

                okCommand = value;
                OnPropertyChanged("OkCommand");
            }
        }

        private DelegateCommand delCommand;
        public DelegateCommand DelCommand
        {
            get => delCommand;
            private set
            {
                if (Equals(delCommand, value))
                {
                    return;
                }

                delCommand = value;
                OnPropertyChanged("DelCommand");
            }
        }

        private Action<bool> closeAction;
        /// <summary>
        /// Called with true after Ok succeeds and with false by CloseCommand.
        /// </summary>
        public Action<bool> CloseAction
        {
            get => closeAction;
            set
            {
                if (Equals(CloseAction, value))
                {
                    return;
                }

                closeAction = value;
                OnPropertyChanged("CloseAction");
            }
        }
        #endregion

        #region Constructors

        public Rhythmic(Bar bar, int tempo)
        {
            // InitializeComponent runs first, so CommandBindings and the named elements exist
            // before the bindings are added.
            InitializeComponent();
            _bar = bar;
            _tempo = tempo;

            // Falls back to 4/4 when the bar or its master bar is null; CreateBlankScore reads the
            // master bar without this fallback.
            _numerator = _bar?.MasterBar?.TimeSignatureNumerator ?? 4;
            _denominator = _bar?.MasterBar?.TimeSignatureDenominator ?? 4;

            InitCommandBindings();
        }
        #endregion

        /// <summary>
        /// Clears the undo stack because its groups belong to the score being discarded. With
        /// IsRhythmicMode false again, the next append builds a new blank score. Reloading makes a
        /// new copy, so accidental edits made on the old Score are dropped.
        /// </summary>
        private void Reset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IsUpdated = false;
            IsRhythmicMode = false;

            _stackWaitingDeleted?.Clear();

            LoadOriginalBar();
        }

        /// <summary>
        /// Acts only on an AccidentalType parameter. The beat must have a chosen note: a selected
        /// rest or no selection raises a user message. The first chosen note of that beat then gets
        /// the accidental, and the staff is redrawn.
        /// </summary>
        private void Accidental_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            var result = e.Parameter is AccidentalType;
            if (!result)
            {
                return;
            }

            var checkedBeat = GetCheckedBeat();

            if (checkedBeat == null || checkedBeat.IsRest)
            {
                throw new FriendlyMessageException("请选择音符！");
            }

            var checkedNote = checkedBeat.Notes.Find(n => n.IsChoosed == true);
            if (checkedNote == null)
            {
                throw new FriendlyMessageException("请选择音符.");
            }

            var at = (AccidentalType)e.Parameter;
            AddAccidental(checkedNote, at);

            CtrlStaff.InvalidateTracks(true);
        }

        /// <summary>
        /// Reloads the rhythm types for the chosen beat type. GetRhythmicTypes checks the first
        /// one, so the filter normally uses that type; RhythmicType.None, meaning every pattern of
        /// the beat type, applies only when the beat type has no rhythm types.
        /// </summary>
        private void SwitchBeatType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            var result = e.Parameter is BeatType;
            if (!result)
            {
                return;
            }

            BeatType bt = (BeatType)e.Parameter;
            GetRhythmicTypes(bt);

            var currentRT = RhythmicTypes?.FirstOrDefault(t => t.IsChecked == true);
            if (currentRT == null)
            {
                GetFilterRhythmics(bt, RhythmicType.None);
            }
            else
            {
                GetFilterRhythmics(currentRT.BeatType, currentRT.RhythmicType);
            }
        }

        /// <summary>
        /// Filters by the clicked type's own beat type and rhythm type and goes back to page 1.
        /// </summary>
        private void SwitchRhythmicType_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            var result = e.Parameter is RhythmicTypeModel;
            if (!result)
            {
                return;
            }

            var rt = e.Parameter as RhythmicTypeModel;
            GetFilterRhythmics(rt.BeatType, rt.RhythmicType);
        }

        /// <summary>
        /// Appends one pattern to the only voice of the bar, as clones, so the shared pattern
        /// models are never changed.
        /// </summary>
        private void AddRhythmic_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            var result = e.Parameter is RhythmicModel;
            if (!result)
            {
                return;
            }

            var rhythmicModel = e.Parameter as RhythmicModel;
            if ((rhythmicModel?.Beats?.Count ?? 0) == 0)
            {
                return;
            }

            // The first append of a session replaces the copied original bar with an empty bar in
            // the same time, key and clef, so patterns always build from nothing.
            if (!IsRhythmicMode)
            {
                GenerateBlankScore();
                _stackWaitingDeleted?.Clear();
            }

            IsRhythmicMode = true;
            var duration = GetDuration(rhythmicModel.Beats);
            var bar = Score?.Tracks?[0]?.Staffs?[0]?.Bars[0];

            var voice = bar?.Voices?[0];
            if (voice == null)
            {
                return;
            }

            // Checked before anything is added, so a pattern that does not fit leaves the voice
            // unchanged. Example: in 4/4 with a quarter of q ticks, the bar holds 4q; with 3q
            // already used, a 2q pattern is refused.
            var remainDur = GetBarRemainDuration(bar);
            if (duration > remainDur)
            {
                throw new FriendlyMessageException("所选节奏时值超出小节范围！");
            }

            var lstBeat = new List<Beat>(rhythmicModel?.Beats?.Count ?? 0);
            foreach (var beat in rhythmicModel.Beats)
            {
                var cb = beat.Clone();
                // Id counts from 1 and Index from 0, both taken from the beat count before this
                // clone is added, so they keep increasing across the group.
                cb.Id = (voice.Beats?.Count ?? 0) + 1;
                cb.Index = voice.Beats?.Count ?? 0;
                voice.AddBeat(cb);

                lstBeat.Add(cb);
            }

            if (_stackWaitingDeleted == null)
            {
                _stackWaitingDeleted = new Stack<List<Beat>>();
            }

            // The whole group is pushed as one entry so that one Del removes exactly this pattern.
            _stackWaitingDeleted.Push(lstBeat);

            // Finish is called after every change to beats, here as in Del and AddAccidental,
            // before the staff is redrawn.
            Score.Finish();

            CtrlStaff.InvalidateTracks(true);
            IsUpdated = true;
        }

        private void SwitchPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            var result = e.Parameter is string;
            if (!result)
            {
                return;
            }

            // Compared without regard to case; any string other than PREV or NEXT is ignored.
            // There is no bounds check here, so see GetRhythmics for what happens past either end.
            var str = e.Parameter.ToString().ToUpper();
            switch (str)
            {
                case "PREV":
                    {
                        CurrentPageNumber--;
                        return;
                    }
                case "NEXT":
                    {
                        CurrentPageNumber++;
                        return;
                    }
            }
        }

        /// <summary>
        /// The bar must be loaded first. The quarter beat type is the default: its rhythm types are
        /// loaded, and the checked one, or all quarter patterns when none exists, fills page 1.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadOriginalBar();
            GetRhythmicTypes(BeatType.Quater);

            var r = RhythmicTypes?.FirstOrDefault(t => t.IsChecked == true);
            if (r == null)
            {
                GetFilterRhythmics(BeatType.Quater, RhythmicType.None);
                return;
            }

            GetFilterRhythmics(r.BeatType, r.RhythmicType);
        }

        private void Rhythmic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #region CommandBinding        
        public static RoutedUICommand CloseCommand { get; } = new RoutedUICommand();

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseAction?.Invoke(false);
        }

        /// <summary>
        /// Takes the bar through the first voice's ParentBar and accepts it only if IsFull. Without
        /// any append this is the copy of the original bar, which is accepted if it is full.
        /// </summary>
        private void Ok_Executed()
        {
            var bar = Score?.Tracks?[0].Staffs?[0].Bars[0].Voices?[0].ParentBar;
            if (bar == null)
            {
                throw new ApplicationException("小节数据错误.");
            }

            if (!bar.IsFull())
            {
                throw new FriendlyMessageException("节奏型不足一小节或超出小节范围.");
            }

            // Publishes the voice list of the edited score's first bar before closing with true.
            Voices = Score?.Tracks?[0].Staffs?[0].Bars[0].Voices;
            CloseAction?.Invoke(true);
        }

        /// <summary>
        /// Returns before popping when there is no voice, so the stack stays intact. Otherwise it
        /// pops the newest group and removes its beats in reverse order of addition. Popping every
        /// group leaves the blank bar empty while IsRhythmicMode stays true.
        /// </summary>
        private void Del_Executed()
        {
            if ((_stackWaitingDeleted?.Count ?? 0) == 0)
            {
                return;
            }

            var bar = Score?.Tracks?[0]?.Staffs?[0]?.Bars[0];
            var voice = bar?.Voices?[0];

            if (voice == null)
            {
                return;
            }

            var beatsToDel = _stackWaitingDeleted.Pop();
            if (beatsToDel == null || beatsToDel.Count == 0)
            {
                return;
            }

            for (int i = beatsToDel.Count - 1; i >= 0; i--)
            {
                voice.RemoveBeat(beatsToDel[i]);
            }

            Score.Finish();

            CtrlStaff.InvalidateTracks(true);
        }

        public static RoutedUICommand ResetCommand { get; } = new RoutedUICommand();

        public static RoutedUICommand AccidentalCommand { get; } = new RoutedUICommand();

        public static RoutedUICommand SwitchBeatTypeCommand { get; } = new RoutedUICommand();

        public static RoutedUICommand SwitchRhythmicTypeCommand { get; } = new RoutedUICommand();

        public static RoutedUICommand AddRhythmicCommand { get; } = new RoutedUICommand();

        public static RoutedUICommand SwitchPageCommand { get; } = new RoutedUICommand();

        #endregion

        #region Methods

        /// <summary>
        /// The static routed commands run these handlers when they are raised inside this control;
        /// Ok and Del use DelegateCommand instances exposed as properties.
        /// </summary>
        private void InitCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(CloseCommand,
                new ExecutedRoutedEventHandler(Close_Executed)));

            OkCommand = new DelegateCommand(Ok_Executed);
            DelCommand = new DelegateCommand(Del_Executed);

            CommandBindings.Add(new CommandBinding(ResetCommand,
                new ExecutedRoutedEventHandler(Reset_Executed)));

            CommandBindings.Add(new CommandBinding(AccidentalCommand,
                new ExecutedRoutedEventHandler(Accidental_Executed)));

            CommandBindings.Add(new CommandBinding(SwitchBeatTypeCommand,
                new ExecutedRoutedEventHandler(SwitchBeatType_Executed)));

            CommandBindings.Add(new CommandBinding(SwitchRhythmicTypeCommand,
                new ExecutedRoutedEventHandler(SwitchRhythmicType_Executed)));

            CommandBindings.Add(new CommandBinding(AddRhythmicCommand,
                new ExecutedRoutedEventHandler(AddRhythmic_Executed)));

            CommandBindings.Add(new CommandBinding(SwitchPageCommand,
                new ExecutedRoutedEventHandler(SwitchPage_Executed)));
        }

        /// <summary>
        /// Releases the staff control and drops the bound lists and the undo stack.
        /// </summary>
        public void Dispose()
        {
            DisposeEx.Dispose(this);
            CtrlStaff.Dispose();
            Tracks = null;
            Rhythmics?.Clear();
            Rhythmics = null;
            _stackWaitingDeleted?.Clear();
            _stackWaitingDeleted = null;
        }

        /// <summary>
        /// Empties the first voice's beats, then the voice list, then the tracks, in place, before
        /// the score is replaced.
        /// </summary>
        private static void ClearScore(Score score)
        {
            if (score == null)
            {
                return;
            }

            score.Tracks?[0].Staffs?[0].Bars[0].Voices?[0].Beats?.Clear();
            score.Tracks?[0].Staffs?[0].Bars[0].Voices?.Clear();
            score.Tracks?.Clear();
        }

        /// <summary>
        /// Builds a new copy of the bar each time, so the source bar itself is never edited.
        /// </summary>
        private void LoadOriginalBar()
        {
            Score = ScoreGenerate.CreateClonedScoreFromBar(_bar, _tempo);
            Tracks = Score?.Tracks;
        }

        /// <summary>
        /// Gathers the beats of every voice in the first bar and returns the first one that has a
        /// selected rest or any selected note, or null when nothing is selected.
        /// </summary>
        private Beat GetCheckedBeat()
        {
            if (Score == null)
            {
                return null;
            }

            var lstBeats = Score?.Tracks?[0]?.Staffs?[0]?.Bars[0]?.Voices?.SelectMany(v => v?.Beats).ToList();
            if ((lstBeats?.Count ?? 0) == 0)
            {
                return null;
            }

            return lstBeats.Find(b => b.IsResChosen || b.Notes.Any(n => n.IsChoosed));
        }

        /// <summary>
        /// 添加升/降/复归
        /// </summary>
        /// <param name="newAccidental">Sharp|Flat|Recover</param>
        private void AddAccidental(Note note, AccidentalType newAccidental)
        {
            // The mode is captured before any change and decides which transitions are allowed.
            var na = note.AccidentalMode;

            switch (newAccidental)
            {
                //复归
                case AccidentalType.Recover:
                    {
                        // Recover on a Natural note only switches the mode to Recover and returns
                        // early, skipping Finish and IsUpdated. On any other note it clears Alter
                        // to 0 and marks the note Natural.
                        if (note.AccidentalMode == NoteAccidentalMode.Natural)
                        {
                            note.AccidentalMode = NoteAccidentalMode.Recover;
                            return;
                        }

                        note.Alter = 0;
                        note.AccidentalMode = NoteAccidentalMode.Natural;
                        break;
                    }
                case AccidentalType.Sharp:
                    {
                        // A note that is already a forced sharp is left as it is. A sharp is
                        // allowed only from Natural or Recover; any other mode raises a message.
                        // Example: a SharpForce note must be given Recover, which makes it Natural
                        // with Alter 0, before a Flat is accepted.
                        if (note.AccidentalMode == NoteAccidentalMode.SharpForce)
                        {
                            return;
                        }

                        #region 已是最高音判断
                        // Octave 9 with Tone 7 is treated as the top limit and refuses any raise.
                        if (note.Octave == 9 && note.Tone == 7)
                        {
                            throw new FriendlyMessageException("该音符已是最高音！");
                        }
                        #endregion

                        if (na == NoteAccidentalMode.Recover || na == NoteAccidentalMode.Natural)
                        {
                            note.AccidentalMode = NoteAccidentalMode.SharpForce;
                        }
                        else
                        {
                            throw new FriendlyMessageException("该音符不允许升音！");
                        }

                        // Alter is a floating value, so it is compared within a tolerance and
                        // written only when it differs.
                        if (Math.Abs(note.Alter - 1) > 0.001)
                        {
                            note.Alter = 1;
                        }

                        break;
                    }
                case AccidentalType.DoubleSharp:
                    {
                        // Both DoubleSharp and DoubleSharpForce count as already applied and are
                        // left unchanged.
                        if (note.AccidentalMode == NoteAccidentalMode.DoubleSharpForce || note.AccidentalMode == NoteAccidentalMode.DoubleSharp)
                        {
                            return;
                        }

                        #region 已是最高音判断
                        if (note.Octave == 9 && note.Tone == 7)
                        {
                            throw new FriendlyMessageException("该音符已是最高音！");
                        }
                        #endregion

                        if (na == NoteAccidentalMode.Recover || na == NoteAccidentalMode.Natural)
                        {
                            note.AccidentalMode = NoteAccidentalMode.DoubleSharpForce;
                        }
                        else
                        {
                            throw new FriendlyMessageException("该音符不允许升音！");
                        }

                        if (Math.Abs(note.Alter - 2) > 0.0001)
                        {
                            note.Alter = 2;
                        }

                        break;
                    }
                case AccidentalType.Flat:
                    {
                        if (note.AccidentalMode == NoteAccidentalMode.FlatForce)
                        {
                            return;
                        }

                        #region 已是最低音判断
                        // Octave 0 with Tone 0 is the bottom limit and refuses any lowering.
                        if (note.Octave == 0 && note.Tone == 0)
                        {
                            throw new FriendlyMessageException("该音符已是最低音，不允许降音！");
                        }
                        #endregion

                        if (na == NoteAccidentalMode.Recover || na == NoteAccidentalMode.Natural)
                        {
                            note.AccidentalMode = NoteAccidentalMode.FlatForce;
                        }
                        else
                        {
                            throw new FriendlyMessageException("该音符不允许降音！");
                        }

                        if (Math.Abs(note.Alter - -1) > 0.001)
                        {
                            note.Alter = -1;
                        }

                        break;
                    }
                case AccidentalType.DoubleFlat:
                    {
                        // Only DoubleFlatForce counts as already applied; any other mode besides
                        // Natural or Recover raises a message.
                        if (note.AccidentalMode == NoteAccidentalMode.DoubleFlatForce)
                        {
                            return;
                        }

                        #region 已是最低音判断
                        if (note.Octave == 0 && note.Tone == 0)
                        {
                            throw new FriendlyMessageException("该音符已是最低音，不允许降音！");
                        }
                        #endregion

                        if (na == NoteAccidentalMode.Recover || na == NoteAccidentalMode.Natural)
                        {
                            note.AccidentalMode = NoteAccidentalMode.DoubleFlatForce;
                        }
                        else
                        {
                            throw new FriendlyMessageException("该音符不允许降音！");
                        }

                        if (Math.Abs(note.Alter - -2) > 0.001)
                        {
                            note.Alter = -2;
                        }

                        break;
                    }
            }

            // Finishes the score and reassigns Tracks; the caller redraws the staff.
            Score.Finish();
            Tracks = Score.Tracks;

            IsUpdated = true;
        }

        /// <summary>
        /// Sum of each beat's CalculateDuration; null or empty lists give 0.
        /// </summary>
        private static int GetDuration(List<Beat> lstBeats)
        {
            if (lstBeats == null)
            {
                return 0;
            }

            return lstBeats.Sum(b => b.CalculateDuration());
        }

        private int GetBarRemainDuration(Bar bar)
        {
            int quarter = Music.MusicXml.Utils.Utils.QuarterTimeInTick;
            // One beat in ticks: a denominator of 2 gives twice a quarter, and any other gives
            // quarter / (denominator / 4). Example: with a quarter of q ticks, 6/8 gives q/2 per
            // beat and a 3q bar.
            int beat = _denominator == 2 ? quarter << 1 : quarter / (_denominator >> 2);

            int barDur = _numerator * beat;

            // Counts only the first voice. An overfull bar reports 0 instead of a negative value.
            var curDur = bar.Voices[0].Beats.Sum(b => b.CalculateDuration());
            if (curDur >= barDur)
            {
                return 0;
            }

            return barDur - curDur;
        }

        /// <summary>
        /// Empties the old score before replacing it with a new blank one and rebinding Tracks.
        /// </summary>
        private void GenerateBlankScore()
        {
            ClearScore(Score);
            Score = CreateBlankScore();
            Tracks = Score.Tracks;
        }

        /// <summary>
        /// Returns null when there is no source bar. Otherwise it builds one track, one master bar
        /// with a linear tempo automation at _tempo, and one bar with the source clef and one empty
        /// voice.
        /// </summary>
        private Score CreateBlankScore()
        {
            if (_bar == null)
            {
                return null;
            }

            int numerator = _bar.MasterBar.TimeSignatureNumerator;
            int denominator = _bar.MasterBar.TimeSignatureDenominator;
            int key = _bar.MasterBar.KeySignature;
            KeySignatureType type = _bar.MasterBar.KeySignatureType;

            Clef clef = _bar.Clef;

            // The static id counters restart at 0, so the ids in the new score count from the
            // start.
            Bar.GlobalBarId = 0;
            Beat.GlobalBeatId = 0;
            Note.GlobalNoteId = 0;
            Score score = new Score { Tempo = _tempo };
            score.AddTrack(new Track(1));

            MasterBar masterBar  = new MasterBar
            {
                TimeSignatureNumerator = numerator,
                TimeSignatureDenominator = denominator,
                KeySignature = key,
                KeySignatureType = type,
                TempoAutomation = new Automation()
                {
                    IsLinear = true,
                    Type = AutomationType.Tempo,
                    Value = _tempo
                }
            };

            score.AddMasterBar(masterBar);

            Bar vBar = new Bar { Clef = clef };
            vBar.AddVoice(new Voice());
            score.Tracks[0].Staffs[0].AddBar(vBar);

            score.Finish();
            return score;
        }

        /// <summary>
        /// Clears the page on display first. When the filter matches nothing, GetRhythmics returns
        /// early, so the list stays empty instead of showing stale items.
        /// </summary>
        private void GetFilterRhythmics(BeatType bt, RhythmicType rt = RhythmicType.None)
        {
            if ((Rhythmics?.Count ?? 0) > 0)
            {
                Rhythmics.Clear();
            }

            if (_lstFilterRhythmics == null)
            {
                _lstFilterRhythmics = new List<RhythmicModel>();
            }
            // FindAll returns a new list, so this clear only empties the old list before it is
            // replaced.
            _lstFilterRhythmics.Clear();

            if (rt == RhythmicType.None)
            {
                _lstFilterRhythmics = Common.Utils.Rhythmics.Value.FindAll(r => r.BeatType == bt);
            }
            else
            {
                _lstFilterRhythmics = Common.Utils.Rhythmics.Value.FindAll(r => r.BeatType == bt && r.RhythmicType == rt);
            }

            // Setting the page to 1 triggers GetRhythmics to show the first page.
            CurrentPageNumber = 1;
        }

        private void GetRhythmics()
        {
            if ((_lstFilterRhythmics?.Count ?? 0) == 0)
            {
                return;
            }

            // A page number of 0 or less gives the first page. A page past the end gives an empty
            // collection. Example: page 3 with size 6 skips 12 and shows items 13 to 18.
            var pageTemp = CurrentPageNumber - 1;
            if (pageTemp < 0)
            {
                pageTemp = 0;
            }

            Rhythmics = new ObservableCollection<RhythmicModel>(_lstFilterRhythmics.Skip(PageSize * pageTemp).Take(PageSize));
        }

        private void GetRhythmicTypes(BeatType bt)
        {
            if ((RhythmicTypes?.Count ?? 0) > 0)
            {
                RhythmicTypes.Clear();
            }

            // The list is new, but its items are the same objects as in the shared type list, so
            // their IsChecked state persists between calls.
            RhythmicTypes = new ObservableCollection<RhythmicTypeModel>(ClassTools.Common.Utils.RhythmicTypes.Value.FindAll(t => t.BeatType == bt));
            if ((RhythmicTypes?.Count ?? 0) > 0)
            {
                // Clears any old check and then checks the first item, so exactly one type in this
                // list is checked.
                foreach (var item in RhythmicTypes.Where(t => t.IsChecked == true))
                {
                    item.IsChecked = false;
                }

                RhythmicTypes[0].IsChecked = true;
            }
        }

        /// <summary>
        /// Both buttons are always enabled, whatever the page or list length.
        /// </summary>
        private void SetBtnEnable()
        {
            BtnPrev.IsEnabled = true;
            BtnNext.IsEnabled = true;
        }

        #endregion
    }
}
