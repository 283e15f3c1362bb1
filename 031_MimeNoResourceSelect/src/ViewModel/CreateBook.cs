/*
 * View model for one book of a grade, built from a Volume, that notifies bindings when its name or
 * unit list really changes.
 */
using System.Collections.Generic;
using System.Linq;

using Music.HttpClient2.Classroom;

using WpfFrame;

namespace MimeNo.ResourceSelect.ViewModel
{
    public class CreateBook : NotificationObject
    {
        private string _name;
        private List<string> _lstUnits;

        public static CreateBook FromVolume(Volume volume)
        {
            return new CreateBook
            {
                Name = volume.VolumeName,
                Units = volume.Units,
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

        public List<string> Units
        {
            get => _lstUnits;
            set
            {
                if (Equals(Units, value))
                {
                    return;
                }

                // Stores a new ascending copy, e.g. [U3, U1] becomes [U1, U3], so the caller's
                // list stays unsorted and later changes to it do not reach Units. Null stays null.
                _lstUnits = value?.OrderBy(t => t).ToList();
                OnPropertyChanged(nameof(Units));
            }
        }
    }
}
