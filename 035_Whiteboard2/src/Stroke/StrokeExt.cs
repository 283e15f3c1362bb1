/*
 * Extends the WPF ink stroke with a numeric id, a selection flag, a type tag and an extended
 * drawing-attributes object, and writes strokes to and reads them from XML. Ids come from one
 * static counter under a lock. New strokes take the next value, while strokes rebuilt from XML or
 * made through the internal constructor keep their id and push the counter past it. Changing the
 * selection or the fill color invalidates the stroke. While it is selected, DrawCore paints a
 * narrower, translucent white copy over it. StrokeExtFactory wraps the constructors and Parse
 * behind IStrokeFactory.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core;
using System.Windows.Ink;
using Whiteboard2.Utilities;
using System.Text;
using System.Globalization;
using System.Xml;
using Color = System.Windows.Media.Color;
using StrokeCollection = System.Windows.Ink.StrokeCollection;

namespace Whiteboard2.Stroke;

public class StrokeExt : System.Windows.Ink.Stroke
{
    /// <summary>
    /// Guards _lastId, so two threads asking for an id at once do not read the same counter value.
    /// </summary>
    private static readonly object Locker = new object();
    /// <summary>
    /// Next id to hand out; shared by all StrokeExt instances in the process.
    /// </summary>
    private static int _lastId = 0;

    private int _id;
    /// <summary>
    /// Cached selection overlay attributes, built lazily by InnerDrawingAttributes and cleared when
    /// the fill color changes or on Clone.
    /// </summary>
    private DrawingAttributesExt? _innerDrawingAttributes;
    private bool _isSelected;
    private bool _isAdded;
    private string _strokeType;
    private int _renderTimeTick = 0;
    private DrawingAttributesExt? _drawingAttributesExt;

    /// <summary>
    /// 笔画类型
    /// </summary>
    public virtual StrokeMode StrokeMode => StrokeMode.Writing;

    /// <summary>
    /// Id
    ///     只读属性,在初始化或 Clone 时进行设定
    /// </summary>
    public int Id
    {
        get => _id;
        private set
        {
            if (_id == value) return;
            _id = value;
            OnPropertyChanged(EventProperty.Id);
        }
    }

    public bool Selected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;
            _isSelected = value;
            OnPropertyChanged(EventProperty.Selected);
            // Selection changes how DrawCore paints, so the stroke must also be redrawn, not only
            // report the property.
            OnInvalidated(EventArgs.Empty);
        }
    }

    public bool IsAdded
    {
        get => _isAdded;
        set
        {
            if (_isAdded == value) return;
            _isAdded = value;
            OnPropertyChanged(EventProperty.IsAdded);
        }
    }

    /// <summary>
    /// 笔画类型, 用于 ClearByType 方法原地擦除;
    /// 即从笔画集合中查找对应 功能类型.
    /// 查找条件为: 是功能类型对应的 StrokeType 即将第一个满足此条件的笔画进行移除.
    /// </summary>
    public string StrokeType
    {
        get => _strokeType;
        set
        {
            // Ordinal comparison, so values that differ only by case count as a change.
            if (string.Equals(_strokeType, value, StringComparison.Ordinal)) return;
            _strokeType = value;
            OnPropertyChanged(EventProperty.StrokeType);
        }
    }

    public int RenderTimeTick
    {
        get => _renderTimeTick;
        set
        {
            if (_renderTimeTick == value) return;
            _renderTimeTick = value;
            OnPropertyChanged(EventProperty.RenderTimeTick);
        }
    }

    /// <summary>
    /// Internal DrawingAttributes, which is shared by Selection and StrokeCollectionExt.
    ///     保存数据写这个
    /// </summary>
    public DrawingAttributesExt? DrawingAttributesExt
    {
        get => _drawingAttributesExt;
        private set
        {
            if (Equals(_drawingAttributesExt, value)) return;
            _drawingAttributesExt = value;
            OnPropertyChanged(EventProperty.InnerDrawingAttributes);
            OnPropertyChanged(EventProperty.DrawingAttributesExt);
            // Only the new value is subscribed; the handler drops the cached overlay so it follows
            // color edits.
            if (_drawingAttributesExt != null) _drawingAttributesExt.FillColorChanged += DrawingAttributesExt_FillColorChanged;
        }
    }

    protected DrawingAttributesExt? InnerDrawingAttributes
    {
        get
        {
            // Built once from DrawingAttributesExt, which must be non-null here. Example:
            // StrokeSizeZoom 1.0 becomes 0.9 and the color is white at alpha 143 of 255, so it
            // draws as a narrower translucent light line inside the stroke.
            if (_innerDrawingAttributes is null)
            {
                _innerDrawingAttributes = DrawingAttributesExt.Clone();
                _innerDrawingAttributes.StrokeSizeZoom *= 0.9f;
                _innerDrawingAttributes.Color = Color.FromArgb(143, 255, 255, 255);
            }

            return _innerDrawingAttributes;
        }
    }

    /// <summary>
    /// Written as the StrokeClass attribute by WriteToXml; subclasses override it to tag their own
    /// type. Parse does not read it back.
    /// </summary>
    public virtual string StrokeClass => "WbCore_MT.Src.Core.StrokeExt";

    /// <summary>
    /// The same object is passed to the base stroke and stored as DrawingAttributesExt, so edits
    /// through either reach rendering.
    /// </summary>
    public StrokeExt(StylusPointCollection points, DrawingAttributesExt attr) : base(points, attr!)
    {
        DrawingAttributesExt = attr;
        // A new stroke takes the next id. The internal constructor keeps a given id and moves the
        // counter past it.
        Id = InitId();
    }

    internal StrokeExt(StylusPointCollection points, DrawingAttributesExt attr, int id) : base(points, attr)
    {
        DrawingAttributesExt = attr;
        Id = id;
        lock (Locker)
        {
            // Example: counter 5 and id 9 set the counter to 10, while id 3 leaves it at 5, so the
            // counter never moves backwards here.
            if (_lastId <= id) _lastId = id + 1;
        }
    }

    private void DrawingAttributesExt_FillColorChanged(object? sender, EventArgs e)
    {
        // Dropping the cache makes InnerDrawingAttributes rebuild from the current attributes on
        // the next draw.
        _innerDrawingAttributes = null;
        OnInvalidated(EventArgs.Empty);
    }

    public static void ResetIdManager()
    {
        lock (Locker)
        {
            // Ids handed out afterwards start again at 0 and can match ids of strokes that still
            // exist.
            _lastId = 0;
        }
    }

    #region 几何操作
    /// <summary>
    /// 笔画起点是否被指定坐标选中
    /// </summary>
    /// <param name="pt"></param>
    /// <returns></returns>
    public bool IsStartAt(Point pt)
    {
        var sp = StylusPoints[0];
        // The hit area is a square, not a circle: both axes must be within 2.1 units. Example: a
        // start at (10,10) matches (12,11) but not (12.2,10). A WPF stroke always holds at least
        // one point, so index 0 exists.
        return Math.Abs(sp.X - pt.X) < 2.1 && Math.Abs(sp.Y - pt.Y) < 2.1;
    }

    /// <summary>
    /// 获取笔画绘制区域边界. <br />
    /// 这个对快速进行撤销/还原/保存很有必要
    ///     因为绘制笔画时可能由于画布的大小影响到笔画的真实区域
    /// </summary>
    /// <returns></returns>
    public virtual Rect GetShowBounds()
    {
        // Base strokes report their geometric bounds; subclasses override this to report a
        // different display area.
        return GetBounds();
    }
    #endregion

    #region 操作 XML 序列化

    public virtual void WriteToXml(XmlElement xe)
    {
        var doc = xe.OwnerDocument;
        if (doc is null) throw new ApplicationException(@"无法获取 OwnerDocument");
        var xStroke = doc.CreateElement(@"OneStroke");
        // 数据使用者可在此处定义不同的笔画类, 然后定义好处理方式即可在 CRDT 替换类似的笔画类;
        xStroke.SetAttribute("StrokeClass", this.StrokeClass);
        xStroke.SetAttribute("StrokeId", Id.ToString());
        // A blank type is replaced by the pencil type and stored on the stroke itself, so saving
        // can raise a property change.
        if (string.IsNullOrWhiteSpace(StrokeType)) StrokeType = "WbCore_MT.FunTypePencil";
        xStroke.SetAttribute("StrokeType", StrokeType);
        // 写入笔画属性 NOTE 使用 Attribute
        DrawingAttributesExt.WriteToXml(xStroke);
        // 写入笔画的路径点
        var xStrokePath = doc.CreateElement(@"PtPath");
        // Points are written as x,y,pressure triples joined by ';' in invariant culture, so the
        // decimal point is always '.' and Parse reads it on any locale. Example: (1.5,2,0.5) and
        // (3,4,0.5) give "1.5,2,0.5;3,4,0.5".
        var strPath = new StringBuilder();
        foreach (var sp in this.StylusPoints)
            if (strPath.Length == 0)
                strPath.AppendFormat(CultureInfo.InvariantCulture, @"{0},{1},{2}", sp.X, sp.Y, sp.PressureFactor);
            else
                strPath.AppendFormat(CultureInfo.InvariantCulture, @";{0},{1},{2}", sp.X, sp.Y, sp.PressureFactor);
        xStrokePath.SetAttribute("path", strPath.ToString());
        xStroke.AppendChild(xStrokePath);
        strPath.Clear();
        xe.AppendChild(xStroke);
    }

    /// <summary>
    /// 简单序列化
    /// </summary>
    /// <param name="xe"></param>
    public virtual void SaveSimple(XmlElement xe)
    {
        // Writes only the element and its id. Parse cannot rebuild a stroke from this, because it
        // requires a PtPath child.
        var doc = xe.OwnerDocument;
        if (doc is null) throw new ApplicationException(@"无法获取 OwnerDocument");
        var xStroke = doc.CreateElement("OneStroke");
        xStroke.SetAttribute("StrokeId", Id.ToString());
        xe.AppendChild(xStroke);
    }

    /// <summary>
    /// 还原序列化数据
    /// </summary>
    /// <param name="xe"></param>
    /// <returns></returns>
    public static StrokeExt Parse(XmlElement xe)
    {
        var attr = new DrawingAttributesExt();
        // A missing or non-numeric StrokeId makes int.Parse throw.
        int strokeId = int.Parse(xe.GetAttribute("StrokeId"));
        string strokeType = xe.GetAttribute("StrokeType");

        // Without a DrawingAttributes child, the stroke keeps default attributes.
        if (xe.SelectSingleNode("DrawingAttributes") is XmlElement xDrawingAttr)
            attr.Load(xDrawingAttr);

        var sts = new StylusPointCollection();
        if (xe.SelectSingleNode("PtPath") is not XmlElement xStrokePath)
            throw new Exception(@"丢失笔画中的点信息");

        var aryPath = xStrokePath.GetAttribute("path").Split(';');
        foreach (var strPt in aryPath)
        {
            var pt = strPt.Split(',');
            // Each field that fails to parse keeps its default of 0, 0 or 0.5 pressure. A segment
            // with fewer than three comma parts, an empty path included, throws
            // IndexOutOfRangeException.
            var sp = new StylusPoint(0, 0, 0.5f);
            if (double.TryParse(pt[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double tmp)) sp.X = tmp;
            if (double.TryParse(pt[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp)) sp.Y = tmp;
            if (float.TryParse(pt[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float tmpF)) sp.PressureFactor = tmpF;
            sts.Add(sp);
        }

        // Keeps the saved id. The id counter is moved past it.
        return new StrokeExt(sts, attr, strokeId) {StrokeType = strokeType};
    }
    #endregion

    private static int InitId()
    {
        int tmp;
        // Post-increment under the lock: with the counter at 4, this returns 4 and leaves 5.
        lock (Locker) tmp = _lastId++;
        return tmp;
    }

    public void RefreshId()
    {
        // Gives this stroke a new id from the shared counter and raises an Id change.
        Id = InitId();
    }

    #region 克隆
    public StrokeExt Clone()
    {
        if (base.Clone() is StrokeExt stroke)
        {
            // The copy is a distinct stroke, so it takes a fresh id instead of the source's.
            stroke.Id = InitId();
            // Clearing the field makes the setter below see a change from null. It then always
            // stores the copy and subscribes the clone to its FillColorChanged, whatever Equals
            // returns for the two attribute objects.
            stroke._drawingAttributesExt = null;
            stroke._innerDrawingAttributes = null;
            var attr = DrawingAttributesExt?.Clone();
            stroke.DrawingAttributesExt = attr;
            // The base stroke renders with DrawingAttributes, so pointing it at the same copy
            // keeps rendering and the extended attributes in one object.
            if (attr != null) stroke.DrawingAttributes = attr;
            return stroke;
        }

        throw new ApplicationException(@"Clone失败,克隆结果不为 StrokeExt 类型的对象.");
    }
    #endregion

    #region 绘图
    protected override void DrawCore(DrawingContext? dc, DrawingAttributes? drawingAttributes)
    {
        // Copies StrokeSize to the cached overlay, which otherwise keeps the size it had when it
        // was built.
        if (Math.Abs(InnerDrawingAttributes!.StrokeSize - DrawingAttributesExt!.StrokeSize) > 0.0001)
            InnerDrawingAttributes.StrokeSize = DrawingAttributesExt.StrokeSize;
        // The loop body runs once: it leaves by break when the stroke is not selected and by
        // return after the overlay. A selected stroke is drawn normally first, then the overlay is
        // drawn on top.
        for (var i = 0; i < 3; i++)
        {
            base.DrawCore(dc, drawingAttributes);
            if (!Selected) break;
            base.DrawCore(dc, InnerDrawingAttributes);
            return;
        }
    }

    public void Refresh()
    {
        // Asks listeners to repaint without changing any property.
        OnInvalidated(EventArgs.Empty);
    }

    protected void OnPropertyChanged(string propertyName)
    {
        // Wraps the name for Stroke's protected OnPropertyChanged overload.
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
    #endregion
}

/// <summary>
/// Adapts StrokeExt construction to IStrokeFactory. The XML overload keeps the saved id; the others
/// take new ids from the shared counter.
/// </summary>
public class StrokeExtFactory : IStrokeFactory
{
    public StrokeExt? Create(XmlElement xStroke)
    {
        return StrokeExt.Parse(xStroke);
    }

    public StrokeExt? Create(DrawingAttributesExt drawingAttributesExt, StylusPointCollection spc)
    {
        return new StrokeExt(spc, drawingAttributesExt);
    }

    public StrokeExt? Create(DrawingAttributesExt drawingAttributesExt, Point startP)
    {
        // Starts a stroke with one point at the given position, using StylusPoint's default
        // pressure.
        var sp = new StylusPoint(startP.X, startP.Y);
        var spc = new StylusPointCollection { sp };
        return new StrokeExt(spc, drawingAttributesExt);
    }

    public StrokeExt? Create(DrawingAttributesExt drawingAttributesExt, double pX, double pY)
    {
        var sp = new StylusPoint(pX, pY);
        var spc = new StylusPointCollection { sp };
        return new StrokeExt(spc, drawingAttributesExt);
    }
}
