/*
 * Draws a dashed rubber-band rectangle over an InkCanvasExt while a selection drag runs. It raises
 * RectUpdate with the normalized rectangle on each new end point and RectConfirmed when the drag
 * ends, then removes itself from the host's adorner layer. It can be driven three ways: Enable
 * with a TouchDevice captures that touch; Enable with a MouseDevice follows left-button moves;
 * Enable with a Point leaves the caller to feed UpdateEndPoint and End. All three share _deviceId,
 * _ptStart, _ptEnd and IsRunning, which Disable resets so the adorner can be reused.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

#nullable enable


namespace Whiteboard2.Core.Selection
{
    /// <summary>
    /// 代表選取範圍的裝飾
    /// </summary>
    public class SelectingAdorner : Adorner
    {
        /// <summary>
        /// 添加元件
        /// </summary>
        public SelectingAdorner(UIElement owner) : base(owner)
        {
            // This check guarantees that Host is non-null later, which the Host! uses rely on.
            if (owner is not InkCanvasExt)
                throw new ArgumentException("owner must be inkcanvasext");

            // 預設關閉後應要關閉碰撞測試
            IsHitTestVisible = false;
            _element = owner;
            _pen = new Pen(Brushes.Black, 1d)
            {
                DashStyle = new System.Windows.Media.DashStyle(new double[] { 8 }, 1),
            };
            IsRunning = false;
        }

        private UIElement _element;

        /// <summary>
        /// 被選取的畫布元
        /// </summary>
        public InkCanvasExt? Host => _element as InkCanvasExt;

        /// <summary>
        /// 取得是否正在選取中 
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// 該建構元頭作用手指
        /// </summary>
        private int _deviceId = -1;

        private Point? _ptStart;

        /// <summary>
        /// Stays null until the first move, so GetNowRect and OnRender produce nothing before then.
        /// </summary>
        private Point? _ptEnd;

        private Pen _pen;

        public void Disable()
        {
            _deviceId = -1;
            _ptStart = null;
            _ptEnd = null;
            IsRunning = false;
            // Remove is called only while the adorner is attached to a layer, so calling Disable
            // on an idle adorner just resets its state.
            if (VisualParent != null)
            {
                Host!.AdornerLayer.Remove(this);
            }
        }

        public Rect GetNowRect()
        {
            // Rect.Empty is returned when no end point has been set, so a release without any move
            // confirms an empty rectangle.
            if (_ptStart == null || _ptEnd == null)
            {
                return Rect.Empty;
            }
            // Orders the corners so width and height are never negative. Start (50,80) and end
            // (20,100) give x 20, y 80, width 30 and height 20.
            return new Rect(
                x: Math.Min(_ptStart.Value.X, _ptEnd.Value.X),
                y: Math.Min(_ptStart.Value.Y, _ptEnd.Value.Y),
                width: Math.Abs(_ptStart.Value.X - _ptEnd.Value.X),
                height: Math.Abs(_ptStart.Value.Y - _ptEnd.Value.Y)
            );
        }

        /// <summary>
        /// 啟用裝飾 
        /// </summary>
        public void Enable(TouchDevice device, Point pt)
        {
            if (this._deviceId != -1)
                return;

            IsRunning = true;
            _deviceId = device.Id;
            _ptStart = pt;
            Host!.AdornerLayer.Add(this);
            // Capturing the touch routes its move and up events here even though hit testing is
            // turned off.
            base.CaptureTouch(device);
        }

        /// <summary>
        /// 使用者結束矩形
        /// </summary>
        public event EventHandler<RectEventArgs>? RectConfirmed;

        protected virtual void OnRectConfirmed(Rect r)
        {
            RectConfirmed?.Invoke(this, new RectEventArgs(r));
        }

        /// <summary>
        /// 矩形更新
        /// </summary>
        public event EventHandler<RectEventArgs>? RectUpdate;

        protected virtual void OnRectUpdate(Rect r)
        {
            RectUpdate?.Invoke(this, new RectEventArgs(r));
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            e.Handled = true;
            if (this._deviceId == e.TouchDevice.Id)
            {
                _ptEnd = e.GetTouchPoint(this).Position;
                OnRectUpdate(GetNowRect());
                InvalidateVisual();
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            e.Handled = true;
            if (this._deviceId == e.TouchDevice.Id)
            {
                base.ReleaseTouchCapture(e.TouchDevice);
                OnRectConfirmed(GetNowRect());
                Disable();
            }
        }

        public void Enable(MouseDevice device, Point pt)
        {
            if (this._deviceId != -1)
                return;
            IsRunning = true;
            // 0 marks a mouse drag. Unlike the touch overload, this overload takes no capture.
            _deviceId = 0;
            _ptStart = pt;
            Host!.AdornerLayer.Add(this);
        }

        public void Enable(Point sPoint)
        {
            // Neither checks nor sets _deviceId, and adds the adorner to the layer only when it is
            // not yet attached, so calling it again just moves the start point.
            IsRunning = true;
            _ptStart = sPoint;
            if (VisualParent == null)
            {
                Host!.AdornerLayer.Add(this);
            }
        }


        public void UpdateEndPoint(Point sPoint)
        {
            _ptEnd = sPoint;
            OnRectUpdate(GetNowRect());
            InvalidateVisual();
        }

        public void End(Point sPoint)
        {
            _ptEnd = sPoint;
            OnRectUpdate(GetNowRect());
            // The final rectangle goes to both events, RectUpdate first, before Disable clears the
            // state.
            OnRectConfirmed(GetNowRect());
            Disable();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && this._deviceId == 0)
            {
                _ptEnd = e.GetPosition(this);
                OnRectUpdate(GetNowRect());
                InvalidateVisual();
            }
            else
            {
                // Moving without the left button, or outside a mouse drag, drops any mouse capture
                // instead of updating the rectangle.
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Confirms on any non-stylus mouse up without checking _deviceId, then resets through
            // Disable.
            if (e.StylusDevice == null)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
                OnRectConfirmed(GetNowRect());
                Disable();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // A transparent fill over the whole render size makes the adorner's area hit-testable
            // whenever hit testing is on, which a null brush would not.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (_ptStart.HasValue && _ptEnd.HasValue)
            {
                dc.DrawRectangle(Brushes.Transparent, _pen, new Rect(_ptStart.Value, _ptEnd.Value));
            }
        }


    }
}
