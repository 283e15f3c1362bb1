// Stand-in for Blend Interactivity (System.Windows.Interactivity): the Interaction.Triggers attached
// collection. It is kept as a Freezable property value of its element, so that bindings inside the triggers
// and actions find the element's DataContext and names.
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }

    /// <summary>Attaches each trigger added to it to the element that owns it.</summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject _associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null && _associatedObject != null)
                    foreach (TriggerBase trigger in e.NewItems)
                        trigger.Attach(_associatedObject);
            };
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection(null);
    }
}
