/*
 * Keeps one key signature as an integer from -7 to 7, negative for flats and positive for sharps,
 * and shows it as fifteen bool flags, one per major key, for a group of buttons. Setting a flag
 * true writes its number to KeySig. The KeySig setter then raises change notices for every flag
 * and for KeySig, so the button that lost the selection unchecks and the one that gained it
 * checks.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace MimeNo.ClassTools
{
    /// <summary>
    /// KeySigSelector.xaml 的交互逻辑
    /// </summary>
    public partial class KeySigSelector : INotifyPropertyChanged
    {
        public KeySigSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts at 0, so IsCMajor is the only flag true before anything is set.
        /// </summary>
        private int keySig;

        /// <summary>
        /// Values outside -7 to 7 are stored as given, and then none of the flags is true.
        /// </summary>
        public int KeySig
        {
            get => keySig;
            set
            {
                // Without this guard, writing the same value again would raise all sixteen notices
                // again.
                if (keySig == value) return;
                keySig = value;

                // Any change clears one flag and sets another, so all fifteen flags are raised,
                // not just the two that moved. The last call raises KeySig itself.
                OnPropertyChanged(nameof(IsCFlatMajor));
                OnPropertyChanged(nameof(IsGFlatMajor));
                OnPropertyChanged(nameof(IsDFlatMajor));
                OnPropertyChanged(nameof(IsAFlatMajor));
                OnPropertyChanged(nameof(IsEFlatMajor));
                OnPropertyChanged(nameof(IsBFlatMajor));
                OnPropertyChanged(nameof(IsFMajor));
                OnPropertyChanged(nameof(IsCMajor));
                OnPropertyChanged(nameof(IsGMajor));
                OnPropertyChanged(nameof(IsDMajor));
                OnPropertyChanged(nameof(IsAMajor));
                OnPropertyChanged(nameof(IsEMajor));
                OnPropertyChanged(nameof(IsBMajor));
                OnPropertyChanged(nameof(IsFSharpMajor));
                OnPropertyChanged(nameof(IsCSharpMajor));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each flag is true only for its one KeySig value. It is bound two-way to the matching
        /// button in KeySigSelector.xaml.
        /// </summary>
        public bool IsCFlatMajor
        {
            get => KeySig == -7;
            set
            {
                // A false write, such as the radio group unchecking this button, either finds the
                // flag already false or sets KeySig to the value it already holds, which returns
                // early. So only a true write moves the selection. The same holds for every flag
                // below.
                if (IsCFlatMajor == value) return;
                // With KeySig at 0, a true write here sets KeySig to -7, whose setter raises all
                // flags, so IsCMajor now reads false and IsCFlatMajor true.
                KeySig = -7;
                // This repeats a notice the KeySig setter has already raised, so handlers get two
                // IsCFlatMajor notices for one click.
                OnPropertyChanged();
            }
        }

        public bool IsGFlatMajor
        {
            get => KeySig == -6;
            set
            {
                if (IsGFlatMajor == value) return;
                // Same pattern as above: a true write sets KeySig to -6 and clears whichever flag
                // was set before.
                KeySig = -6;
                OnPropertyChanged();
            }
        }

        public bool IsDFlatMajor
        {
            get => KeySig == -5;
            set
            {
                if (IsDFlatMajor == value) return;
                KeySig = -5;
                OnPropertyChanged();
            }
        }

        public bool IsAFlatMajor
        {
            get => KeySig == -4;
            set
            {
                if (IsAFlatMajor == value) return;
                KeySig = -4;
                OnPropertyChanged();
            }
        }

        public bool IsEFlatMajor
        {
            get => KeySig == -3;
            set
            {
                if (IsEFlatMajor == value) return;
                KeySig = -3;
                OnPropertyChanged();
            }
        }

        public bool IsBFlatMajor
        {
            get => KeySig == -2;
            set
            {
                if (IsBFlatMajor == value) return;
                KeySig = -2;
                OnPropertyChanged();
            }
        }

        public bool IsFMajor
        {
            get => KeySig == -1;
            set
            {
                if (IsFMajor == value) return;
                KeySig = -1;
                OnPropertyChanged();
            }
        }

        public bool IsCMajor
        {
            // 0 is C major with no sharps or flats, and each step of one moves the key a fifth, so
            // -1 is F major with one flat and 1 is G major with one sharp.
            get => KeySig == 0;
            set
            {
                if (IsCMajor == value) return;
                KeySig = 0;
                OnPropertyChanged();
            }
        }

        public bool IsGMajor
        {
            get => KeySig == 1;
            set
            {
                if (IsGMajor == value) return;
                KeySig = 1;
                OnPropertyChanged();
            }
        }

        public bool IsDMajor
        {
            get => KeySig == 2;
            set
            {
                if (IsDMajor == value) return;
                KeySig = 2;
                OnPropertyChanged();
            }
        }

        public bool IsAMajor
        {
            get => KeySig == 3;
            set
            {
                if (IsAMajor == value) return;
                KeySig = 3;
                OnPropertyChanged();
            }
        }

        public bool IsEMajor
        {
            get => KeySig == 4;
            set
            {
                if (IsEMajor == value) return;
                KeySig = 4;
                OnPropertyChanged();
            }
        }

        public bool IsBMajor
        {
            get => KeySig == 5;
            set
            {
                if (IsBMajor == value) return;
                KeySig = 5;
                OnPropertyChanged();
            }
        }

        public bool IsFSharpMajor
        {
            get => KeySig == 6;
            set
            {
                if (IsFSharpMajor == value) return;
                KeySig = 6;
                OnPropertyChanged();
            }
        }

        public bool IsCSharpMajor
        {
            // This is the top of the range: 7 is C sharp major with seven sharps, the counterpart
            // of -7.
            get => KeySig == 7;
            set
            {
                if (IsCSharpMajor == value) return;
                KeySig = 7;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the calls made with no
        /// argument in the flag setters raise that flag's own name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
