/*
 * Holds one log record's file name, timestamp and text. ToString renders the time in the current
 * culture's long time format, then CRLF, then the text.
 */
using System;

namespace Music.Logger2
{
    public class LogItem
    {
        public LogItem(string fileName, DateTime dateTime, string logText)
        {
            FileName = fileName;
            DateTime = dateTime;
            LogText = logText;
        }
        public string FileName { get; set; }
        public DateTime DateTime { get; set; }
        public string LogText { get; set; }

        public override string ToString()
        {
            return "LogTime:" + DateTime.ToLongTimeString() + "\r\n" + LogText;
        }
    }
}
