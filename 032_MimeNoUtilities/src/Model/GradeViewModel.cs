/*
 * Represents a school grade shown to the user: an id, a name and the books under it, with change
 * notifications for binding. It can be created empty, with only a name, or from a Grade, whose
 * CatalogueId becomes Id. Newtonsoft.Json maps Id to the JSON key catalogueId, so deserialized
 * grade data fills it under that name.
 */
using System;
using System.Collections.ObjectModel;

using Music.HttpClient2.Classroom;

using Newtonsoft.Json;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 展示的年级（如：初中一年级）
    /// </summary>
    [Serializable]
    public class GradeViewModel : NotificationObject
    {
        private string _id;
        private string _name = string.Empty;
        private ObservableCollection<Book> _books;

        public GradeViewModel() { }

        /// <summary>
        /// Sets only the name; Id and Books stay null.
        /// </summary>
        public GradeViewModel(string name)
        {
            this.Name = name;
        }

        public GradeViewModel(Grade grade)
        {
            // Books are not taken from the Grade, so the collection stays null until it is
            // assigned.
            this.Id = grade.CatalogueId;
            this.Name = grade.Name;
        }

        [JsonProperty("catalogueId")]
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
                this.OnPropertyChanged("Name");
            }
        }

        public ObservableCollection<Book> Books
        {
            get => this._books;
            set
            {
                // Reference comparison, so only replacing the collection raises Books.
                if (Equals(this.Books, value))
                {
                    return;
                }
                this._books = value;
                this.OnPropertyChanged("Books");
            }
        }
    }
}
