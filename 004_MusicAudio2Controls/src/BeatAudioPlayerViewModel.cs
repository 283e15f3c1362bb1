/*
 * Wraps the inherited beat-and-audio player for WPF binding. A command runs the asynchronous play
 * method, and a nested audio player view model is kept pointing at whatever player the base class
 * currently holds.
 */
using WpfFrame;
using WpfFrame.Commands;
using Music.AudioBase;

namespace Music.Audio2.Controls
{
    public class BeatAudioPlayerViewModel : BeatAudioPlayer
    {
        DelegateCommand _PlayBeatAndAudioAsyncCommand;
        public DelegateCommand PlayBeatAndAudioAsyncCommand
        {
            get => _PlayBeatAndAudioAsyncCommand;
            protected set
            {
                if (Equals(_PlayBeatAndAudioAsyncCommand, value)) return;
                _PlayBeatAndAudioAsyncCommand = value;
                OnPropertyChanged(nameof(PlayBeatAndAudioAsyncCommand));
            }
        }

        AudioPlayerViewModel _AudioPlayerViewModel = new AudioPlayerViewModel();
        public AudioPlayerViewModel AudioPlayerViewModel
        {
            get => _AudioPlayerViewModel;
            private set
            {
                if (Equals(_AudioPlayerViewModel, value)) return;
                _AudioPlayerViewModel = value;
                OnPropertyChanged(nameof(AudioPlayerViewModel));
            }
        }

        public BeatAudioPlayerViewModel()
        {
            // The command is enabled only while a player is set, that player reports CanPlay, and
            // no preparation is under way. The observed properties make the command re-query this
            // condition whenever any of them changes.
            PlayBeatAndAudioAsyncCommand = new DelegateCommand(async () => await PlayBeatAndAudioAsync(),
                () => AudioPlayer != null && AudioPlayer.CanPlay && !IsPreparing)
                .ObservesProperty(() => AudioPlayer).ObservesProperty(() => AudioPlayer.CanPlay).ObservesProperty(() => IsPreparing);
        }

        protected override void OnAudioPlayerChanged(IAudioPlayer oldAudioPlayer, IAudioPlayer newAudioPlayer)
        {
            // Base handling runs first, then the nested view model is switched to the new player
            // so its bindings follow the same instance.
            base.OnAudioPlayerChanged(oldAudioPlayer, newAudioPlayer);
            AudioPlayerViewModel.AudioPlayer = newAudioPlayer;
        }
    }
}
