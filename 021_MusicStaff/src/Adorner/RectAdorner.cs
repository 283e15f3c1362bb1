/*
 * Fills Rect over the adorned element in translucent blue, more opaque when built as a cursor;
 * setting Rect does not by itself redraw the adorner.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Music.Staff.Adorner;

public class RectAdorner : System.Windows.Documents.Adorner
{
    public Rect Rect { get; set; }

    // 使用 Lazy<T> 进行延迟初始化
    private readonly Lazy<SolidColorBrush> _regionBrush = new(() =>
        new SolidColorBrush(Color.FromArgb(50, 0, 0, 255)));

    private readonly Lazy<SolidColorBrush> _cursorBrush = new(() =>
        new SolidColorBrush(Color.FromArgb(100, 0, 0, 255)));

    private readonly bool _isCursor;

    public RectAdorner(UIElement adornedElement, Rect rect, bool isCursor = false) : base(adornedElement)
    {
        Rect = rect;
        // Each instance owns its own brushes, so freezing them here makes them immutable before
        // any render.
        _regionBrush.Value.Freeze();
        _cursorBrush.Value.Freeze();
        _isCursor = isCursor;
    }

    protected override void OnRender(DrawingContext dc)
    {
        dc.DrawRectangle(_isCursor ? _cursorBrush.Value : _regionBrush.Value, null, Rect);
    }
}
