/*
 * Hosts a KeySigSelector and passes its key signature through KeySig, with OK and Cancel commands
 * that call whichever callback is assigned at the time of the click.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WpfFrame.Commands;

namespace MimeNo.ClassTools
{
    /// <summary>
    /// KeySigChange2.xaml 的交互逻辑
    /// </summary>
    public partial class KeySigChange2 : INotifyPropertyChanged
    {
        public KeySigChange2()
        {
            // The commands are created before InitializeComponent because they are get-only and
            // raise no change notice, so any binding read while the XAML loads finds them already
            // set.
            OkDelegateCommand = new DelegateCommand(() => { OkAction?.Invoke(); });
            CancelDelegateCommand = new DelegateCommand(() => { CancelAction?.Invoke(); });

            InitializeComponent();
        }

        public int KeySig
        {
            // There is no field of its own, so a choice made on the selector's buttons is read
            // here, but this class raises KeySig only from its own setter.
            get => KeySigSelector.KeySig;
            set
            {
                if (KeySig == value) return;

                KeySigSelector.KeySig = value;

                OnPropertyChanged();
            }
        }

        public DelegateCommand OkDelegateCommand { get; }

        private Action okAction;

        public Action OkAction
        {
            get => okAction;
            set
            {
                if (Equals(okAction, value)) return;
                okAction = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand CancelDelegateCommand { get; }

        private Action cancelAction;

        public Action CancelAction
        {
            get => cancelAction;
            set
            {
                if (Equals(cancelAction, value)) return;
                cancelAction = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
