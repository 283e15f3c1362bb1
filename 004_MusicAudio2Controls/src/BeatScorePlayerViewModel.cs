/*
 * Offers the same score playback as a plain view model rather than a control: ScoreFileName loads
 * a Score, and Score has no field of its own but lives in the ScorePlayer, which the base view
 * model also receives as its AudioPlayer.
 */
using System;

using Music.AudioBase;
using Music.MusicXml.Model;

namespace Music.Audio2.Controls
{
    public class BeatScorePlayerViewModel : BeatAudioPlayerViewModel
    {
        public ScorePlayer ScorePlayer { get; } = new ScorePlayer();

        public BeatScorePlayerViewModel()
        {
            AudioPlayer = ScorePlayer;
        }

        private string _scoreFileName;

        public string ScoreFileName
        {
            get => _scoreFileName;
            set
            {
                if (string.Equals(_scoreFileName, value, StringComparison.Ordinal))
                    return;

                _scoreFileName = value;
                OnPropertyChanged(nameof(ScoreFileName));

                // The name is stored and announced before loading, so it stays set even if parsing
                // throws; a null or blank name clears the score.
                Score = string.IsNullOrWhiteSpace(_scoreFileName) ? null : Score.FromXmlFile(value, "", true);
            }
        }

        public Score Score
        {
            get => ScorePlayer.Score;
            set
            {
                if (Equals(Score, value))
                    return;

                ScorePlayer.Score = value;

                OnPropertyChanged(nameof(Score));
            }
        }
    }
}
