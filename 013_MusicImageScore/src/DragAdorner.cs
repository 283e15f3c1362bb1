/*
 * Draws a snap preview over a canvas while a note is dragged. When the pointer is inside the
 * bounding rectangle, it outlines that rectangle and paints an ellipse with a note image at the
 * note border's horizontal center and at the Y of the nearest line. Callers pass pointer positions
 * to Update, which forces a re-render, and OnRender refreshes LineIndex.
 */
using Music.ImageScore.Drawing;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Music.ImageScore
{
    public class DragAdorner: Adorner
    {
        private Rect _rectBound;
        private Point _curPoint;
        private readonly double _lineSpacing;

        private readonly NoteBorder _noteBorder;

        private readonly List<NoteLineInfo> _noteLineInfoList;

        private readonly IReadOnlyList<ImageBrush> _noteImageBrushes;

        public DragAdorner(Canvas adornedElement, NoteBorder adornerElement, Rect rectBound, Point startPoint, Point curPoint,
            double lineSpacing, List<NoteLineInfo> noteLineInfoList, IReadOnlyList<ImageBrush> noteImageBrushes) 
            : base(adornedElement)
        {
            _rectBound = rectBound;
            _curPoint = curPoint;
            this._noteBorder = adornerElement;
            _lineSpacing = lineSpacing;
            _noteLineInfoList = noteLineInfoList;
            _noteImageBrushes = noteImageBrushes;
            // LineIndex is set from the start point so it has a value before any render.
            LineIndex = GetLineIndex(startPoint);
        }

        public int LineIndex { get; set; }
        public void Update(Point newPoint)
        {
            this._curPoint = newPoint;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (_rectBound.Contains(_curPoint))
            {
                dc.DrawRectangle(null, new Pen(new SolidColorBrush(Color.FromRgb(238, 120, 0)), 2),
                    _rectBound);
                // LineIndex changes only while the pointer is inside the rectangle; outside it,
                // the last snapped line is kept.
                LineIndex = GetLineIndex(_curPoint);
                var newPoint = new Point(_noteBorder.CenterPoint.X, _noteLineInfoList[LineIndex].Y);
                // JianPuNumber selects the brush, so it must be below the brush list's Count.
                var number = _noteLineInfoList?[LineIndex].JianPuNumber ?? 0;
                // The radii are half the border size, so a 20 by 20 border gives radius 10 and the
                // preview matches the note's size.
                dc.DrawEllipse(_noteImageBrushes[number], null, newPoint,  _noteBorder.Width / 2,_noteBorder.Height / 2);
            }
        }

        private int GetLineIndex(Point point)
        {
            // MinBy picks the earliest of the lines tied for the smallest distance, e.g. a pointer
            // exactly midway between two lines. The list must not be empty.
            var line = _noteLineInfoList.MinBy(v => Math.Abs(v.Y - point.Y));
            // IndexOf turns the chosen line back into the position that OnRender uses to index the
            // list.
            return _noteLineInfoList.IndexOf(line);
        }
    }
}
