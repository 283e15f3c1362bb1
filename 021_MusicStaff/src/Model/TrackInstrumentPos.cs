/*
 * Bindable state for one track and its instrument. Every setter returns early when the new value
 * equals the stored one, so the NotificationObject base raises a change only on an actual change.
 * No setter validates or clamps its value.
 */
using System;
using System.Windows;
using WpfFrame;

namespace Music.Staff.Model
{
    public class TrackInstrumentPos : NotificationObject
    {
        private int _trackIndex;
        public int TrackIndex
        {
            get => _trackIndex;
            set
            {
                if (_trackIndex == value)
                {
                    return;
                }

                _trackIndex = value;
                OnPropertyChanged();
            }
        }

        private int _trackId;
        public int TrackId
        {
            get => _trackId;
            set
            {
                if (_trackId == value)
                {
                    return;
                }
                _trackId = value;
                OnPropertyChanged();
            }
        }

        private int _instrumentId;
        public int InstrumentId
        {
            get => _instrumentId;
            set
            {
                if (_instrumentId == value)
                {
                    return;
                }
                _instrumentId = value;
                OnPropertyChanged();
            }
        }

        private string _instrumentSource;
        public string InstrumentSource
        {
            get => _instrumentSource;
            set
            {
                // Compared ordinally, so a change in letter case alone still notifies, while null
                // replaced by null does not.
                if (string.Equals(_instrumentSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                _instrumentSource = value;
                OnPropertyChanged();
            }
        }

        private double _trackHeight;
        public double TrackHeight
        {
            get => _trackHeight;
            set
            {
                // Exact floating-point comparison: any difference, however small, raises a
                // notification.
                if (_trackHeight == value)
                {
                    return;
                }

                _trackHeight = value;
                OnPropertyChanged();
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                OnPropertyChanged();
            }
        }

        private Thickness _trackPadding;
        public Thickness TrackPadding
        {
            get => _trackPadding;
            set
            {
                // Thickness equality compares all four sides.
                if (_trackPadding == value)
                {
                    return;
                }

                _trackPadding = value;
                OnPropertyChanged();
            }
        }

        private double _vol;
        /// <summary>
        /// The getter rounds to a whole number using Math.Round's default to-even midpoint rule,
        /// e.g. 2.5 reads as 2 and 3.5 as 4. The setter compares and stores the unrounded value, so
        /// setting 50.2 then 50.4 raises two notifications although both read as 50.
        /// </summary>
        public double Volume
        {
            get => Math.Round(_vol, 0);
            set
            {
                if (_vol == value)
                {
                    return;
                }

                _vol = value;
                OnPropertyChanged();
            }
        }

        private int _oldPlayVolume;
        /// <summary>
        /// A plain int kept apart from Volume; nothing in this class links the two.
        /// </summary>
        public int OldPlayVolume
        {
            get => _oldPlayVolume;
            set
            {
                if (_oldPlayVolume == value)
                {
                    return;
                }

                _oldPlayVolume = value;
                OnPropertyChanged();
            }
        }
    }
}
