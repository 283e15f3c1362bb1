/*
 * Builds the choices for a key-signature change dialog. Given the current key signature number, it
 * looks up that key's tone value and takes the two tone values on each side. It maps each of the
 * five back to a key and exposes them as KeySigs for binding. The two buttons only invoke the
 * OkAction and CancelAction callbacks the caller assigns, so closing the dialog and reading the
 * choice are left to that caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseExtensions;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Model;
using MimeNo.ClassTools.Model;

namespace MimeNo.ClassTools
{
    /// <summary>
    /// KeySigChange.xaml 的交互逻辑
    /// </summary>
    public partial class KeySigChange : INotifyPropertyChanged
    {
        private int curKeySig;

        public int CurKeySig
        {
            get => curKeySig;
            set
            {
                if (curKeySig == value) return;
                curKeySig = value;
                OnPropertyChanged(nameof(CurKeySig));
            }
        }

        private ObservableCollection<KeyValueObject> keySigs;

        public ObservableCollection<KeyValueObject> KeySigs
        {
            get => keySigs;
            set
            {
                // Equals on two collections compares references here, so assigning a new
                // collection that holds the same items still replaces the field and notifies.
                if (Equals(KeySigs, value)) return;
                keySigs = value;
                OnPropertyChanged(nameof(KeySigs));
            }
        }

        private int originKeySig;

        public int OriginKeySig
        {
            get => originKeySig;
            set
            {
                if (originKeySig == value) return;
                originKeySig = value;
                OnPropertyChanged(nameof(OriginKeySig));
            }
        }

        /// <summary>
        /// The properties are filled before DataContext is set, so bindings first resolve against
        /// the finished list rather than an empty one.
        /// </summary>
        public KeySigChange(int keySig)
        {
            InitializeComponent();
            OriginKeySig = keySig;
            CurKeySig = keySig;
            KeySigs = GetKeySigs(keySig);
            DataContext = this;
        }

        private Action okAction;

        public Action OkAction
        {
            get => okAction;
            set
            {
                if (Equals(okAction, value)) return;
                okAction = value;
                OnPropertyChanged(nameof(OkAction));
            }
        }

        private Action cancelAction;

        public Action CancelAction
        {
            get => cancelAction;
            set
            {
                if (Equals(cancelAction, value)) return;
                cancelAction = value;
                OnPropertyChanged(nameof(CancelAction));
            }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // With no callback assigned, the click does nothing.
            OkAction?.Invoke();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            CancelAction?.Invoke();
        }

        private static ObservableCollection<KeyValueObject> GetKeySigs(int keySig)
        {
            // If no entry matches keySig, FirstOrDefault yields 0 and the list is built around
            // tone 0.
            var cur = ToneModeExt.KeyNoteToneChange.Where(t => (int)t.Key == keySig).Select(t => t.Value).FirstOrDefault();
            var monoTones = new List<int>();
            // Neighbours wrap inside 0..12 by adding or subtracting 13: for cur = 0 the list is
            // 11, 12, 0, 1, 2, and for cur = 12 it is 10, 11, 12, 0, 1.
            monoTones.Add(cur - 2 < 0 ? cur - 2 + 13 : cur - 2);
            monoTones.Add(cur - 1 < 0 ? cur - 1 + 13 : cur - 1);
            monoTones.Add(cur);
            monoTones.Add(cur + 1 > 12 ? cur + 1 - 13 : cur + 1);
            monoTones.Add(cur + 2 > 12 ? cur + 2 - 13 : cur + 2);

            var keyValueObjects = new ObservableCollection<KeyValueObject>();

            foreach (var t in monoTones)
            {
                var key = (KeySigType)keySig;
                // The test compares wrapped tone numbers, not list positions: for cur = 0, tones
                // 11 and 12 count as greater than cur and take the else-if branch.
                if (t < cur)
                {
                    // When several keys share a tone value, lower tones pick the last matching
                    // entry and higher tones the first; with no match the result is the default
                    // KeySigType.
                    key = ToneModeExt.KeyNoteToneChange.LastOrDefault(t1 => t1.Value == t).Key;
                }
                else if (t > cur)
                {
                    key = ToneModeExt.KeyNoteToneChange.FirstOrDefault(t1 => t1.Value == t).Key;
                }
                else
                {
                    key = (KeySigType)keySig;
                }

                // Only the current key starts checked. The choice is read from
                // IsChecked on the items, and CurKeySig is never changed after construction.
                var keyValue = new KeyValueObject()
                {
                    Key = (int)key,
                    Value = key.GetDescription(),
                    IsChecked = t == cur
                };
                keyValueObjects.Add(keyValue);
            }

            return keyValueObjects;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter calls this after the field is updated, so handlers read the new value.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
