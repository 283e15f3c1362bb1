/*
 * Keeps undo and redo history for a whiteboard page, and adds a snapping helper for moving
 * selections plus shared commands, default options and rectangle math. Code that edits the page
 * wraps each edit in a CommandItem subclass and passes it to CommandStack.Enqueue. Enqueue either
 * merges the item into the newest history entry or pushes it, and it always empties the redo
 * history. Undo and Redo move an item between the two stacks and run its Undo or Redo against
 * CommandStack.Page. While an item replays, change tracking is switched off, so page changes made
 * by the replay are not recorded as new history. AdsorptionHelper aligns a moving rectangle to a
 * geometry stroke's edges and holds that snap until the pointer moves far enough away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfFrame;
using Whiteboard2.Geo.Evaluation;
using Whiteboard2.Stroke;
using Whiteboard2.Stroke.Geo;

namespace Whiteboard2.Core.UndoRedo
{
    /// <summary>
    /// Records a page background change as two serialized background states, written in the form
    /// PageBackground.LoadFromXmlString reads back. Undo reloads the old state and Redo reloads the
    /// new one. IsMerge always returns false, so every background change is its own undo step.
    /// </summary>
    internal class BackgroundChangedItem : CommandItem
    {
        private readonly string _oldBk;
        private readonly string _newBk;

        public BackgroundChangedItem(CommandStack cmd, string oldBrush, string newBrush)
            : base(cmd)
        {
            _oldBk = oldBrush;
            _newBk = newBrush;
        }

        public override void Undo()
        {
            CommandStack.Page.PageBackground.LoadFromXmlString(_oldBk);
        }

        public override void Redo()
        {
            CommandStack.Page.PageBackground.LoadFromXmlString(_newBk);
        }

        public override bool IsMerge(CommandItem item)
        {
            return false;
        }
    }

    /// <summary>
    /// Base type for one undoable edit. Undo must put the page back into the state it had before
    /// the edit, and Redo must reapply the edit. CommandStack.Enqueue calls IsMerge on the newest
    /// undo entry and passes the incoming item. Returning true means this entry has absorbed the
    /// incoming item, which is then dropped, so an override that returns true must fold the
    /// incoming item's effect into its own state first.
    /// </summary>
    public abstract class CommandItem
    {
        /// <summary>
        /// Gives the item access to the Page it changes through CommandStack.Page.
        /// </summary>
        protected CommandStack CommandStack;

        public abstract void Undo();

        public abstract void Redo();

        public abstract bool IsMerge(CommandItem item);

        protected CommandItem(CommandStack commandStack)
        {
            CommandStack = commandStack;
        }
    }

    /// <summary>
    /// Undo and redo history for one Page. The top of each stack is the most recent entry.
    /// </summary>
    public sealed class CommandStack
    {
        public Page Page { get; }

        /// <summary>
        /// Items in the order they were done, with the newest on top. Undo pops from here.
        /// </summary>
        private readonly Stack<CommandItem> _undoStack;
        /// <summary>
        /// Items that were undone, with the most recently undone on top. Any newly recorded edit
        /// clears this stack.
        /// </summary>
        private readonly Stack<CommandItem> _redoStack;
        /// <summary>
        /// True only while an item's Undo or Redo is running. Enqueue ignores every item while it
        /// is set. This stops the page changes made by a replay from being recorded as new history,
        /// and from emptying the redo stack halfway through a redo.
        /// </summary>
        private bool _isDisableChangeTracking;

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        public CommandStack(Page page)
        {
            Page = page;

            _undoStack = new Stack<CommandItem>();
            _redoStack = new Stack<CommandItem>();
            _isDisableChangeTracking = false;
        }

        /// <summary>
        /// Does nothing when there is no history. The flag is reset in a finally block, so an
        /// exception from item.Undo does not leave tracking switched off. In that case the popped
        /// item has already left the undo stack and is never pushed onto the redo stack.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
                return;

            CommandItem item = _undoStack.Pop();

            _isDisableChangeTracking = true;
            try
            {
                item.Undo();
            }
            finally
            {
                _isDisableChangeTracking = false;
            }
            // Pushed only after a successful undo, so the same item object can be replayed by
            // Redo.
            _redoStack.Push(item);
        }

        /// <summary>
        /// Mirror of Undo: replays the most recently undone item and moves it back onto the undo
        /// stack.
        /// </summary>
        public void Redo()
        {
            if (!CanRedo)
                return;

            CommandItem item = _redoStack.Pop();

            _isDisableChangeTracking = true;
            try
            {
                item.Redo();
            }
            finally
            {
                _isDisableChangeTracking = false;
            }
            _undoStack.Push(item);
        }

        /// <summary>
        /// Records a new edit. Example: the undo stack holds [A] and the redo stack holds [B].
        /// Enqueue(C) calls A.IsMerge(C). If that returns true, the undo stack stays [A], because A
        /// has absorbed C. If it returns false, C is pushed and the stack becomes [A, C]. In both
        /// cases B is discarded.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Items created by the page changes a replay makes are dropped here without error.
            if (_isDisableChangeTracking)
                return;

            bool isMerge = false;
            if (_undoStack.Count > 0)
                isMerge = _undoStack.Peek().IsMerge(item);

            if (!isMerge)
                _undoStack.Push(item);

            // A new edit starts a new branch of history, so items that were undone before it can
            // no longer be redone. This happens even when the item was merged.
            if (_redoStack.Count > 0)
                _redoStack.Clear();
        }

        /// <summary>
        /// Discards all history on both stacks. The page itself is not touched.
        /// </summary>
        public void Clear()
        {
            _undoStack.Clear();
            _redoStack.Clear();
        }
    }

    /// <summary>
    /// Records one kind of attribute change (colour, fill or stroke size) for a group of strokes.
    /// Each detail holds one stroke id with its before and after values. Strokes are looked up by
    /// id at replay time, and any id that Page.FindStroke does not resolve is skipped.
    /// </summary>
    internal class StrokeAttributeChangedItem : CommandItem
    {
        private List<StokeAttributeChangedDetail> _lstDetails;

        /// <summary>
        /// Selects which pair of detail values Undo and Redo apply. Any value other than Color or
        /// Fill is applied as a stroke size change.
        /// </summary>
        public StrokeAttributeChangeType ChangeType { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StrokeAttributeChangedItem(CommandStack cmd, StrokeAttributeChangeType ct, List<StokeAttributeChangedDetail> lstDetails)
            : base(cmd)
        {
            ChangeType = ct;
            _lstDetails = lstDetails;
        }

        /// <summary>
        /// Writes each detail's "From" value back onto its stroke.
        /// </summary>
        public override void Undo()
        {
            foreach (var detail in _lstDetails)
            {
                // The stroke is looked up by id on every replay rather than held as a reference,
                // so the change lands on whichever stroke carries that id when the replay runs.
                Whiteboard2.Stroke.StrokeExt stroke = CommandStack.Page.FindStroke(detail.Id);
                if (stroke != null)
                {
                    if (ChangeType == StrokeAttributeChangeType.Color)
                    {
                        stroke.DrawingAttributesExt.Color = detail.ColorFrom;
                    }
                    else if (ChangeType == StrokeAttributeChangeType.Fill)
                    {
                        stroke.DrawingAttributesExt.FillColor = detail.FillFrom;
                    }
                    else
                    {
                        stroke.DrawingAttributesExt.StrokeSize = detail.StrokeSizeFrom;
                    }
                }
            }
        }

        /// <summary>
        /// Writes each detail's "To" value onto its stroke.
        /// </summary>
        public override void Redo()
        {
            foreach (var detail in _lstDetails)
            {
                Whiteboard2.Stroke.StrokeExt stroke = CommandStack.Page.FindStroke(detail.Id);
                if (stroke != null)
                {
                    if (ChangeType == StrokeAttributeChangeType.Color)
                    {
                        stroke.DrawingAttributesExt.Color = detail.ColorTo;
                    }
                    else if (ChangeType == StrokeAttributeChangeType.Fill)
                    {
                        stroke.DrawingAttributesExt.FillColor = detail.FillTo;
                    }
                    else
                    {
                        stroke.DrawingAttributesExt.StrokeSize = detail.StrokeSizeTo;
                    }
                }
            }
        }

        /// <summary>
        /// Merges consecutive changes of the same type to the same strokes. The incoming item must
        /// have the same ChangeType and the same number of details, with the same ids in the same
        /// order. Each detail then takes the incoming "To" value and keeps its own "From" value, so
        /// one undo returns to the state before the whole run. Example: stroke 3 is resized 4→6 and
        /// then 6→8. The merged detail is 4→8, and a single undo restores size 4.
        /// </summary>
        public override bool IsMerge(CommandItem item)
        {
            StrokeAttributeChangedItem changedItem = item as StrokeAttributeChangedItem;
            if (changedItem != null
                && changedItem.ChangeType == ChangeType
                && changedItem._lstDetails.Count == _lstDetails.Count)
            {
                for (int i = 0; i < _lstDetails.Count; i++)
                {
                    // Ids are compared position by position, so the same strokes listed in a
                    // different order do not merge.
                    if (changedItem._lstDetails[i].Id != _lstDetails[i].Id)
                        return false;
                }

                // Both items have the same ChangeType at this point, so checking this item's type
                // or the incoming item's type selects the same branch.
                for (int i = 0; i < _lstDetails.Count; i++)
                {
                    if (ChangeType == StrokeAttributeChangeType.StrokeSize)
                    {
                        _lstDetails[i].StrokeSizeTo = changedItem._lstDetails[i].StrokeSizeTo;
                    }

                    else if (changedItem.ChangeType == StrokeAttributeChangeType.Color)
                    {
                        _lstDetails[i].ColorTo = changedItem._lstDetails[i].ColorTo;
                    }

                    else if (changedItem.ChangeType == StrokeAttributeChangeType.Fill)
                    {
                        _lstDetails[i].FillTo = changedItem._lstDetails[i].FillTo;
                    }
                }

                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Per-stroke before and after values for StrokeAttributeChangedItem. Only the pair that
    /// matches the item's ChangeType is read. The constructor starts the other values at 0 and at
    /// the default Color, which has every channel, alpha included, at zero.
    /// </summary>
    internal class StokeAttributeChangedDetail
    {
        /// <summary>
        /// The key passed to Page.FindStroke during undo and redo.
        /// </summary>
        public int Id { get; private set; }
        public Double StrokeSizeFrom { get; set; }
        public Double StrokeSizeTo { get; set; }
        public Color ColorFrom { get; set; }
        public Color ColorTo { get; set; }
        public Color FillFrom { get; set; }
        public Color FillTo { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StokeAttributeChangedDetail(int id)
        {
            Id = id;
            StrokeSizeFrom = 0;
            StrokeSizeTo = 0;
            ColorFrom = new Color();
            ColorTo = new Color();
            FillFrom = new Color();
            FillTo = new Color();
        }
    }

    /// <summary>
    /// Records the strokes one edit added and removed. Undo deletes the added strokes and re-adds
    /// the removed ones. Redo adds the added strokes back and deletes the removed ones again. Only
    /// StrokeExt instances in the collections are replayed, because OfType skips any other stroke
    /// type.
    /// </summary>
    internal class StrokesAndUiElementsAddedOrRemoved : CommandItem
    {
        private readonly InkCanvasEditingMode _editingMode;
        private readonly StrokeCollection _addedStrokeCollection;
        private readonly StrokeCollection _removedStrokeCollection;
        /// <summary>
        /// Has to be equal for two items to merge. It is not read anywhere else in this class.
        /// </summary>
        private readonly int _count;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StrokesAndUiElementsAddedOrRemoved(CommandStack cmd, InkCanvasEditingMode editingMode, StrokeCollection addedStrokeCollection,
            StrokeCollection removedStrokeCollection, int count = 0)
            : base(cmd)
        {
            _editingMode = editingMode;
            // Both collections are copied, so later changes to the caller's collections do not
            // alter this record. A null argument becomes an empty collection, so neither field is
            // ever null.
            _addedStrokeCollection = addedStrokeCollection != null ? new StrokeCollection(addedStrokeCollection) : new StrokeCollection();
            _removedStrokeCollection = removedStrokeCollection != null ? new StrokeCollection(removedStrokeCollection) : new StrokeCollection();
            _count = count;
        }

        /// <summary>
        /// Deletes the strokes this edit added first, then restores the strokes it removed.
        /// </summary>
        public override void Undo()
        {
            if (_addedStrokeCollection != null)
            {
                foreach (StrokeExt stroke in _addedStrokeCollection.OfType<StrokeExt>())
                {
                    CommandStack.Page.DeleteStroke(stroke, false);
                }
            }
            if (_removedStrokeCollection != null)
            {
                foreach (StrokeExt stroke in _removedStrokeCollection.OfType<StrokeExt>())
                {
                    CommandStack.Page.AddStroke(stroke, false);
                }
            }
        }

        public override void Redo()
        {
            if (_addedStrokeCollection != null)
            {
                foreach (StrokeExt stroke in _addedStrokeCollection.OfType<StrokeExt>())
                {
                    CommandStack.Page.AddStroke(stroke, false);
                }
            }
            if (_removedStrokeCollection != null)
            {
                foreach (StrokeExt stroke in _removedStrokeCollection.OfType<StrokeExt>())
                {
                    CommandStack.Page.DeleteStroke(stroke, false);
                }
            }
        }

        /// <summary>
        /// Merges consecutive point-erase steps into one undo entry. Both items must be in
        /// EraseByPoint mode and have equal counts. A stroke the incoming item removes is dropped
        /// from this item's added set if this item added it, because it never existed before the
        /// run. Otherwise it is recorded as removed, without duplicates. The incoming item's added
        /// strokes are then appended. Example: step one removes S and adds P1 and P2. Step two
        /// removes P1 and adds Q. The merged item has removed {S} and added {P2, Q}, so undo
        /// deletes P2 and Q and restores S.
        /// </summary>
        public override bool IsMerge(CommandItem item)
        {
            var cmd = item as StrokesAndUiElementsAddedOrRemoved;
            if (cmd == null)
                return false;

            if (cmd._editingMode != this._editingMode || cmd._count != this._count)
                return false;

            // Only point-erase items merge. The modes were already found equal above, so the
            // incoming item is in point-erase mode as well.
            if (this._editingMode != InkCanvasEditingMode.EraseByPoint)
                return false;

            if (cmd._editingMode != InkCanvasEditingMode.EraseByPoint)
                return false;

            if (cmd._removedStrokeCollection != null)
            {
                // A stroke that this run created and then erased cancels out and is left out of
                // both sets.
                foreach (var removedStroke in cmd._removedStrokeCollection)
                {
                    if (_addedStrokeCollection != null && _addedStrokeCollection.Contains(removedStroke))
                    {
                        _addedStrokeCollection.Remove(removedStroke);
                    }
                    else if (_removedStrokeCollection != null
                        && !_removedStrokeCollection.Contains(removedStroke))
                    {
                        _removedStrokeCollection.Add(removedStroke);
                    }
                }
            }
            if (cmd._addedStrokeCollection != null && _addedStrokeCollection != null)
            {
                // Strokes created by the incoming step become part of this entry's added set.
                // Contains prevents a stroke from being listed twice.
                foreach (var addedStroke in cmd._addedStrokeCollection)
                {
                    if (!_addedStrokeCollection.Contains(addedStroke))
                    {
                        _addedStrokeCollection.Add(addedStroke);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Records a move, resize or rotation of selected strokes and UI elements. It keeps the old and
    /// new bounding rectangles, an optional rotation centre with its angle, and per-element centre
    /// points with old and new top-left points. Undo and Redo both call
    /// InkCanvasExt.ResizeRotateStrokesUiElements: Undo maps the new rectangle back to the old one
    /// with the angle negated and uses the old top-left points, while Redo does the reverse.
    /// IsMerge always returns false.
    /// </summary>
    internal class StrokesAndUiElementsMovedOrResizedOrRotated : CommandItem
    {
        private InkCanvasExt _ink;
        private StrokeCollection _lstSelectedStrokes;
        private UIElement[] _lstSelectionElements;
        private Rect _rectNew;
        private Rect _rectOld;
        private Point? _ptCenter;
        private Point[] _lstCenterPoints;
        private Point[] _lstOldLeftTopPoints;
        private Point[] _lstNewLeftTopPoints;
        private double _angle;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StrokesAndUiElementsMovedOrResizedOrRotated(CommandStack cmd, InkCanvasExt ink,
            StrokeCollection lstStrokes, IList<UIElement> lstElements,
            Rect rectNew, Rect rectOld, Point? ptCenter, double angle, Point[] lstCenterPoints,
            Point[] lstNewLeftTopPoints, Point[] lstOldLeftTopPoints)
            : base(cmd)
        {
            _ink = ink;
            if (lstStrokes != null && lstStrokes.Count > 0)
            {
                // The strokes are copied into a new collection. A null or empty selection is
                // stored as null.
                _lstSelectedStrokes = new StrokeCollection(lstStrokes);
            }
            else
            {
                _lstSelectedStrokes = null;
            }

            if (lstElements != null && lstElements.Count > 0)
            {
                // The elements are copied into a new array, so later changes to the caller's list
                // do not affect replay. A null or empty list is stored as null.
                _lstSelectionElements = new UIElement[lstElements.Count];
                lstElements.CopyTo(_lstSelectionElements, 0);
            }
            else
            {
                _lstSelectionElements = null;
            }

            _rectNew = rectNew;
            _rectOld = rectOld;
            _ptCenter = ptCenter;
            _angle = angle;

            // The centre points are copied. A null or empty array leaves the field null.
            if (lstCenterPoints != null && lstCenterPoints.Length != 0)
            {
                _lstCenterPoints = new Point[lstCenterPoints.Length];
                lstCenterPoints.CopyTo(_lstCenterPoints, 0);
            }

            // The top-left arrays are stored as given, without a copy.
            _lstOldLeftTopPoints = lstOldLeftTopPoints;
            _lstNewLeftTopPoints = lstNewLeftTopPoints;
        }

        public override void Undo()
        {
            // Maps the content from the new bounds back to the old bounds and rotates it back by
            // the same angle, then refreshes the selection so it reflects the restored layout.
            _ink.ResizeRotateStrokesUiElements(_lstSelectedStrokes, _lstSelectionElements, _rectNew, _rectOld, _ptCenter, -_angle, _lstCenterPoints, _lstOldLeftTopPoints);

            _ink.SelectService.Refresh();
        }

        public override void Redo()
        {
            // Reapplies the original transform: old bounds to new bounds, the original angle, and
            // the new top-left points.
            _ink.ResizeRotateStrokesUiElements(_lstSelectedStrokes, _lstSelectionElements, _rectOld, _rectNew, _ptCenter, _angle, _lstCenterPoints, _lstNewLeftTopPoints);

            _ink.SelectService.Refresh();
        }

        public override bool IsMerge(CommandItem item)
        {
            return false;
        }
    }
}

namespace Whiteboard2.Core.Selection
{
    /// <summary>
    /// Snaps a rectangle that is being moved to the edges of a geometry stroke. TryCaptureTo checks
    /// whether an edge of the rectangle lies close to an edge of the stroke's bounding box. On a
    /// match it returns the offset that would line them up, sets Mode and records the pointer
    /// position. TryRelease then holds the snap until the pointer has moved more than
    /// LeaveThreshold along the snapped axis.
    /// </summary>
    internal class AdsorptionHelper
    {
        /// <summary>
        /// Each capture band starts 10 units before an edge of the rectangle and is LeaveThreshold
        /// (20) units deep, so it covers 10 units on either side of that edge.
        /// </summary>
        private const double CheckThreshold = 10;
        /// <summary>
        /// Used twice: as the depth of the capture band, and as the pointer distance from the
        /// capture point that ends a snap.
        /// </summary>
        private const double LeaveThreshold = 20;

        private AdsorptionMode _mode;
        private bool _isEnable;

        /// <summary>
        /// Each of the two events is raised only when its property actually changes value.
        /// </summary>
        public event EventHandler EnableChanged;
        public event EventHandler AdsorptionModeChanged;

        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                if (value != _isEnable)
                {
                    _isEnable = value;
                    OnEnableChanged(new EventArgs());
                }
            }
        }

        public AdsorptionMode Mode
        {
            get => _mode;
            set
            {
                if (value != _mode)
                {
                    _mode = value;
                    OnAdsorptionModeChanged(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Pointer position at the moment of capture. TryRelease measures the pointer's movement
        /// from this point.
        /// </summary>
        public double MarkX { get; set; }
        public double MarkY { get; set; }

        /// <summary>
        /// Only strokes in Geo mode can capture. Top and bottom edges are tested before left and
        /// right edges, in a fixed order, and the first match wins, so at most one axis snaps.
        /// Example: rect.Top is 100 and the stroke's top is 105. The top band covers y 90 to 110
        /// and overlaps the 1-unit strip at y 105, so the result is Mode Vertical, yOffset 5 and
        /// xOffset 0.
        /// </summary>
        public bool TryCaptureTo(StrokeExt stroke, Point pt, Rect rect, out double xOffset, out double yOffset)
        {
            if (stroke.StrokeMode == StrokeMode.Geo)
            {
                Rect strokeRect = stroke.GetBounds();
                // Bands span the rectangle's full width. The stroke's edges are 1-unit-thick
                // strips across the stroke's width, so a match also needs the two to overlap
                // horizontally.
                var hrectTop = new Rect(rect.Left, rect.Top - CheckThreshold, rect.Width, LeaveThreshold);
                var hrectBottom = new Rect(rect.Left, rect.Bottom - CheckThreshold, rect.Width, LeaveThreshold);
                var hTop = new Rect(strokeRect.Left, strokeRect.Top, strokeRect.Width, 1);
                var hBottom = new Rect(strokeRect.Left, strokeRect.Bottom, strokeRect.Width, 1);

                // A match on a top or bottom edge moves the rectangle only along y and sets Mode
                // to Vertical.
                if (hrectTop.IntersectsWith(hTop))
                {
                    Mode = AdsorptionMode.Vertical;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = 0;
                    yOffset = strokeRect.Top - rect.Top;

                    return true;
                }

                if (hrectTop.IntersectsWith(hBottom))
                {
                    Mode = AdsorptionMode.Vertical;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = 0;
                    yOffset = strokeRect.Bottom - rect.Top;

                    return true;
                }

                if (hrectBottom.IntersectsWith(hTop))
                {
                    Mode = AdsorptionMode.Vertical;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = 0;
                    yOffset = strokeRect.Top - rect.Bottom;

                    return true;
                }

                if (hrectBottom.IntersectsWith(hBottom))
                {
                    Mode = AdsorptionMode.Vertical;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = 0;
                    yOffset = strokeRect.Bottom - rect.Bottom;

                    return true;
                }

                // Same test turned sideways. Bands span the rectangle's full height and the
                // stroke's left and right edges are 1-unit-wide strips.
                var vrectLeft = new Rect(rect.Left - CheckThreshold, rect.Top, LeaveThreshold, rect.Height);
                var vrectRight = new Rect(rect.Right - CheckThreshold, rect.Top, LeaveThreshold, rect.Height);
                var vLeft = new Rect(strokeRect.Left, strokeRect.Top, 1, strokeRect.Height);
                var vRight = new Rect(strokeRect.Right, strokeRect.Top, 1, strokeRect.Height);

                // A match on a left or right edge moves the rectangle only along x and sets Mode
                // to Horizontal.
                if (vrectLeft.IntersectsWith(vLeft))
                {
                    Mode = AdsorptionMode.Horizontal;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = strokeRect.Left - rect.Left;
                    yOffset = 0;

                    return true;
                }

                if (vrectLeft.IntersectsWith(vRight))
                {
                    Mode = AdsorptionMode.Horizontal;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = strokeRect.Right - rect.Left;
                    yOffset = 0;

                    return true;
                }

                if (vrectRight.IntersectsWith(vLeft))
                {
                    Mode = AdsorptionMode.Horizontal;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = strokeRect.Left - rect.Right;
                    yOffset = 0;

                    return true;
                }

                if (vrectRight.IntersectsWith(vRight))
                {
                    Mode = AdsorptionMode.Horizontal;
                    MarkX = pt.X;
                    MarkY = pt.Y;

                    xOffset = strokeRect.Right - rect.Right;
                    yOffset = 0;

                    return true;
                }
            }
            // No capture: both offsets are zero, and Mode and the recorded pointer position are
            // left unchanged.
            xOffset = 0;
            yOffset = 0;

            return false;
        }

        public bool TryCaptureTo(UIElement e, Point pt)
        {
            return false;
        }

        /// <summary>
        /// Returns true when no snap is held or when the pointer has moved away from the snap. A
        /// Horizontal snap compares only X distance and a Vertical snap compares only Y distance.
        /// Example: MarkY is 200. At pt.Y 215 the distance is 15, which is at most 20, so the snap
        /// holds and the method returns false. At pt.Y 221 the distance is 21, so Mode becomes None
        /// and the method returns true.
        /// </summary>
        public bool TryRelease(Point pt)
        {
            if (Mode == AdsorptionMode.Horizontal)
            {
                if (Math.Abs(pt.X - MarkX) > LeaveThreshold)
                {
                    Mode = AdsorptionMode.None;

                    return true;
                }

                else
                    return false;
            }

            if (Mode == AdsorptionMode.Vertical)
            {
                if (Math.Abs(pt.Y - MarkY) > LeaveThreshold)
                {
                    Mode = AdsorptionMode.None;

                    return true;
                }

                return false;
            }

            // Any Mode other than Horizontal or Vertical counts as already released.
            return true;
        }

        protected void OnEnableChanged(EventArgs args)
        {
            EnableChanged?.Invoke(this, args);
        }

        protected void OnAdsorptionModeChanged(EventArgs args)
        {
            AdsorptionModeChanged?.Invoke(this, args);
        }
    }

    public class BoundChangedArgs : EventArgs
    {
        public Rect To { get; private set; }

        public BoundChangedArgs(Rect to)
        {
            To = to;
        }
    }

    /// <summary>
    /// A button that opens its own ContextMenu when clicked, placed relative to the button.
    /// StaysOpen is set to false, so the menu closes once the user clicks elsewhere. The click is
    /// marked handled even when there is no menu.
    /// </summary>
    public class ContextThumb : Button
    {
        public ContextThumb()
        {
            Click += ContextThumb_Click;
        }

        private void ContextThumb_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ContextMenu != null)
            {
                ContextMenu.StaysOpen = false;
                ContextMenu.PlacementTarget = this;
                ContextMenu.IsOpen = true;
            }

            e.Handled = true;
        }
    }

    public class CopyThumb : Thumb
    {
        public CopyThumb()
        {

        }
    }

    public class RectEventArgs : EventArgs
    {
        public Rect Rect { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RectEventArgs(Rect rect)
        {
            Rect = rect;
        }
    }
}

namespace Whiteboard2.Core
{
    /// <summary>
    /// Shared routed commands, keyed by name. Each command is created on first access and cached,
    /// so every read of a property returns the same instance. WPF command bindings match commands
    /// by instance, so this reuse is what lets handlers and triggers find each other. Each command
    /// is created with no text, name or input gestures.
    /// </summary>
    public static class UiCommands
    {
        private static readonly Dictionary<string, RoutedUICommand> Commands = new Dictionary<string, RoutedUICommand>();

        #region 常规命令

        /// <summary>
        /// 打开文档
        /// </summary>
        public static RoutedUICommand Open
        {
            get { return GetCommand("Open"); }
        }
        /// <summary>
        /// 保存
        /// </summary>
        public static RoutedUICommand Save
        {
            get { return GetCommand("Save"); }
        }
        /// <summary>
        /// 另存为
        /// </summary>
        public static RoutedUICommand SaveAs
        {
            get { return GetCommand("SaveAs"); }
        }
        /// <summary>
        /// 关闭文档
        /// </summary>
        public static RoutedUICommand Close
        {
            get { return GetCommand("Close"); }
        }
        /// <summary>
        /// 改变当前工具
        /// </summary>
        public static RoutedUICommand ChangeTool
        {
            get { return GetCommand("ChangeTool"); }
        }
        /// <summary>
        /// 添加辅助
        /// </summary>
        public static RoutedUICommand AddAssist
        {
            get { return GetCommand("AddAssist"); }
        }
        /// <summary>
        /// 添加页面
        /// </summary>
        public static RoutedUICommand AddPage
        {
            get { return GetCommand("AddPage"); }
        }
        /// <summary>
        /// 删除页面命令
        /// </summary>
        public static RoutedUICommand DelPage
        {
            get { return GetCommand("DelPage"); }
        }
        /// <summary>
        /// 清除页面
        /// </summary>
        public static RoutedUICommand ClearPage
        {
            get { return GetCommand("ClearPage"); }
        }
        /// <summary>
        /// 跳转到某页命令
        /// </summary>
        public static RoutedUICommand GotoPage
        {
            get { return GetCommand("GotoPage"); }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public static RoutedUICommand Delete
        {
            get { return GetCommand("Delete"); }
        }
        /// <summary>
        /// 复制
        /// </summary>
        public static RoutedUICommand Copy
        {
            get { return GetCommand("Copy"); }
        }
        /// <summary>
        /// 粘贴
        /// </summary>
        public static RoutedUICommand Paste
        {
            get { return GetCommand("Paste"); }
        }
        /// <summary>
        /// 发送
        /// </summary>
        public static RoutedUICommand Send
        {
            get { return GetCommand("Send"); }
        }
        /// <summary>
        /// 设置背景
        /// </summary>
        public static RoutedUICommand SetBackground
        {
            get { return GetCommand("SetBackground"); }
        }
        /// <summary>
        /// 显示背景
        /// </summary>
        public static RoutedUICommand ShowBackGround
        {
            get { return GetCommand("ShowBackGround"); }
        }
        /// <summary>
        /// 撤销
        /// </summary>
        public static RoutedUICommand Undo
        {
            get { return GetCommand("Undo"); }
        }
        /// <summary>
        /// 恢复
        /// </summary>
        public static RoutedUICommand Redo
        {
            get { return GetCommand("Redo"); }
        }
        /// <summary>
        /// 图层偏移
        /// </summary>
        public static RoutedUICommand LayerOffset
        {
            get { return GetCommand("LayerOffset"); }
        }
        /// <summary>
        /// 选择命令
        /// </summary>
        public static RoutedUICommand Select
        {
            get { return GetCommand("Select"); }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public static RoutedUICommand Export
        {
            get { return GetCommand("Export"); }
        }
        /// <summary>
        /// 截图
        /// </summary>
        public static RoutedUICommand CaptureScreen
        {
            get { return GetCommand("CaptureScreen"); }
        }
        /// <summary>
        /// 返回office
        /// </summary>
        public static RoutedUICommand WbReturnToOs
        {
            get { return GetCommand("WbReturnToOS"); }
        }
        /// <summary>
        /// 全屏
        /// </summary>
        public static RoutedUICommand FullScreenWb
        {
            get { return GetCommand("FullScreenWb"); }
        }

        /// <summary>
        /// 新建页面命令
        /// </summary>
        public static RoutedUICommand AddPageTool
        {
            get { return GetCommand("AddPageTool"); }
        }

        /// <summary>
        /// 滚动到新页或者滚动到新区域
        /// </summary>
        public static RoutedUICommand ScrollOrExtendPage
        {
            get { return GetCommand("ScrollOrExtendPage"); }
        }

        public static RoutedUICommand SwitchScreen
        {
            get { return GetCommand("SwitchScreen"); }
        }
        #endregion

        /// <summary>
        /// Returns null for a blank name. Otherwise it creates the command the first time a name is
        /// asked for and returns the cached instance after that. Names are compared with the
        /// dictionary's default case-sensitive comparison.
        /// </summary>
        private static RoutedUICommand GetCommand(string strCmdName)
        {
            if (string.IsNullOrWhiteSpace(strCmdName))
                return null;

            if (!Commands.ContainsKey(strCmdName))
            {
                Commands.Add(strCmdName, new RoutedUICommand());
            }

            return Commands[strCmdName];
        }
    }

    /// <summary>
    /// Static defaults shared across the whole process, which callers can change at run time.
    /// ToDefault resets only the background colour and the background type. Every other option
    /// keeps its last assigned value.
    /// </summary>
    public class WbCoreOptions
    {
        public static Color DefaultBackgroundColor { get; set; } = Color.FromRgb(0, 80, 0);
        public static Color DefaultBackgroundPenColor { get; set; } = Color.FromRgb(255, 0, 0);
        public static string DefaultBackgroundImageFile { get; set; }
        public static string DefaultBackgroundImageData { get; set; }
        public static string DefaultSelectedShapeName { get; set; }

        public static string DefaultTextFront { get; set; } = "宋体";
        public static int DefaultTextFrontSize { get; set; } = 60;
        public static BackGroundTypes DefaultBackGroundTypes { get; set; } = BackGroundTypes.PureColor;
        public static Color DefaultPenColor { get; set; } = Color.FromRgb(255, 0, 0);
        public static Color DefaultFillColor { get; set; } = Colors.Transparent;
        public static double DefaultStrokeSize { get; set; } = 4;
        public static LineType DefaultLineStyle { get; set; } = LineType.Type01;
        public static int BackgroundShapeUnitWidth { get; set; } = 256;
        public static int BackgroundShapeUnitHeight { get; set; } = 256;
        /// <summary>壁纸背景的布局方式</summary>
        public static BackGroundLayoutTypes DefaultBackGroundLayoutType { get; set; } = BackGroundLayoutTypes.Tile;

        public static void ToDefault()
        {
            DefaultBackgroundColor = Color.FromRgb(0, 80, 0);
            DefaultBackGroundTypes = BackGroundTypes.PureColor;
        }
    }

    /// <summary>
    /// Bindable placement and bitmap data for one image on the board. Each setter returns early
    /// when the value has not changed, so PropertyChanged is raised only for real changes.
    /// </summary>
    public class WhiteBoardImage : NotificationObject
    {
        private BitmapSource imageSource;
        /// <summary>
        /// 位图数据
        /// </summary>
        public BitmapSource BitmapSource
        {
            get { return imageSource; }
            set
            {
                // Object.Equals compares by reference unless the bitmap type overrides Equals.
                if (Object.Equals(imageSource, value))
                    return;

                imageSource = value;
                OnPropertyChanged("BitmapSource");
            }
        }

        private double left;
        public double Left
        {
            get { return left; }
            set
            {
                if (left == value)
                    return;

                left = value;
                OnPropertyChanged("Left");
            }
        }

        private double top;
        public double Top
        {
            get { return top; }
            set
            {
                if (top == value)
                    return;

                top = value;
                OnPropertyChanged("Top");
            }
        }

        private double width;
        public double Width
        {
            get { return width; }
            set
            {
                if (width == value)
                    return;

                width = value;
                OnPropertyChanged("Width");
            }
        }

        private double height;
        public double Height
        {
            get { return height; }
            set
            {
                if (height == value)
                    return;

                height = value;
                OnPropertyChanged("Height");
            }
        }
    }

    public static class RectHelper
    {
        /// <summary>
        /// An empty rectangle returns (0,0) instead of a centre computed from the non-finite
        /// coordinates of Rect.Empty.
        /// </summary>
        public static Point CenterPoint(this Rect rect)
        {
            if(rect.IsEmpty)
            {
                return new Point(0, 0);
            }
            else
            {
                return new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
            }
        }

        /// <summary>
        /// Builds a matrix that maps rectSrc onto rectDst. It moves the source origin to zero,
        /// scales by the ratio of the sizes, moves the result to the destination origin, and can
        /// then rotate by angle degrees around the destination centre. Each Matrix call appends its
        /// step, so the steps apply in that order. Example: src (10,10,20,20) and dst (0,0,40,40)
        /// send the point (30,30) to (20,20), then (40,40), then (40,40).
        /// </summary>
        public static Matrix GetTransformToRect(this Rect rectSrc, Rect rectDst, double angle = 0)
        {
            Matrix matrix = Matrix.Identity;

            matrix.Translate(-rectSrc.X, -rectSrc.Y);

            matrix.Scale(rectDst.Width / rectSrc.Width, rectDst.Height / rectSrc.Height);

            matrix.Translate(rectDst.X, rectDst.Y);

            // Angles smaller than 0.0001 in magnitude are treated as no rotation.
            if (Math.Abs(angle) > 0.0001)
            {
                Point ptCenter = rectDst.CenterPoint();
                matrix.RotateAt(angle, ptCenter.X, ptCenter.Y);
            }

            return matrix;
        }

        /// <summary>
        /// Axis-aligned bounding box of the points. A null or empty list returns Rect.Empty. A
        /// single point gives a zero-size rectangle at that point. Example: the points (3,5), (1,8)
        /// and (4,2) give X=1, Y=2, Width=3, Height=6.
        /// </summary>
        public static Rect GetPointsRect(this List<Point> points)
        {
            if (points == null || !points.Any())
                return Rect.Empty;
            
            // Starts from the first point with zero size. The minimum corner is widened in place,
            // while the maximum corner is tracked separately and turned into Width and Height
            // after the loop.
            Rect rectBound = new Rect(points.First().X, points.First().Y, 0, 0);
            var maxX = rectBound.X;
            var maxY = rectBound.Y;
            foreach (var point in points)
            {
                rectBound.X = Math.Min(rectBound.X, point.X);
                rectBound.Y = Math.Min(rectBound.Y, point.Y);
                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }

            rectBound.Width = maxX - rectBound.X;
            rectBound.Height = maxY - rectBound.Y;

            return rectBound;
        }
    }
}
