/*
 * Grade view model built from CreatingBasicInfo: each volume is mapped through
 * CreateBook.FromVolume, and the books are kept sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Music.HttpClient2.Classroom;

using MimeNo.Utilities.Common;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    public class CreateGrade : NotificationObject
    {
        private string _name;
        private List<CreateBook> _lstBooks;

        /// <summary>
        /// Volumes must not be null, since Select throws on a null source. Each book's units are
        /// sorted by CreateBook itself.
        /// </summary>
        public static CreateGrade FromCreatingBasicInfo(CreatingBasicInfo creatingBasicInfo)
        {
            return new CreateGrade
            {
                Name = creatingBasicInfo.Grade,
                Books = creatingBasicInfo.Volumes.Select(CreateBook.FromVolume).ToList(),
            };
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

        public List<CreateBook> Books
        {
            get => _lstBooks;
            set
            {
                if (Equals(Books, value))
                {
                    return;
                }

                // Keeps a new copy ordered by book Name, e.g. Vol B, Vol A becomes Vol A, Vol B.
                // The default string comparer sorts a null Name first.
                _lstBooks = value?.OrderBy(t => t.Name).ToList();
                OnPropertyChanged(nameof(Books));
            }
        }
    }
}
