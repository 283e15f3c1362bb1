/*
 * Previews where a dragged note would land on a staff. While the pointer is inside the staff
 * bounds, widened sideways, OnRender draws a red notehead snapped to the nearest line or space. It
 * also draws a short red stroke for each ledger position passed above or below the staff, and
 * stores the snapped position in NoteLine. UpdatePosition records each new pointer point and
 * invalidates the visual so WPF renders again. NoteLine moves by one per half spacing, growing
 * downward and going negative above _upOneLineY.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Music.MusicXml.Configure;
using Music.Staff.Common;

namespace Music.Staff.Adorner;

public class DragAdorner : System.Windows.Documents.Adorner
{
    private Point _mousePoint;
    private Rect _rectBound;
    private readonly double _linePadding = 3.0 * Defaults.Scale;

    private readonly Lazy<ushort> _notehead = new(() => GetGlyphIndexOfCharacter("\uE0A4"));
    private readonly Lazy<GlyphTypeface> _gtf = new(GetGlyphTypeface);
    private readonly SolidColorBrush _lineBrush = Brushes.Red;
    private readonly SolidColorBrush _noteBrush = Brushes.Red;
    private double _upOneLineY;
    /// <summary>
    /// One line-to-line spacing; every snap step is half of it.
    /// </summary>
    private readonly double _noteHeight = 9.0f * Defaults.Scale;
    private readonly double _lineHeight = 1.0;
    private double _lineX;
    private double _lineWidth;

    /// <summary>
    /// Last snapped position; it stays 99 until the first render inside the bounds and is kept
    /// unchanged while the pointer is outside them.
    /// </summary>
    public int NoteLine { get; set; } = 99;

    public DragAdorner(UIElement adornedElement, Rect rectBound, Point mousepoint, double upOneLineY) : base(adornedElement)
    {
        this._rectBound = rectBound;
        this._mousePoint = mousepoint;
        this._upOneLineY = upOneLineY;
        _lineX = rectBound.X - _linePadding;
        _lineWidth = _noteHeight + 2 * _linePadding;
    }

    public void UpdatePosition(Point location)
    {
        _mousePoint = location;
        InvalidateVisual();
    }
    protected override void OnRender(DrawingContext dc)
    {
        var y = _upOneLineY;
        // Six spacings below _upOneLineY. Between y and y1 the row is computed directly; beyond
        // them the code steps one spacing per ledger stroke.
        var y1 = _upOneLineY + 6 * _noteHeight;
        if (_mousePoint.X >= _rectBound.X - 2 * _noteHeight && _mousePoint.X <= _rectBound.X + _rectBound.Width + 2 * _noteHeight && _mousePoint.Y >= _rectBound.Y && _mousePoint.Y <= _rectBound.Y + _rectBound.Height)
        {
            int line = 0;
            Point pt;
            if (_mousePoint.Y < y)
            {
                // Stops once y ≤ pointer < y + spacing. E.g. spacing 9, y 100, pointer 97: one
                // stroke at 100, y becomes 91, 97 − 91 = 6 ≥ 4.5, so the note sits at 100 with
                // NoteLine -1.
                while (_mousePoint.Y < y)
                {
                    dc.DrawRectangle(_lineBrush, null, new Rect(new Point(_lineX, y), new Size(_lineWidth, _lineHeight)));
                    line++;
                    y -= _noteHeight;
                }
                if (_mousePoint.Y - y >= _noteHeight / 2)
                {
                    pt = new Point(_rectBound.X, y + _noteHeight);
                    NoteLine = -(line - 1) * 2 - 1;
                }
                else
                {
                    pt = new Point(_rectBound.X, y + _noteHeight / 2);
                    NoteLine = -line * 2;
                }
            }
            else if (_mousePoint.Y > y1)
            {
                // E.g. spacing 9, y1 154, pointer 160: one stroke at 154, y1 becomes 163, 163 −
                // 160 = 3 ≤ 4.5, so the note sits at 158.5 with NoteLine 12.
                while (_mousePoint.Y > y1)
                {
                    dc.DrawRectangle(_lineBrush, null, new Rect(new Point(_lineX, y1), new Size(_lineWidth, _lineHeight)));
                    line++;
                    y1 += _noteHeight;
                }
                if (y1 - _mousePoint.Y <= _noteHeight / 2)
                {
                    pt = new Point(_rectBound.X, y1 - _noteHeight / 2);
                    NoteLine = line * 2 + 10;
                }
                else
                {
                    pt = new Point(_rectBound.X, y1 - _noteHeight);
                    NoteLine = line * 2 + 10 - 1;
                }
            }
            else
            {
                // The divisor uses the same exact spacing as the remainder below, so the row
                // chosen matches at any scale.
                line = Convert.ToInt32(Math.Floor((_mousePoint.Y - y) / _noteHeight));
                // E.g. spacing 9, y 100, pointer 125: row 2, remainder 7 ≥ 4.5, note at 127,
                // NoteLine 5; pointer 120 leaves remainder 2, note at 122.5, NoteLine 4.
                if (_mousePoint.Y - y - line * _noteHeight >= _noteHeight / 2)
                {
                    // Row 5 borders y1, so its lower half stays at NoteLine 10 instead of 11.
                    if (line == 5)
                    {
                        pt = new Point(_rectBound.X, y + (line + 0.5) * _noteHeight);
                        NoteLine = line * 2;
                    }
                    else
                    {
                        pt = new Point(_rectBound.X, y + (line + 1) * _noteHeight);
                        NoteLine = line * 2 + 1;
                    }
                }
                else
                {
                    // Row 6 arises only with the pointer exactly on y1; holding rows 5 and 6 at 9
                    // here keeps this branch within 0 through 10.
                    if (line == 5 || line == 6)
                    {
                        pt = new Point(_rectBound.X, y + (line) * _noteHeight);
                        NoteLine = 9;
                    }
                    else
                    {
                        pt = new Point(_rectBound.X, y + (line + 0.5) * _noteHeight);
                        NoteLine = line * 2;
                    }
                }
            }
            var noteRun = new GlyphRun(
                _gtf.Value,
                0,
                false,
                34.0f * Defaults.Scale,
                96.0f,
                [_notehead.Value],
                new Point(pt.X, pt.Y),
                new double[1],
                null,
                null,
                null,
                null,
                null,
                null);

            dc.DrawGlyphRun(_noteBrush, noteRun);
        }
    }
    private static ushort GetGlyphIndexOfCharacter(string symbolCharacter)
    {
        // 获取特定字符的 Unicode 码点
        var characterCode = symbolCharacter.ToCharArray().FirstOrDefault();

        // 获取字符和它对应的字形索引
        TypeFaces.BravuraMusicFont.TryGetGlyphTypeface(out var glyphTypeface);
        glyphTypeface.CharacterToGlyphMap.TryGetValue(characterCode, out var glyphIndex);
        // The index stays 0 when the character has no mapping.
        return glyphIndex;
    }
    private static GlyphTypeface GetGlyphTypeface()
    {
        TypeFaces.BravuraMusicFont.TryGetGlyphTypeface(out var glyphTypeface);
        return glyphTypeface;
    }
}
