// Stand-in for Blend Interactivity (System.Windows.Interactivity): a trigger that runs its actions when an
// event of its element fires, and the action that invokes a command.
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase));

        protected TriggerBase()
        {
            SetValue(ActionsProperty, new FreezableCollection<TriggerAction>());
        }

        public FreezableCollection<TriggerAction> Actions =>
            (FreezableCollection<TriggerAction>)GetValue(ActionsProperty);

        internal abstract void Attach(DependencyObject associatedObject);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
                action.CallInvoke(parameter);
        }
    }

    public class EventTrigger : TriggerBase
    {
        private DependencyObject _associatedObject;
        private string _eventName;

        /// <summary>The name of the element's event (a CLR event, routed ones included) that runs the actions.</summary>
        public string EventName
        {
            get => _eventName;
            set
            {
                _eventName = value;
                Hook();
            }
        }

        internal override void Attach(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            Hook();
        }

        // XAML may set EventName before or after the trigger joins its element; the handler is added once both are known.
        private void Hook()
        {
            if (_associatedObject == null || string.IsNullOrEmpty(_eventName))
                return;
            var eventInfo = _associatedObject.GetType().GetEvent(_eventName)
                            ?? throw new ArgumentException($"'{_associatedObject.GetType().Name}' has no event '{_eventName}'.");
            var handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            eventInfo.AddEventHandler(_associatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    public abstract class TriggerAction : Animatable
    {
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>Runs the command when it can run; the command gets no parameter.</summary>
        protected override void Invoke(object parameter)
        {
            var command = Command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
