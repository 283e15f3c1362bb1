using System.Windows.Media;

using Music.HttpClient2.Classroom;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    /// <summary>
    /// One of the user's own files or folders; IsFile tells the two apart.
    /// </summary>
    public class MyResource : NotificationObject
    {
        private string ea = string.Empty;

        private string eb = string.Empty;

        private string ec = string.Empty;

        private bool ed;

        private string ee = string.Empty;

        private ImageSource ef;

        /// <summary>
        /// FileName alone starts as null, while the other strings start empty.
        /// </summary>
        private string eg;

        /// <summary>
        /// Only Id, Name and Ext are filled; ParentId, IsFile, Icon and FileName keep their
        /// defaults.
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
            get => ea;
            set
            {
                if (string.Equals(ea, value))
                {
                    return;
                }

                ea = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string ParentId
        {
            get => eb;
            set
            {
                if (string.Equals(eb, value))
                {
                    return;
                }

                eb = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        public string Name
        {
            get => ec;
            set
            {
                if (string.Equals(ec, value))
                {
                    return;
                }

                ec = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsFile
        {
            get => ed;
            set
            {
                if (ed == value)
                {
                    return;
                }

                ed = value;
                OnPropertyChanged(nameof(IsFile));
            }
        }

        public string Ext
        {
            get => ee;
            set
            {
                if (string.Equals(ee, value))
                {
                    return;
                }

                ee = value;
                OnPropertyChanged(nameof(Ext));
            }
        }

        public ImageSource Icon
        {
            get => ef;
            set
            {
                // Object.Equals falls back to reference equality unless the ImageSource type
                // overrides it.
                if (Equals(ef, value))
                {
                    return;
                }

                ef = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public string FileName
        {
            get => eg;
            set
            {
                if (string.Equals(eg, value))
                {
                    return;
                }

                eg = value;
                OnPropertyChanged(nameof(FileName));
            }
        }
    }
}
