/*
 * Turns a Teacher from the classroom client into a bindable model: the AES key, the membership
 * level, and one GradeViewModel per teacher grade. JsonProperty attributes name the JSON keys
 * aesKey, grades and membershipLevel for Newtonsoft.Json. Each setter notifies only when the value
 * changes by ordinal or reference comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Music.HttpClient2.Classroom;

using Newtonsoft.Json;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    [Serializable]
    public class TeacherViewModel : NotificationObject
    {
        private string _aesKey; //AES秘钥
        private List<GradeViewModel> _grades; //教师教案
        private string _membershipLevel;

        public TeacherViewModel(Teacher teacher)
        {
            this.Aes = teacher.AesKey;
            // Each Grade becomes a GradeViewModel carrying only its CatalogueId and Name. ToList
            // builds a new list, so later changes to teacher.Grades do not reach this model. A
            // null teacher.Grades makes Select throw.
            this.Grades = teacher.Grades.Select(v => new GradeViewModel(v)).ToList();
            this.MembershipLevel = teacher.MembershipLevel;
        }

        [JsonProperty("aesKey")]
        public string Aes
        {
            get => this._aesKey;
            set
            {
                if (string.Equals(this._aesKey, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._aesKey = value;
                this.OnPropertyChanged("Aes");
            }
        }

        [JsonProperty(PropertyName = "grades")]
        public List<GradeViewModel> Grades
        {
            get => this._grades;
            set
            {
                // Reference comparison; List raises no events, so in-place edits to Grades go
                // unannounced.
                if (Equals(this.Grades, value))
                {
                    return;
                }

                this._grades = value;
                this.OnPropertyChanged("Grades");
            }
        }

        [JsonProperty("membershipLevel")]
        public string MembershipLevel
        {
            get => this._membershipLevel;
            set
            {
                if (string.Equals(this._membershipLevel, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._membershipLevel = value;
                this.OnPropertyChanged("MembershipLevel");
            }
        }
    }
}
