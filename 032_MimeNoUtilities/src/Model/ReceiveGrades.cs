/*
 * Wraps a server reply: a code, a message and, under the JSON key data, the teacher's data as a
 * TeacherViewModel. Per the field comments, code 200 means success and Msg carries the error text
 * otherwise. Each setter notifies only on an ordinal or reference change.
 */
using Newtonsoft.Json;

using System;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    public class ReceiveGrades : NotificationObject
    {
        /// <summary>
        /// Code and Msg start as empty strings rather than null, so reading them on a fresh
        /// instance never yields null.
        /// </summary>
        private string _code = string.Empty;           //200为成功
        private string _msg = string.Empty;              //非200的异常消息
        private TeacherViewModel _teacherViewModel;

        public string Code
        {
            get => this._code;
            set
            {
                if (string.Equals(this._code, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._code = value;
                this.OnPropertyChanged("Code");
            }
        }

        public string Msg
        {
            get => this._msg;
            set
            {
                if (string.Equals(this._msg, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._msg = value;
                this.OnPropertyChanged("Msg");
            }
        }

        [JsonProperty("data")]
        public TeacherViewModel TeacherViewModel
        {
            get => this._teacherViewModel;
            set
            {
                if (Equals(this.TeacherViewModel, value))
                {
                    return;
                }
                this._teacherViewModel = value;
                this.OnPropertyChanged("TeacherViewModel");
            }
        }
    }
}
