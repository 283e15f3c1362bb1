/*
 * Wraps a ScorePlayer in a WPF control base that exposes its score, its melody and accompaniment
 * switches and its loop bar range as dependency properties. The constructor hands the player to
 * the base class as its AudioPlayer, copies the player's current switch and loop values into the
 * properties, and then subscribes to the player's change events. From then on each pair stays in
 * step in both directions. A property change callback writes to the player, and a player event
 * writes back to the property, with an inequality check on each side so a change ends after one
 * round trip. Setting a file name loads a Score, which in turn sets the player's score and the
 * time signature.
 */
using System;
using System.Windows;

using Music.AudioBase;
using Music.MusicXml.Model;
using WpfFrame.Commands;

namespace Music.Audio2.Controls
{
    public class BeatScorePlayerControlBase : BeatAudioPlayerControlBase
    {
        public static readonly DependencyProperty ScoreFileNameProperty =
        DependencyProperty.Register(nameof(ScoreFileName), typeof(string), typeof(BeatScorePlayerControlBase), new PropertyMetadata(null, ScoreFileNamePropertyChanged));

        private static void ScoreFileNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only string values reach the load: a blank or whitespace name sets Score to null,
            // and any other name is parsed with Score.FromXmlFile, whose result then flows on
            // through ScorePropertyChanged.
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is string value)
                target.Score = string.IsNullOrWhiteSpace(value) ? null : Score.FromXmlFile(value, "", true);
        }

        public static readonly DependencyProperty ScoreProperty =
        DependencyProperty.Register(nameof(Score), typeof(Score), typeof(BeatScorePlayerControlBase), new PropertyMetadata(null, ScorePropertyChanged));

        private static void ScorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a non-null Score, and reading MasterBars[0] needs the score to have at
            // least one master bar.
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is Score value)
            {
                target.ScorePlayer.Score = value;
                // The count-in and the metronome follow the score's time signature.
                target.TimeSignatureNumerator = value.MasterBars[0].TimeSignatureNumerator;
                target.TimeSignatureDenominator = value.MasterBars[0].TimeSignatureDenominator;
                // Subclasses are told through OnScoreChanged only after the player and the time
                // signature are already updated.
                target.OnScoreChanged((Score)e.OldValue, value);
            }
        }

        public static readonly DependencyProperty CanPlayMelodyProperty =
        DependencyProperty.Register(nameof(CanPlayMelody), typeof(bool), typeof(BeatScorePlayerControlBase), new PropertyMetadata(false, CanPlayMelodyPropertyChanged));

        private static void CanPlayMelodyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Inside the callback the CanPlayMelody getter already returns the new value, so the
            // player is compared with it; skipping the write when they match avoids a redundant
            // set while ScorePlayer_MelodyEnableChanged is mirroring the player.
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is bool value &&
                target.ScorePlayer.IsMelodyEnable != target.CanPlayMelody)
                target.ScorePlayer.IsMelodyEnable = target.CanPlayMelody;
        }

        /// <summary>
        /// Built over the same ScorePlayer instance and used only to supply the loop commands
        /// below.
        /// </summary>
        private ScorePlayerViewModel ScorePlayerViewModel { get; }

        public ScorePlayer ScorePlayer { get; } = new ScorePlayer();

        public BeatScorePlayerControlBase()
        {
            // The base class gets this ScorePlayer as its AudioPlayer, so members of the base and
            // of this class work on one player instance.
            AudioPlayer = ScorePlayer;
            ScorePlayerViewModel = new ScorePlayerViewModel { ScorePlayer = ScorePlayer };

            // Player values are copied in before the handlers are attached; each copy passes
            // through a property callback that finds the player already matching and writes
            // nothing back.
            CanPlayAccompany = ScorePlayer.IsAccompanyEnable;
            CanPlayMelody = ScorePlayer.IsMelodyEnable;
            ScorePlayer.MelodyEnableChanged += ScorePlayer_MelodyEnableChanged;
            ScorePlayer.AccompanyEnableChanged += ScorePlayer_AccompanyEnableChanged;

            LoopStartBarId = ScorePlayer.LoopStartBarId;
            LoopEndBarId = ScorePlayer.LoopEndBarId;
            ScorePlayer.LoopStartBarIdChanged += ScorePlayer_LoopStartBarIdChanged;
            ScorePlayer.LoopEndBarIdChanged += ScorePlayer_LoopEndBarIdChanged;
        }

        /// <summary>
        /// Taken from the view model so that controls can bind to the loop commands on this
        /// control.
        /// </summary>
        public DelegateCommand<int?> SetLoopStartByBarCommand => ScorePlayerViewModel.SetLoopStartByBarCommand;

        public DelegateCommand<int?> SetLoopEndByBarCommand => ScorePlayerViewModel.SetLoopEndByBarCommand;

        public string ScoreFileName
        {
            get => (string)GetValue(ScoreFileNameProperty);
            // WPF bindings and styles write through SetValue directly, so this equality check and
            // the OnPropertyChanged call run only for assignments made through this setter.
            set
            {
                if (string.Equals(ScoreFileName, value, StringComparison.Ordinal))
                    return;

                SetValue(ScoreFileNameProperty, value);

                OnPropertyChanged(nameof(ScoreFileName));
            }
        }

        public Score Score
        {
            get => (Score)GetValue(ScoreProperty);
            set
            {
                // Equals uses reference equality or the Score type's own override, so assigning an
                // equal score does not reach the player again.
                if (Equals(Score, value))
                    return;

                SetValue(ScoreProperty, value);

                OnPropertyChanged(nameof(Score));
            }
        }

        protected virtual void OnScoreChanged(Score oldValue, Score newValue) { }

        private void ScorePlayer_MelodyEnableChanged(object sender, EventArgs e)
        {
            // Mirrors a player-side change into the property; the check stops the property
            // callback from running when nothing differs.
            if (CanPlayMelody != ScorePlayer.IsMelodyEnable)
                CanPlayMelody = ScorePlayer.IsMelodyEnable;
        }

        public bool CanPlayMelody
        {
            get => (bool)GetValue(CanPlayMelodyProperty);
            set
            {
                if (CanPlayMelody == value)
                    return;

                SetValue(CanPlayMelodyProperty, value);

                OnPropertyChanged(nameof(CanPlayMelody));
            }
        }

        public static readonly DependencyProperty CanPlayAccompanyProperty =
        DependencyProperty.Register(nameof(CanPlayAccompany), typeof(bool), typeof(BeatScorePlayerControlBase), new PropertyMetadata(false, CanPlayAccompanyPropertyChanged));

        private static void CanPlayAccompanyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is bool value)
            {
                if (target.ScorePlayer.IsAccompanyEnable != value)
                    target.ScorePlayer.IsAccompanyEnable = value;
            }
        }

        private void ScorePlayer_AccompanyEnableChanged(object sender, EventArgs e)
        {
            if (CanPlayAccompany != ScorePlayer.IsAccompanyEnable)
                CanPlayAccompany = ScorePlayer.IsAccompanyEnable;
        }

        public bool CanPlayAccompany
        {
            get => (bool)GetValue(CanPlayAccompanyProperty);
            set
            {
                if (CanPlayAccompany == value)
                    return;

                SetValue(CanPlayAccompanyProperty, value);

                OnPropertyChanged(nameof(CanPlayAccompany));
            }
        }

        /// <summary>
        /// The default of -1 holds only until the constructor copies the player's loop start in.
        /// </summary>
        public static readonly DependencyProperty LoopStartBarIdProperty =
        DependencyProperty.Register(nameof(LoopStartBarId), typeof(int), typeof(BeatScorePlayerControlBase), new PropertyMetadata(-1, LoopStartBarIdPropertyChanged));

        private static void LoopStartBarIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is int value)
            {
                // The player is written and the hook called only when the player differs, so a
                // value that came from the player itself does not fire the hook here a second
                // time.
                if (target.ScorePlayer is ScorePlayer scorePlayer &&
                    scorePlayer.LoopStartBarId != value)
                {
                    scorePlayer.LoopStartBarId = value;
                    target.OnLoopStartBarIdChanged((int)e.OldValue, value);
                }
            }
        }

        private void ScorePlayer_LoopStartBarIdChanged(object sender, PropertyChangedArgs<int> e)
        {
            // Trace: the player moves the loop start from 2 to 5; this sees 2 != 5 and sets the
            // property, whose callback finds the player already at 5 and skips its hook, so
            // OnLoopStartBarIdChanged(2, 5) is called once, here.
            if (LoopStartBarId != ScorePlayer.LoopStartBarId)
            {
                LoopStartBarId = ScorePlayer.LoopStartBarId;
                OnLoopStartBarIdChanged(e.OldValue, e.NewValue);
            }
        }

        public int LoopStartBarId
        {
            get => (int)GetValue(LoopStartBarIdProperty);
            set
            {
                if (LoopStartBarId == value)
                    return;

                SetValue(LoopStartBarIdProperty, value);

                OnPropertyChanged(nameof(LoopStartBarId));
            }
        }

        /// <summary>
        /// Called once per loop start change, from either direction, after the player and the
        /// property agree.
        /// </summary>
        protected virtual void OnLoopStartBarIdChanged(int oldValue, int newValue) { }

        public static readonly DependencyProperty LoopEndBarIdProperty =
        DependencyProperty.Register(nameof(LoopEndBarId), typeof(int), typeof(BeatScorePlayerControlBase), new PropertyMetadata(-1, LoopEndBarIdPropertyChanged));

        private static void LoopEndBarIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatScorePlayerControlBase target &&
                e.NewValue is int value)
            {
                // Same pattern as the loop start: the player is written and the hook called only
                // when the player's value differs.
                if (target.ScorePlayer is ScorePlayer scorePlayer &&
                    scorePlayer.LoopEndBarId != value)
                {
                    scorePlayer.LoopEndBarId = value;
                    target.OnLoopEndBarIdChanged((int)e.OldValue, value);
                }
            }
        }

        private void ScorePlayer_LoopEndBarIdChanged(object sender, PropertyChangedArgs<int> e)
        {
            if (LoopEndBarId != ScorePlayer.LoopEndBarId)
            {
                LoopEndBarId = ScorePlayer.LoopEndBarId;
                OnLoopEndBarIdChanged(e.OldValue, e.NewValue);
            }
        }

        public int LoopEndBarId
        {
            get => (int)GetValue(LoopEndBarIdProperty);
            set
            {
                if (LoopEndBarId == value)
                    return;

                SetValue(LoopEndBarIdProperty, value);

                OnPropertyChanged(nameof(LoopEndBarId));
            }
        }

        /// <summary>
        /// Override point for loop end changes, called once per change just as
        /// OnLoopStartBarIdChanged is.
        /// </summary>
        protected virtual void OnLoopEndBarIdChanged(int oldValue, int newValue) { }
    }
}
