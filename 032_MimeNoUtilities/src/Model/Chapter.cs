/*
 * Describes one lesson within a grade and book, with change notifications for binding. The Name,
 * GradeName and BookName setters also raise GradeBookUnitName, so a view showing that joined label
 * updates when any part changes. Default hands out one lazily created shared instance. BaseDir and
 * SongName are plain public fields and raise no notifications.
 */
using System;
using System.Collections.Generic;

using Music.HttpClient2.Classroom;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 教案中的每一课
    /// </summary>
    [Serializable]
    public class Chapter : NotificationObject
    {
        /// <summary>
        /// Id and Name start as empty strings, while the grade and book fields start as null.
        /// </summary>
        private string _id = string.Empty;
        private string _name = string.Empty;
        private List<TeachType> _teachTypes;
        private string _gradeId;
        private string _gradeName;
        private string _bookId;
        private string _bookName;
        /// <summary>
        /// Backing field for Default; it is created on first access and then reused by every later
        /// read.
        /// </summary>
        private static Chapter _instance;

        /// <summary>
        /// These are fields rather than properties, so assigning them raises no change
        /// notification.
        /// </summary>
        public string BaseDir = string.Empty;
        public string SongName = string.Empty;

        public Chapter() { }

        /// <summary>
        /// Copies only Id and Name from the catalogue entry; grade, book and teach types stay
        /// unset.
        /// </summary>
        public Chapter(Catalogue catalogue)
        {
            this.Id = catalogue.Id;
            this.Name = catalogue.Name;
        }

        public string Id
        {
            get => this._id;
            set
            {
                if (string.Equals(this._id, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get => this._name;
            set
            {
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._name = value;
                // GradeBookUnitName is raised before Name, and both are raised only when the
                // ordinal check above finds a change.
                this.OnPropertyChanged("GradeBookUnitName");
                this.OnPropertyChanged("Name");
            }
        }

        public List<TeachType> TeachTypes
        {
            get => this._teachTypes;
            set
            {
                // Reference comparison: replacing the list notifies, but adding to the same List
                // raises nothing because List has no change events.
                if (Equals(this.TeachTypes, value))
                {
                    return;
                }

                this._teachTypes = value;
                this.OnPropertyChanged("TeachTypes");
            }
        }

        public string GradeId
        {
            get => this._gradeId;
            set
            {
                if (string.Equals(this._gradeId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._gradeId = value;
                this.OnPropertyChanged("GradeId");
            }
        }

        public string GradeName
        {
            get => this._gradeName;
            set
            {
                if (string.Equals(this._gradeName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._gradeName = value;
                this.OnPropertyChanged("GradeBookUnitName");
                this.OnPropertyChanged("GradeName");
            }
        }

        public string BookId
        {
            get => this._bookId;
            set
            {
                if (string.Equals(this._bookId, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._bookId = value;
                this.OnPropertyChanged("BookId");
            }
        }

        public string BookName
        {
            get => this._bookName;
            set
            {
                if (string.Equals(this._bookName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._bookName = value;
                this.OnPropertyChanged("GradeBookUnitName");
                this.OnPropertyChanged("BookName");
            }
        }

        /// <summary>
        /// Null parts become empty in the concatenation. For example, GradeName "G1", BookName null
        /// and Name "L2" give "G1  L2" with two spaces.
        /// </summary>
        public string GradeBookUnitName => this.GradeName + " " + this.BookName + " " + this.Name;

        /// <summary>
        /// Guards the first creation of the shared instance.
        /// </summary>
        private static readonly object LockSyncObj = new object();
        public static Chapter Default
        {
            get
            {
                // Fast path: once the instance exists, it is returned without taking the lock.
                if (_instance != null)
                {
                    return _instance;
                }

                lock (LockSyncObj)
                {
                    // Checked again inside the lock so that two threads racing past the first
                    // check create only one instance.
                    if (_instance == null)
                    {
                        _instance = new Chapter();
                    }
                }

                return _instance;
            }
        }
    }
}
