/*
 * Exposes an audio player to WPF bindings along with pause, resume and stop commands that forward
 * to it. The constructor builds the three commands once. Each command calls the matching player
 * method, and it is enabled only when a player is set and that player's matching Can flag is true.
 * Each command is also registered against AudioPlayer and against its own flag.
 */
using Music.AudioBase;
using WpfFrame.Commands;

namespace Music.Audio2.Controls
{
    public class AudioPlayerViewModel : WpfFrame.NotificationObject
    {
        #region Private Data

        private IAudioPlayer audioPlayer;
        private DelegateCommand pauseCommand;
        private DelegateCommand resumeCommand;
        private DelegateCommand stopCommand;

        #endregion
        #region Constructor

        public AudioPlayerViewModel()
        {
            // Builds the commands during construction, so bindings never read a null command, even
            // before any player is assigned.
            IniAudioPlayerCommands();
        }

        #endregion


        #region Public  Public

        public IAudioPlayer AudioPlayer { get => audioPlayer;
            set
            {
                // Equals(object, object) accepts null on either side, so assigning the same
                // instance again, or null again, raises no change notification.
                if (Equals(audioPlayer, value)) return;
                audioPlayer = value;
                OnPropertyChanged(nameof(AudioPlayer));
            }
        }

        public DelegateCommand PauseCommand
        {
            get => pauseCommand;
            protected set
            {
                if (Equals(pauseCommand, value)) return;
                pauseCommand = value;
                OnPropertyChanged(nameof(PauseCommand));
            }
        }

        public DelegateCommand ResumeCommand
        {
            get => resumeCommand;
            protected set
            {
                if (Equals(resumeCommand, value)) return;
                resumeCommand = value;
                OnPropertyChanged(nameof(ResumeCommand));
            }
        }
        public DelegateCommand StopCommand
        {
            get => stopCommand;
            protected set
            {
                if (Equals(stopCommand, value)) return;
                stopCommand = value;
                OnPropertyChanged(nameof(StopCommand));
            }
        }

        #endregion

        #region private  private

        private void IniAudioPlayerCommands()
        {
            // The null check in the predicate runs before CanPause is read. The ?. in the action
            // turns execution into a no-op if the player has been cleared after the check.
            PauseCommand = new DelegateCommand(
                () => AudioPlayer?.Pause(),
                () => AudioPlayer != null && AudioPlayer.CanPause
                )
        .ObservesProperty(() => AudioPlayer)
        .ObservesProperty(() => AudioPlayer.CanPause)
        ;

            ResumeCommand = new DelegateCommand(
                () => AudioPlayer?.Resume(),
                () => AudioPlayer != null && AudioPlayer.CanResume
                )
        .ObservesProperty(() => AudioPlayer)
        .ObservesProperty(() => AudioPlayer.CanResume)
        ;


            StopCommand = new DelegateCommand(
                () => AudioPlayer?.Stop(),
                () => AudioPlayer != null && AudioPlayer.CanStop
                )
        .ObservesProperty(() => AudioPlayer)
        .ObservesProperty(() => AudioPlayer.CanStop)
        ;
        }


        #endregion
    }
}
