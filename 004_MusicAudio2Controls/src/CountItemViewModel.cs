/*
 * Holds one numbered cell of Counter: its display title and whether it has been counted. Each
 * setter raises a change notification only when the value really changes. Titles are compared
 * ordinally, so a difference in case alone counts as a change.
 */
namespace Music.Audio2.Controls
{
    using System;
    using WpfFrame;

    internal class CountItemViewModel : NotificationObject
    {
        private string title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private bool isCounted;

        /// <summary>
        /// 是否已计数
        /// </summary>
        public bool IsCounted
        {
            get => isCounted;
            set
            {
                if (isCounted == value) return;
                isCounted = value;
                OnPropertyChanged(nameof(IsCounted));
            }
        }
    }
}
