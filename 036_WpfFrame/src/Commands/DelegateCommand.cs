using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace WpfFrame.Commands
{
    /// <summary>
    /// 委托命令的基类:IsActive 为 false 时不可执行;可观察属性变化以重新查询 CanExecute
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// Observers are kept for the command's lifetime; none is ever removed.
        /// </summary>
        private readonly List<PropertyObserver> _observers = new List<PropertyObserver>();
        private bool _isActive = true;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// 命令是否可用
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value) return;
                _isActive = value;
                RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null) return;
            // CanExecuteChanged is raised on the UI thread, because command sources update their
            // enabled state in the handler. With no Application the handler runs on the caller's
            // thread.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(new Action(() => handler(this, EventArgs.Empty)));
            else
                handler(this, EventArgs.Empty);
        }

        protected void Observe(LambdaExpression propertyExpression)
        {
            _observers.Add(new PropertyObserver(propertyExpression.Body, RaiseCanExecuteChanged));
        }

        /// <summary>
        /// IsActive gates every check, so a false IsActive disables the command whatever the
        /// predicate says.
        /// </summary>
        bool ICommand.CanExecute(object parameter) => IsActive && CanExecuteCore(parameter);

        void ICommand.Execute(object parameter) => ExecuteCore(parameter);

        protected abstract bool CanExecuteCore(object parameter);

        protected abstract void ExecuteCore(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public void Execute() => _execute();

        public bool CanExecute() => IsActive && _canExecute();

        /// <summary>
        /// 被观察的属性(可为 A.B.C 形式)变化时重新查询 CanExecute
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            Observe(propertyExpression);
            return this;
        }

        /// <summary>
        /// 以该 bool 属性作为 CanExecute,并观察其变化
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            // The compiled expression replaces any predicate given to the constructor.
            _canExecute = canExecuteExpression.Compile();
            Observe(canExecuteExpression);
            return this;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute();

        protected override void ExecuteCore(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, _ => true)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public DelegateCommand<T> ObservesProperty<TP>(Expression<Func<TP>> propertyExpression)
        {
            Observe(propertyExpression);
            return this;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute(Cast(parameter));

        protected override void ExecuteCore(object parameter) => _execute(Cast(parameter));

        /// <summary>
        /// A null parameter becomes default(T), so a value-type T gets its zero value instead of
        /// failing to unbox. A non-null value of another type throws InvalidCastException.
        /// </summary>
        private static T Cast(object parameter) => parameter == null ? default : (T)parameter;
    }

    /// <summary>
    /// 观察属性链 () => A.B.C:链上任一对象的对应属性变化时回调,并重新挂到新的对象上
    /// </summary>
    internal class PropertyObserver
    {
        private readonly object _root;
        private readonly List<PropertyInfo> _chain = new List<PropertyInfo>();
        private readonly List<INotifyPropertyChanged> _subscribed = new List<INotifyPropertyChanged>();
        private readonly Action _onChanged;

        public PropertyObserver(System.Linq.Expressions.Expression body, Action onChanged)
        {
            _onChanged = onChanged;
            var expression = body;
            while (expression is MemberExpression member)
            {
                // Members are read from the outermost inward, so inserting at index 0 leaves the
                // chain ordered root to leaf. For () => vm.A.B with vm a captured local, the chain
                // is [A, B] and the root is the value of vm.
                if (member.Member is PropertyInfo property) _chain.Insert(0, property);
                else if (member.Member is FieldInfo field && member.Expression is ConstantExpression c)
                {
                    // 闭包捕获的变量:从其值开始观察
                    _root = field.GetValue(c.Value);
                    // The captured variable is read once here; a later reassignment of it is not
                    // followed.
                    Subscribe();
                    return;
                }
                expression = member.Expression;
            }
            // When the chain starts at a constant such as this, that constant is the root. Any
            // other start leaves the root null, and then nothing is observed.
            if (expression is ConstantExpression constant) _root = constant.Value;
            Subscribe();
        }

        private void Subscribe()
        {
            var owner = _root;
            foreach (var property in _chain)
            {
                // A null link ends the walk; the objects below it are subscribed once a change
                // replaces it.
                if (owner == null) break;
                // Only the owner of each property in the chain is subscribed, never the leaf value
                // itself.
                if (owner is INotifyPropertyChanged notifier)
                {
                    notifier.PropertyChanged += OnPropertyChanged;
                    _subscribed.Add(notifier);
                }
                owner = property.GetValue(owner);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // sender 在链上的位置:只关心链中下一级属性的变化
            var position = 0;
            // Walk from the root to find which link raised the event; a sender not on the current
            // chain is ignored.
            var owner = _root;
            while (owner != null && owner != sender && position < _chain.Count) owner = _chain[position++].GetValue(owner);
            if (owner != sender || position >= _chain.Count) return;
            // A null or empty name means all properties changed, so it always counts.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _chain[position].Name) return;
            // The whole chain is resubscribed because any owner below the changed link may now be
            // a different object.
            foreach (var notifier in _subscribed) notifier.PropertyChanged -= OnPropertyChanged;
            _subscribed.Clear();
            Subscribe();
            _onChanged();
        }
    }
}
