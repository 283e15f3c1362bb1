/*
 * Shows a score through a ScorePlayer used as the base control's audio player, with beat and
 * prepared-beat options switched off. The Score property stores the score, and its change callback
 * hands each new value on to the player.
 */
using Music.Audio2.Controls;
using Music.ImageScore.View;
using Music.MusicXml.Model;
using System.Windows;

namespace Music.ImageScore.View
{
    public class ShowBarAsStaffScore:BeatAudioPlayerControlBase
    {
        public static readonly DependencyProperty ScoreProperty
            = DependencyProperty.Register("Score", typeof(Score), typeof(ShowBarAsStaffScore),
                new PropertyMetadata(null,ScorePropertyChanged));

        static ShowBarAsStaffScore()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ShowBarAsStaffScore), new FrameworkPropertyMetadata(typeof(ShowBarAsStaffScore)));
        }

        public ShowBarAsStaffScore():base()
        {
            // The property initializer has already created the player before this constructor body
            // runs.
            AudioPlayer = ScorePlayer;
            IsBeatEnable = false;
            IsPreparedBeatEnable = false;
        }

        public ScorePlayer ScorePlayer { get; } = new ScorePlayer();

        public Score Score
        {
            get => (Score)GetValue(ScoreProperty);
            set
            {
                // Setting the same score again raises no notification; bindings bypass this
                // setter, but the callback below still runs.
                if (Equals(Score, value)) return;
                SetValue(ScoreProperty, value);
                OnPropertyChanged();
            }
        }

        private static void ScorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ShowBarAsStaffScore t)
            {
                t.ScorePlayer.Score = (Score)e.NewValue;
            }
        }
    }
}
