/*
 * Serializable bindable node for a navigation menu, linked to its parent through ParentId and
 * carrying a display name and an icon. Each setter notifies only on a real change.
 */
using System;
using System.Windows.Media;

using MimeNo.Utilities.Enum;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    [Serializable]
    public class MenuNavigation : NotificationObject
    {
        private string _id = string.Empty;

        /// <summary>
        /// Starts as an empty string. A node links to its parent only through this text and holds
        /// no object reference to it.
        /// </summary>
        private string _parentId = string.Empty;

        private string _name = string.Empty;

        private ImageSource _icon;

        public string Id
        {
            get => _id;
            set
            {
                if (string.Equals(_id, value))
                {
                    return;
                }

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string ParentId
        {
            get => _parentId;
            set
            {
                if (string.Equals(_parentId, value))
                {
                    return;
                }

                _parentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                // The != operator compares ImageSource references, so a new instance of the same
                // picture still notifies, while null to null does not.
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }
    }
}
