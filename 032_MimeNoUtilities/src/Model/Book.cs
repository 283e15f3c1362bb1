/*
 * Holds one textbook volume for display: an id, a name and its chapters. Each setter raises a
 * property-change notification only when the value really changes, so bound views refresh. It can
 * be built empty or from a Catalogue, which copies only Id and Name and leaves LstChapters null
 * until assigned.
 */
using System;
using System.Collections.ObjectModel;

using Music.HttpClient2.Classroom;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 展示的教材册（如：必修一）
    /// </summary>
    [Serializable]
    public class Book : NotificationObject
    {
        private string _id;
        private string _name = string.Empty;
        private ObservableCollection<Chapter> _lstChapters;

        public Book() { }

        public Book(Catalogue catalogue)
        {
            this.Id = catalogue.Id;
            this.Name = catalogue.Name;
        }

        public string Id
        {
            get => this._id;
            set
            {
                // Ordinal comparison means a value that differs only in letter case still counts
                // as a change and notifies.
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
                this.OnPropertyChanged("Name");
            }
        }

        public ObservableCollection<Chapter> LstChapters
        {
            get => this._lstChapters;
            set
            {
                // Compares collection references, so only replacing the collection notifies; edits
                // inside it rely on the ObservableCollection's own events.
                if (Equals(this.LstChapters, value))
                {
                    return;
                }
                this._lstChapters = value;
                this.OnPropertyChanged("LstChapters");
            }
        }
    }
}
