/*
 * Keeps the current selection of strokes and canvas elements, shows one SelectionAdorner around
 * their combined rectangle, and turns the adorner's drag events into changes on the canvas. Select
 * or a drag-copy fills the lists, then Show attaches the adorner at that rectangle; each Moving
 * step maps the content from _lastRect to the new rectangle, and Moved or RotateEnd records one
 * undo command for the whole gesture. The gesture fields below carry state between events and are
 * reset when the gesture ends. Refresh fits the adorner again after outside changes such as undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Xml;
using Whiteboard2.Core.UndoRedo;
using Whiteboard2.Stroke;

namespace Whiteboard2.Core.Selection
{
    /// <summary>
    /// 选择服务: marks the strokes and elements inside a rectangle, shows the selection adorner
    /// around them, and moves, resizes, rotates or drag-copies them as the adorner is dragged,
    /// recording each change for undo.
    /// </summary>
    public class SelectService
    {
        private readonly InkCanvasExt _ink;
        private readonly SelectionAdorner _adorner;
        /// <summary>
        /// The live selection; every stroke added here also gets StrokeExt.Selected set, and Clear
        /// and Refresh unset it on removal.
        /// </summary>
        private readonly StrokeCollection _strokes = new StrokeCollection();
        /// <summary>
        /// Elements whose whole rectangle lay inside the selection rectangle.
        /// </summary>
        private readonly List<UIElement> _elements = new List<UIElement>();
        /// <summary>
        /// Where the selection stands now; each Moving maps the content from here to the new rect.
        /// </summary>
        private Rect _lastRect = Rect.Empty;
        /// <summary>
        /// Element top-left corners as they stood when the current move began; taken on the first
        /// Moving, handed to the undo command by Moved, then set back to null.
        /// </summary>
        private Point[] _leftTopsAtStart;
        /// <summary>
        /// Sum of the rotation steps of the current gesture, in degrees.
        /// </summary>
        private double _rotateAngle;
        /// <summary>
        /// Centre of the current rotation, taken from the adorner on its first step; null between
        /// gestures.
        /// </summary>
        private Point? _rotateCentre;

        /// <summary>
        /// One adorner is made here and reused for every selection; Clear only detaches it from the
        /// adorner layer.
        /// </summary>
        public SelectService(InkCanvasExt ink)
        {
            _ink = ink;
            _adorner = new SelectionAdorner(ink) { SelectService = this };
            _adorner.Moving += Adorner_Moving;
            _adorner.Moved += Adorner_Moved;
            _adorner.Rotating += Adorner_Rotating;
            _adorner.RotateEnd += Adorner_RotateEnd;
            _adorner.CopyData += Adorner_CopyData;
        }

        /// <summary>
        /// Returns the live collection, not a copy, so callers see later selection changes.
        /// </summary>
        public StrokeCollection SelectedStrokes => _strokes;

        /// <summary>
        /// Snapping applies when a selected stroke has snap points.
        /// </summary>
        public bool IsAdsorbable => _strokes.OfType<IAdsorbable>().Any();

        /// <summary>
        /// Snap points of the strokes that are not selected.
        /// </summary>
        public IEnumerable<Point> TargetPoints =>
            _ink.Strokes.Where(s => !_strokes.Contains(s)).OfType<IAdsorbable>().SelectMany(a => a.GetTargetPoints() ?? Array.Empty<Point>());

        /// <summary>
        /// Snap points of the selected strokes, where they stand now.
        /// </summary>
        public IEnumerable<Point> SelectedSpecialPoints =>
            _strokes.OfType<IAdsorbable>().SelectMany(a => a.GetTargetPoints() ?? Array.Empty<Point>());

        /// <summary>
        /// Clear runs first, so a new selection replaces the old one rather than adding to it.
        /// </summary>
        public void Select(Rect rect, StrokeCollection strokes, UIElementCollection elements)
        {
            Clear();
            // Only StrokeExt strokes can be selected; with Stroke.HitTest(Rect, int), 80 means at
            // least that percentage of the stroke must lie inside rect.
            foreach (var stroke in strokes.OfType<StrokeExt>().Where(s => s.HitTest(rect, 80)))
            {
                stroke.Selected = true;
                _strokes.Add(stroke);
            }
            foreach (UIElement element in elements)
            {
                // An element counts only when its whole rectangle is inside; a partial overlap
                // does not select it.
                if (rect.Contains(GetElementRect(element)))
                {
                    _elements.Add(element);
                }
            }
            // Show does nothing when nothing was hit, so an empty selection shows no adorner.
            Show();
        }

        public void Clear()
        {
            foreach (var stroke in _strokes.OfType<StrokeExt>())
            {
                stroke.Selected = false;
            }
            _strokes.Clear();
            _elements.Clear();
            _adorner.Hide();
            // Show checks Parent the same way before adding, so the adorner is in the layer at
            // most once.
            if (_adorner.Parent != null)
            {
                _ink.AdornerLayer?.Remove(_adorner);
            }
            // With _lastRect empty, a late Moving event is ignored by Adorner_Moving.
            _lastRect = Rect.Empty;
        }

        /// <summary>
        /// Fits the adorner to the selection again after its content was changed from outside,
        /// such as by undo. Strokes no longer on the page leave the selection.
        /// </summary>
        public void Refresh()
        {
            // ToList takes a snapshot because _strokes changes inside the loop; the cast holds
            // because only StrokeExt strokes are ever added.
            foreach (var stroke in _strokes.Where(s => !_ink.Strokes.Contains(s)).ToList())
            {
                ((StrokeExt)stroke).Selected = false;
                _strokes.Remove(stroke);
            }
            var rect = GetSelectionRect();
            if (rect.IsEmpty)
            {
                // Nothing left to frame, so the elements are dropped too and the adorner is
                // hidden.
                Clear();
                return;
            }
            // The next Moving step then maps from the refitted rectangle.
            _lastRect = rect;
            _adorner.SetRect(rect);
        }

        private void Show()
        {
            // On an empty rectangle or no adorner layer the lists stay filled but no adorner
            // appears.
            var rect = GetSelectionRect();
            if (rect.IsEmpty)
            {
                return;
            }
            var layer = _ink.AdornerLayer;
            if (layer == null)
            {
                return;
            }
            if (_adorner.Parent == null)
            {
                layer.Add(_adorner);
            }
            _lastRect = rect;
            _adorner.ShowAt(rect);
            _adorner.Update();
        }

        private Rect GetSelectionRect()
        {
            // Rect.Empty unioned with a rectangle gives that rectangle, so strokes at (0,0,10,10)
            // plus an element at (20,5,5,5) give (0,0,25,10).
            var rect = Rect.Empty;
            foreach (var stroke in _strokes.OfType<StrokeExt>())
            {
                rect.Union(stroke.GetShowBounds());
            }
            foreach (var element in _elements)
            {
                rect.Union(GetElementRect(element));
            }
            return rect;
        }

        /// <summary>
        /// An unset InkCanvas Left or Top reads as NaN and counts as 0: Left unset, Top 30, size
        /// 100×40 gives (0,30,100,40).
        /// </summary>
        private static Rect GetElementRect(UIElement element)
        {
            var left = InkCanvas.GetLeft(element);
            var top = InkCanvas.GetTop(element);
            return new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, element.RenderSize.Width, element.RenderSize.Height);
        }

        private Point[] GetLeftTops() => _elements.Select(e => GetElementRect(e).TopLeft).ToArray();

        /// <summary>
        /// Each step maps from the last rectangle, not the origin, so _lastRect must follow every
        /// step: dragging (0,0,100,100) to x 10 and then to x 25 moves the content by 10 and then
        /// by 15.
        /// </summary>
        private void Adorner_Moving(object sender, SelectionAdorner.MoveEventArgs e)
        {
            if (_lastRect.IsEmpty || e.NewRect.IsEmpty || e.NewRect == _lastRect)
            {
                return;
            }
            // ??= captures the start corners only on the first step of a gesture.
            _leftTopsAtStart ??= GetLeftTops();
            _ink.ResizeRotateStrokesUiElements(_strokes, _elements.ToArray(), _lastRect, e.NewRect, null, 0, null, null);
            _lastRect = e.NewRect;
        }

        private void Adorner_Moved(object sender, SelectionAdorner.MoveEventArgs e)
        {
            var oldLeftTops = _leftTopsAtStart;
            _leftTopsAtStart = null;
            // Comparing with OriginRect, the gesture's start, lets one undo command cover the
            // whole drag; a drag ending where it began records nothing.
            if (e.NewRect == e.OriginRect || e.NewRect.IsEmpty || e.OriginRect.IsEmpty)
            {
                return;
            }
            _ink.Page?.AddUndoCommand(new StrokesAndUiElementsMovedOrResizedOrRotated(_ink.Page.UndoRedoService, _ink,
                _strokes, _elements, e.NewRect, e.OriginRect, null, 0, null, GetLeftTops(), oldLeftTops));
            if (_ink.Page != null)
            {
                _ink.Page.IsModified = true;
            }
        }

        private void Adorner_Rotating(object sender, SelectionAdorner.RotatingEventArgs e)
        {
            var m = e.RotatingMatrix;
            _rotateCentre ??= _adorner.RectCenterPoint;
            // The angle of one step is the turn it gives the x axis: a 90-degree matrix maps (1,0)
            // to (0,1) and adds 90.
            _rotateAngle += Vector.AngleBetween(new Vector(1, 0), m.Transform(new Vector(1, 0)));
            // Only strokes turn here; elements are not transformed.
            _strokes.Transform(m, false);
        }

        private void Adorner_RotateEnd(object sender, EventArgs e)
        {
            // A net turn below 0.0001 degrees, such as turning back to the start, records no undo;
            // the rectangle is passed as both old and new.
            if (_rotateCentre.HasValue && Math.Abs(_rotateAngle) > 0.0001 && _ink.Page != null)
            {
                _ink.Page.AddUndoCommand(new StrokesAndUiElementsMovedOrResizedOrRotated(_ink.Page.UndoRedoService, _ink,
                    _strokes, _elements, _lastRect, _lastRect, _rotateCentre, _rotateAngle, null, null, null));
                _ink.Page.IsModified = true;
            }
            _rotateCentre = null;
            _rotateAngle = 0;
            // State is reset whether or not undo was recorded, and Refresh fits the adorner to the
            // turned bounds.
            Refresh();
        }

        /// <summary>
        /// Drag-copy: the selected strokes are pasted at the drop offset and become the selection.
        /// </summary>
        private void Adorner_CopyData(object sender, SelectionAdorner.CopyDataEventArgs e)
        {
            var page = _ink.Page;
            // The adorner's move is ended before the selection it belongs to is replaced.
            _adorner.EndMove();
            if (page == null)
            {
                return;
            }
            // Only the selected strokes are written out, so elements are not copied.
            var doc = new XmlDocument();
            var xeCopies = doc.CreateElement("WbCopies");
            doc.AppendChild(xeCopies);
            foreach (var stroke in _strokes.OfType<StrokeExt>())
            {
                stroke.WriteToXml(xeCopies);
            }
            // Pasted strokes are found as those absent from this snapshot, which relies on Paste
            // adding new stroke objects.
            var before = new HashSet<System.Windows.Ink.Stroke>(page.Strokes);
            page.Paste(doc.OuterXml, e.XOffset, e.YOffset);
            var pasted = new StrokeCollection(page.Strokes.Where(s => !before.Contains(s)));
            // The originals are unselected; the pasted strokes become the selection.
            Clear();
            foreach (var stroke in pasted.OfType<StrokeExt>())
            {
                stroke.Selected = true;
                _strokes.Add(stroke);
            }
            Show();
        }
    }
}
