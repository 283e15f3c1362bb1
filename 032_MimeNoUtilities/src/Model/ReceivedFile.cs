/*
 * Wraps a server reply about one teaching file: a code, a message and, under the JSON key data, a
 * TeachFile. It follows the same pattern as ReceiveGrades, with setters that notify only on
 * change.
 */
using Music.HttpClient2.Classroom;

using Newtonsoft.Json;

using System;

using WpfFrame;

namespace MimeNo.Utilities.Model
{
    public class ReceivedFile : NotificationObject
    {
        /// <summary>
        /// Unlike ReceiveGrades, Code and Msg have no initializer and stay null until they are set.
        /// </summary>
        private string _code;  //200为成功
        private string _msg;  //非200的异常消息
        private TeachFile _fileInfo;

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
        public TeachFile FileInfo
        {
            get => this._fileInfo;
            set
            {
                // Reference comparison, so assigning the same TeachFile object again raises
                // nothing.
                if (Equals(this.FileInfo, value))
                {
                    return;
                }
                this._fileInfo = value;
                this.OnPropertyChanged("FileInfo");
            }
        }
    }
}
