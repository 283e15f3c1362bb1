/*
 * Turns a single press, drag and release on the thumb, by touch or by mouse, into three bubbling
 * routed events: RotateStart, Rotating and RotateEnd. Each event carries the pointer position
 * relative to the thumb. _deviceId records which pointer owns the gesture, so a second finger or
 * the mouse is ignored while another pointer is active. Mouse events that carry a StylusDevice are
 * skipped, so a pen or touch press is not handled a second time as mouse input.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Whiteboard2.Core.Selection
{
    public class RotateThumb : Thumb
    {
        public RotateThumb() { }

        /// <summary>
        /// Owner of the current gesture: -1 when idle, 0 for the mouse, and otherwise the touch
        /// device Id. The touch handlers and the mouse down and move handlers check it before
        /// raising events.
        /// </summary>
        private int _deviceId = -1;

        /// <summary>
        /// Bubble routing lets any ancestor handle the events of several thumbs through one
        /// AddHandler call.
        /// </summary>
        public static readonly RoutedEvent RotateStartEvent = EventManager.RegisterRoutedEvent(
            "RotateStart",
            RoutingStrategy.Bubble,
            typeof(RotateStartEventHandler),
            typeof(RotateThumb));

        public event RotateStartEventHandler RotateStart
        {
            add { AddHandler(RotateStartEvent, value); }
            remove { RemoveHandler(RotateStartEvent, value); }
        }

        public static readonly RoutedEvent RotatingEvent = EventManager.RegisterRoutedEvent(
            "Rotating",
            RoutingStrategy.Bubble,
            typeof(RotatingEventHandler),
            typeof(RotateThumb));

        public event RotatingEventHandler Rotating
        {
            add { AddHandler(RotatingEvent, value); }
            remove { RemoveHandler(RotatingEvent, value); }
        }

        public static readonly RoutedEvent RotateEndEvent = EventManager.RegisterRoutedEvent(
            "RotateEnd",
            RoutingStrategy.Bubble,
            typeof(RotateEndEventHandler),
            typeof(RotateThumb));

        public event RotateEndEventHandler RotateEnd
        {
            add { AddHandler(RotateEndEvent, value); }
            remove { RemoveHandler(RotateEndEvent, value); }
        }

        public class RotateEventArgs : RoutedEventArgs
        {
            public Point Point { get; }

            /// <summary>
            /// This constructor leaves RoutedEvent unset, so the event must be assigned before the
            /// args are passed to RaiseEvent.
            /// </summary>
            public RotateEventArgs(Point point)
            {
                this.Point = point;
            }

            public RotateEventArgs(RoutedEvent routedEvent, Point point)
                : base(routedEvent)
            {
                this.Point = point;
            }

            public RotateEventArgs(RoutedEvent routedEvent, object source, Point point)
                : base(routedEvent, source)
            {
                this.Point = point;
            }
        }

        public delegate void RotateStartEventHandler(object sender, RotateEventArgs e);

        public delegate void RotatingEventHandler(object sender, RotateEventArgs e);

        public delegate void RotateEndEventHandler(object sender, RotateEventArgs e);

        protected override void OnTouchDown(TouchEventArgs e)
        {
            e.Handled = true;
            if (_deviceId == -1)
            {
                // Capturing the touch keeps its move and up events coming to this thumb even after
                // the finger leaves the thumb's bounds.
                CaptureTouch(e.TouchDevice);
                this._deviceId = e.TouchDevice.Id;
                var routedEvent = new RotateEventArgs(RotateStartEvent, this, e.GetTouchPoint(this).Position);
                RaiseEvent(routedEvent);

            }
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            e.Handled = true;
            // Moves from other fingers are marked handled but raise nothing.
            if (_deviceId != e.TouchDevice.Id)
            {
                return;
            }

            var routedEvent = new RotateEventArgs(RotatingEvent, this, e.GetTouchPoint(this).Position);
            RaiseEvent(routedEvent);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            e.Handled = true;
            if (_deviceId != e.TouchDevice.Id)
            {
                return;
            }

            // The thumb is reset before the event is raised, so it is already idle while RotateEnd
            // handlers run.
            this._deviceId = -1;
            ReleaseTouchCapture(e.TouchDevice);
            var routedEvent = new RotateEventArgs(RotateEndEvent, this, e.GetTouchPoint(this).Position);
            RaiseEvent(routedEvent);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // A non-null StylusDevice means the mouse event was promoted from stylus input, which
            // is ignored here so the same press is not counted twice.
            if (e.StylusDevice != null)
            {
                return;
            }
            else
            {
                if (_deviceId != -1)
                {
                    return;
                }

                // 0 marks a mouse gesture. Mouse capture keeps move events arriving after the
                // pointer leaves the thumb.
                _deviceId = 0;
                CaptureMouse();

                var routedEvent = new RotateEventArgs(RotateStartEvent, this, e.GetPosition(this));
                RaiseEvent(routedEvent);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            e.Handled = true;
            if (e.StylusDevice != null)
            {
                return;
            }

            // Rotating is raised only while a mouse gesture owns the thumb; the button state is
            // not checked.
            if (_deviceId == 0)
            {
                var routedEvent = new RotateEventArgs(RotatingEvent, this, e.GetPosition(this));
                RaiseEvent(routedEvent);
            }

        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (e.StylusDevice != null)
            {
                return;
            }

            else
            {
                // Capture is released on every non-stylus mouse up, even when the thumb is idle or
                // owned by a touch. RotateEnd is raised only to finish a mouse gesture.
                ReleaseMouseCapture();

                if (_deviceId != 0)
                {
                    return;
                }


                _deviceId = -1;
                var routedEvent = new RotateEventArgs(RotateEndEvent, this, e.GetPosition(this));
                RaiseEvent(routedEvent);
            }
        }
    }
}
