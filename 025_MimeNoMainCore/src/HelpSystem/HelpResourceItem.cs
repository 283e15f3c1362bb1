/*
 * A downloadable help slide that extends the file downloader with an index, a title and a derived
 * IsBusy flag, and that reports its file extension from the original file name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Music.Async;
using MimeNo.Utilities.Common;

namespace MimeNo.MainCore.HelpSystem
{
    public class HelpResourceItem : FileAsyncDownloader
    {
        public HelpResourceItem()
        {
            // IsBusy is computed and has no setter to raise its own notification, so each
            // UpdatingStatus change is relayed as an IsBusy change too.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(UpdatingStatus)) OnPropertyChanged(nameof(IsBusy));
            };
        }

        /// <summary>
        /// True while the slide downloads; the help list shows its updating note then.
        /// </summary>
        public bool IsBusy => UpdatingStatus == UpdatingStatus.Downloading;

        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index == value) return;
                _Index = value;
                OnPropertyChanged();
            }
        }
        public string Title
        {
            get { return _Title; }
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                OnPropertyChanged();
            }
        }
        private int _Index;
        private string _Title;

        protected override string GetCurFileExtensionName()
        {
            if (string.IsNullOrWhiteSpace(OriginName)) return string.Empty;
            if (!Path.HasExtension(OriginName)) return string.Empty;
            // Gives the extension in lowercase without its dot, so "Intro.PDF" gives "pdf". A
            // blank name, or a name with no extension, gives an empty string.
            return Path.GetExtension(OriginName).TrimStart('.').ToLower();
        }
    }
}
