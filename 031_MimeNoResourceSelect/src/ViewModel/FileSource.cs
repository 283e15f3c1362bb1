using MimeNo.Utilities.Enum;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    /// <summary>
    /// One local or online file source shown in the picker, with a tri-state check mark.
    /// </summary>
    public class FileSource : NotificationObject
    {
        private string dq = string.Empty;

        private SourceType dr;

        private string ds = string.Empty;

        private string dt = string.Empty;

        private string du;

        /// <summary>
        /// Starts unchecked rather than null, so a bound check box begins cleared instead of
        /// indeterminate.
        /// </summary>
        private bool? dv = false;
        
        private bool dw;

        public string Title
        {
            get => dq;
            set
            {
                if (string.Equals(dq, value))
                {
                    return;
                }

                dq = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public SourceType SourceType
        {
            get => dr;
            set
            {
                if (dr == value)
                {
                    return;
                }

                dr = value;
                OnPropertyChanged(nameof(SourceType));
            }
        }

        public string Path
        {
            get => ds;
            set
            {
                if (string.Equals(ds, value))
                {
                    return;
                }

                ds = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        public string Description
        {
            get => dt;
            set
            {
                if (string.Equals(dt, value))
                {
                    return;
                }

                dt = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string IconPath
        {
            get => du;
            set
            {
                if (string.Equals(du, value))
                {
                    return;
                }

                du = value;
                OnPropertyChanged(nameof(IconPath));
            }
        }

        public bool? IsChecked
        {
            get => dv;
            set
            {
                // Equals on boxed bool? values treats two nulls as equal, so setting null twice
                // raises only one notification.
                if (Equals(IsChecked, value))
                {
                    return;
                }

                dv = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// Set this to mark Path as an online location rather than a file on this machine.
        /// </summary>
        public bool IsNetSource
        {
            get => dw;
            set
            {
                if (dw == value)
                {
                    return;
                }

                dw = value;
                OnPropertyChanged(nameof(IsNetSource));
            }
        }
    }
}
