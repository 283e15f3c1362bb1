/*
 * Bindable record for one selectable source item. Each setter raises PropertyChanged only when the
 * stored value actually differs, so assigning the same value again leaves bindings quiet.
 */
using MimeNo.Utilities.Enum;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    public class FileSource : NotificationObject
    {
        /// <summary>
        /// The text fields start as empty strings. _iconPath is the exception and stays null until
        /// it is set.
        /// </summary>
        private string _title = string.Empty;

        private SourceType _sourceType;

        private string _path = string.Empty;

        private string _description = string.Empty;

        private string _iconPath;

        /// <summary>
        /// Nullable, which gives three states: true, false and null. It starts at false, not null.
        /// </summary>
        private bool? _isChecked = false;
        
        private bool _isNetSource;

        public string Title
        {
            get => _title;
            set
            {
                // string.Equals is ordinal and case-sensitive, so changing Title from abc to ABC
                // still notifies. Null compared with null counts as equal.
                if (string.Equals(_title, value))
                {
                    return;
                }

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public SourceType SourceType
        {
            get => _sourceType;
            set
            {
                if (_sourceType == value)
                {
                    return;
                }

                _sourceType = value;
                OnPropertyChanged(nameof(SourceType));
            }
        }

        public string Path
        {
            get => _path;
            set
            {
                // Path is stored exactly as given, with no normalising. The same path in different
                // casing therefore counts as a change and notifies again.
                if (string.Equals(_path, value))
                {
                    return;
                }

                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value))
                {
                    return;
                }

                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string IconPath
        {
            get => _iconPath;
            set
            {
                if (string.Equals(_iconPath, value))
                {
                    return;
                }

                _iconPath = value;
                OnPropertyChanged(nameof(IconPath));
            }
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // Static Equals boxes both nullable values, so null to null is no change, while
                // null to false notifies.
                if (Equals(IsChecked, value))
                {
                    return;
                }

                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsNetSource
        {
            get => _isNetSource;
            set
            {
                if (_isNetSource == value)
                {
                    return;
                }

                _isNetSource = value;
                OnPropertyChanged(nameof(IsNetSource));
            }
        }
    }
}
