/*
 * Bindable entry for one resource, either built from a CreatingFileInfo or filled in property by
 * property. Each setter raises PropertyChanged only when the value really changes.
 */
using System.Windows.Media;

using Music.HttpClient2.Classroom;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    public class MyResource : NotificationObject
    {
        private string _id = string.Empty;

        private string _parentId = string.Empty;

        private string _name = string.Empty;

        /// <summary>
        /// Defaults to false, and the factory does not set it, so items from FromCreatingFileInfo
        /// report IsFile as false until it is assigned.
        /// </summary>
        private bool _isFile;

        private string _ext = string.Empty;

        private ImageSource _icon;

        /// <summary>
        /// Unlike the other text fields, _fileName starts as null, and the factory leaves it unset.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Copies FileId, Name and Ext only: ParentId stays empty, and Icon and FileName stay null.
        /// Each assignment goes through its setter, which raises PropertyChanged wherever the
        /// copied value differs from the default.
        /// </summary>
        public static MyResource FromCreatingFileInfo(CreatingFileInfo creatingFileInfo)
        {
            return new MyResource
            {
                Id = creatingFileInfo.FileId,
                Name = creatingFileInfo.Name,
                Ext = creatingFileInfo.Ext,
            };
        }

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

        public bool IsFile
        {
            get => _isFile;
            set
            {
                if (_isFile == value)
                {
                    return;
                }

                _isFile = value;
                OnPropertyChanged(nameof(IsFile));
            }
        }

        public string Ext
        {
            get => _ext;
            set
            {
                // Ext is stored exactly as given, with or without a dot, and compared
                // case-sensitively, so .MP3 replacing .mp3 notifies.
                if (string.Equals(_ext, value))
                {
                    return;
                }

                _ext = value;
                OnPropertyChanged(nameof(Ext));
            }
        }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                // Static Equals handles null on either side, so clearing an Icon that is already
                // null raises nothing.
                if (Equals(_icon, value))
                {
                    return;
                }

                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                if (string.Equals(_fileName, value))
                {
                    return;
                }

                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }
    }
}
