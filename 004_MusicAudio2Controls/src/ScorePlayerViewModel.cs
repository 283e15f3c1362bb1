/*
 * Exposes an IScorePlayer's bar-loop range to WPF bindings and commands. The constructor builds
 * the two loop commands, which pass a nullable bar id to the current player. After each call, both
 * loop-bound notifications are raised. LoopStartBarId and LoopEndBarId keep no state of their own:
 * they read from and write to the current player, and report -1 when there is none. Swapping the
 * player re-raises both loop properties, so bound views pick up the new player's range.
 */
using System.ComponentModel.Design;
using WpfFrame;
using WpfFrame.Commands;

namespace Music.Audio2.Controls
{
    public class ScorePlayerViewModel : NotificationObject
    {

        private IScorePlayer _scorePlayer;
        public IScorePlayer ScorePlayer
        {
            get => _scorePlayer;
            set
            {
                // An identical player is skipped so bindings get no redundant notifications.
                if (Equals(_scorePlayer, value))
                {
                    return;
                }

                _scorePlayer = value;
                OnPropertyChanged(nameof(LoopStartBarId));
                OnPropertyChanged(nameof(LoopEndBarId));

                OnPropertyChanged(nameof(ScorePlayer));
            }
        }


        private DelegateCommand<int?> _setLoopStartByBarCommand;
        public DelegateCommand<int?> SetLoopStartByBarCommand
        {
            get => _setLoopStartByBarCommand;
            private set
            {
                if (Equals(SetLoopStartByBarCommand, value))
                {
                    return;
                }

                _setLoopStartByBarCommand = value;
                OnPropertyChanged(nameof(SetLoopStartByBarCommand));
            }
        }

        private DelegateCommand<int?> _setLoopEndByBarCommand;
        public DelegateCommand<int?> SetLoopEndByBarCommand
        {
            get => _setLoopEndByBarCommand;
            private set
            {
                if (Equals(SetLoopEndByBarCommand, value))
                {
                    return;
                }

                _setLoopEndByBarCommand = value;
                OnPropertyChanged(nameof(SetLoopEndByBarCommand));
            }
        }


        public ScorePlayerViewModel()
        {
            IniBarLoopScorePlayerCommands();
        }
        private void IniBarLoopScorePlayerCommands()
        {
            // The execute delegates dereference ScorePlayer without checking it; only the
            // can-execute predicate, which is false while ScorePlayer is null, guards them.
            this.SetLoopStartByBarCommand = new DelegateCommand<int?>(
                (barId) =>
                {
                    ScorePlayer.SetLoopStartByBar(barId);
                    OnPropertyChanged(nameof(LoopStartBarId));
                    OnPropertyChanged(nameof(LoopEndBarId));
                },
                (barId) => ScorePlayer != null
                ).ObservesProperty(() => ScorePlayer);

            this.SetLoopEndByBarCommand = new DelegateCommand<int?>(
                (barId) =>
                {
                    ScorePlayer.SetLoopEndByBar(barId);
                    OnPropertyChanged(nameof(LoopStartBarId));
                    OnPropertyChanged(nameof(LoopEndBarId));
                },
                (barId) => ScorePlayer != null
                ).ObservesProperty(() => ScorePlayer);
        }


        public int LoopStartBarId
        {
            get => ScorePlayer == null ? -1 : ScorePlayer.LoopStartBarId;
            set
            {
                // With no player the getter gives -1, so setting -1 returns here. Any other value,
                // such as 5, is dropped but still raises a notification, so a bound view rereads
                // -1.
                if (LoopStartBarId == value) { return; }
                if (ScorePlayer != null) { ScorePlayer.LoopStartBarId = value; }
                OnPropertyChanged(nameof(LoopStartBarId));
            }
        }

        public int LoopEndBarId
        {
            get => ScorePlayer == null ? -1 : ScorePlayer.LoopEndBarId;
            set
            {
                // The same rule as the start bound applies: with no player the value is discarded,
                // and bindings reread -1.
                if (LoopEndBarId == value) { return; }
                if (ScorePlayer != null) { ScorePlayer.LoopEndBarId = value; }
                OnPropertyChanged(nameof(LoopEndBarId));
            }
        }
    }
}
