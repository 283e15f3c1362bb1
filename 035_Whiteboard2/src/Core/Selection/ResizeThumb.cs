/*
 * Resizes the SelectionAdorner held in the thumb's DataContext by dragging one corner of it. The
 * thumb's own vertical and horizontal alignment decide which corner it is. Each drag delta becomes
 * a new rectangle that keeps the opposite edges fixed and never goes below
 * SelectionAdorner.MinSize. A drag calls StartMove, then MoveTo for each delta, then EndMove, and
 * _isMoving makes sure only the thumb that started the move sends the later calls.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Whiteboard2.UIElements;

#nullable enable

namespace Whiteboard2.Core.Selection
{
    public class ResizeThumb : Thumb
    {
        /// <summary>
        /// Set when this thumb's DragStarted found the adorner idle and called StartMove, and
        /// cleared on DragCompleted; deltas are ignored while it is false.
        /// </summary>
        private bool _isMoving;

        /// <summary>
        /// Null when DataContext is not a SelectionAdorner, and then drags do nothing.
        /// </summary>
        public SelectionAdorner? HostAdorner => DataContext as SelectionAdorner;

        public ResizeThumb()
        {
            DragStarted += ResizeThumb_DragStarted;
            DragDelta += ResizeThumb_DragDelta;
            DragCompleted += ResizeThumb_DragCompleted;
        }

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            e.Handled = true;
            if (HostAdorner != null)
            {
                // If another thumb already started a move on the same adorner, this thumb stays
                // passive for the whole drag.
                if (HostAdorner.IsMoving == false)
                {
                    _isMoving = true;
                    HostAdorner.StartMove();
                }
            }
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            e.Handled = true;

            if (_isMoving == false)
            {
                return;
            }

            // The change is applied to the adorner's current Rect, which is read again on each
            // delta. For the top-left corner, Rect (100,100,200,150) with a change of (+50,+30)
            // gives (150,130,150,120), so the right edge stays at 300 and the bottom at 250.
            var rectOrg = HostAdorner!.Rect;
            var rectNow = Rect.Empty;

            if (this.VerticalAlignment == VerticalAlignment.Top &&
                this.HorizontalAlignment == HorizontalAlignment.Left)
            {
                // Left and top are capped at Right and Bottom minus the minimum size, and width
                // and height are floored at it. Dragging past the opposite corner therefore pins
                // the rectangle at its minimum size instead of flipping it.
                rectNow = new Rect(
                    Math.Min(
                        rectOrg.Left + e.HorizontalChange,
                        rectOrg.Right - SelectionAdorner.MinSize.Width),
                    Math.Min(
                        rectOrg.Top + e.VerticalChange,
                        rectOrg.Bottom - SelectionAdorner.MinSize.Height),
                    Math.Max(SelectionAdorner.MinSize.Width, rectOrg.Width - e.HorizontalChange),
                    Math.Max(SelectionAdorner.MinSize.Height, rectOrg.Height - e.VerticalChange));
            }
            else if (this.VerticalAlignment == VerticalAlignment.Bottom &&
                this.HorizontalAlignment == HorizontalAlignment.Left)
            {
                rectNow = new Rect(
                    Math.Min(
                        rectOrg.Left + e.HorizontalChange,
                        rectOrg.Right - SelectionAdorner.MinSize.Width),
                    rectOrg.Top,
                    Math.Max(SelectionAdorner.MinSize.Width, rectOrg.Width - e.HorizontalChange),
                    Math.Max(SelectionAdorner.MinSize.Height, rectOrg.Height + e.VerticalChange));
            }
            else if (
                this.VerticalAlignment == VerticalAlignment.Top &&
                this.HorizontalAlignment == HorizontalAlignment.Right)
            {
                rectNow = new Rect(
                    rectOrg.Left,
                    Math.Min(
                        rectOrg.Top + e.VerticalChange,
                        rectOrg.Bottom - SelectionAdorner.MinSize.Height),
                    Math.Max(SelectionAdorner.MinSize.Width, rectOrg.Width + e.HorizontalChange),
                    Math.Max(SelectionAdorner.MinSize.Height, rectOrg.Height - e.VerticalChange));
            }
            else if (
                this.VerticalAlignment == VerticalAlignment.Bottom &&
                this.HorizontalAlignment == HorizontalAlignment.Right)
            {
                rectNow = new Rect(
                    rectOrg.Left,
                    rectOrg.Top,
                    Math.Max(SelectionAdorner.MinSize.Width, rectOrg.Width + e.HorizontalChange),
                    Math.Max(SelectionAdorner.MinSize.Height, rectOrg.Height + e.VerticalChange));
            }

            // Any other alignment pair leaves rectNow as Rect.Empty, and that value is still
            // passed to MoveTo.
            HostAdorner.MoveTo(rectNow);

        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            e.Handled = true;

            // Ends the move only if this thumb began it, which keeps StartMove and EndMove paired.
            if (_isMoving)
            {
                _isMoving = false;
                HostAdorner!.EndMove();
            }

        }
    }
}
