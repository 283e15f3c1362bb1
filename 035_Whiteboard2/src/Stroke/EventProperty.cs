/*
 * Shared PropertyChangedEventArgs instances, one per property name, so a notification reuses an
 * object rather than allocating one.
 */
using System.ComponentModel;

namespace Whiteboard2.Stroke
{
    /// <summary>
    /// Change notifications raised by StrokeExt for its own properties.
    /// </summary>
    public static class EventProperty
    {
        /// <summary>
        /// nameof here resolves to the field itself, so each PropertyName equals its field name;
        /// renaming a field changes the name listeners receive.
        /// </summary>
        public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs(nameof(Id));
        public static readonly PropertyChangedEventArgs Selected = new PropertyChangedEventArgs(nameof(Selected));
        public static readonly PropertyChangedEventArgs IsAdded = new PropertyChangedEventArgs(nameof(IsAdded));
        public static readonly PropertyChangedEventArgs StrokeType = new PropertyChangedEventArgs(nameof(StrokeType));
        public static readonly PropertyChangedEventArgs RenderTimeTick = new PropertyChangedEventArgs(nameof(RenderTimeTick));
        public static readonly PropertyChangedEventArgs InnerDrawingAttributes = new PropertyChangedEventArgs(nameof(InnerDrawingAttributes));
        public static readonly PropertyChangedEventArgs DrawingAttributesExt = new PropertyChangedEventArgs(nameof(DrawingAttributesExt));
    }
}
