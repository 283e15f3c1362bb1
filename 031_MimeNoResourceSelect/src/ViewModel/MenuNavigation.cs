using System;
using System.Windows.Media;

using MimeNo.Utilities.Enum;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    /// <summary>
    /// Marked serializable, though Icon holds an ImageSource, which is a WPF object.
    /// </summary>
    [Serializable]
    public class MenuNavigation : NotificationObject
    {
        /// <summary>
        /// Id, ParentId and Name start empty rather than null, so comparisons and bindings see a
        /// string from the start.
        /// </summary>
        private string dx = string.Empty;

        private string dy = string.Empty;

        private string dz = string.Empty;

        private ImageSource _strIcon;

        public string Id
        {
            get => dx;
            set
            {
                if (string.Equals(dx, value))
                {
                    return;
                }

                dx = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string ParentId
        {
            get => dy;
            set
            {
                if (string.Equals(dy, value))
                {
                    return;
                }

                dy = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        public string Name
        {
            get => dz;
            set
            {
                if (string.Equals(dz, value))
                {
                    return;
                }

                dz = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public ImageSource Icon
        {
            get => _strIcon;
            set
            {
                // Reference inequality: assigning another ImageSource instance with the same
                // picture still notifies.
                if (_strIcon != value)
                {
                    _strIcon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }
    }
}
