/*
 * Holds one teaching category of a chapter as a bindable object. It is filled from a Catalogue's
 * Id and Name, and each setter skips values that are equal by ordinal comparison before raising a
 * change notification. TeachForm has no field of its own: it is computed from Name every time it
 * is read.
 */
using System;

using Music.Common;
using Music.HttpClient2.Classroom;

using MimeNo.Utilities.Enum;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 章节下的教学类别(如:聆听、演唱),教学形式取自名称
    /// </summary>
    [Serializable]
    public class TeachType : NotificationObject
    {
        private string _id;
        private string _name = string.Empty;

        public TeachType() { }

        public TeachType(Catalogue catalogue)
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
                // TeachForm has no backing field, so a Name change must also announce TeachForm,
                // or bindings to it would keep showing the old form.
                this.OnPropertyChanged("TeachForm");
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 教学形式:名称即服务端目录名,按 <see cref="TeachForm"/> 的描述解析
        /// </summary>
        public TeachForm TeachForm => this.Name.GetValueFromDescription<TeachForm>();
    }
}
