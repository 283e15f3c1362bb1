/*
 * A WPF user control that lets the user pick an instrument id inside a custom message box and
 * hands the result back to an awaiting caller. ShowAsDialog builds the control, sets its starting
 * id, and shows it through the shared MessageBoxManager. It then gives the control OK and Cancel
 * actions that record the outcome and close the box, awaits the close, and returns the tuple. The
 * constructor points OkCommand and CancelCommand at those actions and makes the control its own
 * DataContext. Property setters raise PropertyChanged only when a value really changes.
 */
using System;
using System.Threading.Tasks;
using WpfFrame;
using WpfFrame.Commands;

namespace Music.Staff
{
    /// <summary>
    /// InstrumentSelect.xaml 的交互逻辑
    /// </summary>
    public partial class InstrumentSelect : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region _method_
        /// <summary>
        /// Returns (true, chosen id) only when the OK action runs; Cancel or any other close yields
        /// false with the id passed in, so ShowAsDialog(5) cancelled gives (false, 5).
        /// </summary>
        public static async System.Threading.Tasks.Task<(bool willSave, int instrumentId)> ShowAsDialog(int instrumentId)
        {
            InstrumentSelect view = new InstrumentSelect();
            // Assigned before showing so the bound view opens on the caller's current selection.
            view.InstrumentId = instrumentId;
            WpfFrame.MessageBox.MessageBoxViewModel messageBoxViewModel = WpfFrame.MessageBox.MessageBoxManager.Default.ShowCustomizeMessageBox(view);

            bool success = false;
            // Both lambdas capture the success and instrumentId locals, so what they write here is
            // what the awaited return reads.
            view.CancelAction = new Action(() =>
            {
                success = false;
                WpfFrame.MessageBox.MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            });

            view.OkAction = new Action(() =>
            {
                success = true;
                // Only OK copies the user's pick back into the captured parameter.
                instrumentId = view.InstrumentId;
                WpfFrame.MessageBox.MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            });
            // Resumes once the message box closes, whichever path closed it.
            await messageBoxViewModel.WaitMessageBoxClose();
            return (success, instrumentId);
        }
        #endregion


      
        #region _property_
        /// <summary>
        /// Holds -1 until a caller or binding assigns an id.
        /// </summary>
        private int _instrumentId = -1;
        public int InstrumentId {
            get { return _instrumentId; }
            set
            {
                // Equal values return early, so no PropertyChanged fires for a no-op assignment.
                if (_instrumentId == value)
                {
                    return;
                }
                _instrumentId = value;
                OnPropertyChanged(nameof(InstrumentId));
            }
        }
        private Action _okAction;
        public Action OkAction {
            get { return _okAction; }
            set
            {
                if (Equals(_okAction, value))
                {
                    return;
                }
                _okAction = value;
                OnPropertyChanged(nameof(OkAction));
            }
        }
        private Action _cancelAction;
        public Action CancelAction {
            get { return _cancelAction; }
            set
            {
                if (Equals(_cancelAction, value))
                {
                    return;
                }
                _cancelAction = value;
                OnPropertyChanged(nameof(CancelAction));
            }
        }

        private DelegateCommand _okCommand;
        public DelegateCommand OkCommand {
            get { return _okCommand; }
            set
            {
                if (Equals(_okCommand, value))
                {
                    return;
                }
                _okCommand = value;
                OnPropertyChanged(nameof(OkCommand));
            }
        }
        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                if (Equals(_cancelCommand, value))
                {
                    return;
                }
                _cancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }
        #endregion

        public InstrumentSelect()
        {
            InitializeComponent();
            // The commands look up OkAction and CancelAction only when executed, so actions
            // assigned later still take effect; if none is set, the press does nothing.
            OkCommand = new DelegateCommand(() =>
            {
                OkAction?.Invoke();
            });
            CancelCommand = new DelegateCommand(() =>
            {
                CancelAction?.Invoke();
            });

            // Lets the XAML bind directly to this control's own properties and commands.
            DataContext = this;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
        }
    }
}
