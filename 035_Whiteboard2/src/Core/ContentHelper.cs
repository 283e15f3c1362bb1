/*
 * Gives ink objects a numeric ID held in an attached property, and extends the ink drawing
 * attributes with a stroke size, a zoom and a fill colour. The stroke size and zoom together set
 * the pen's width and height. IDs come from one static counter shared by all callers.
 * InitContentId draws a new number only while the object still has a value of 0 or below, so
 * repeated calls return the same ID. WriteToXml stores the settings as attributes of a child XML
 * element, and Load reads them back from such an element.
 */
using System;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Xml;

namespace Whiteboard2.Core
{
    /// <summary>
    /// 这是笔迹 的Content原帮助类，给笔迹附加 唯一的ID标识。
    /// </summary>
    class ContentHelper
    {
        /// <summary>
        /// 笔迹的ID计数器
        /// </summary>
        private static int _contentId = 1;

        /// <summary>
        /// 笔迹的ID;
        /// </summary>
        public static readonly DependencyProperty ContentIdProperty =
            DependencyProperty.RegisterAttached("ContentId", typeof (int), typeof (ContentHelper),
                new PropertyMetadata(0));

        /// <summary>
        /// An object that never had ContentId set returns the registered default 0, which
        /// InitContentId treats as having no ID yet.
        /// </summary>
        public static int GetContentId(DependencyObject d)
        {
            return (int) d.GetValue(ContentIdProperty);
        }

        public static void SetContentId(DependencyObject d, int value)
        {
            d.SetValue(ContentIdProperty, value);
        }

        /// <summary>
        /// 初始化笔迹的ID标识.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static int InitContentId(DependencyObject d)
        {
            // Only values of 0 or below get a new number, so an ID that is already assigned is
            // never replaced.
            if (GetContentId(d) <= 0)
            {
                // The post-increment stores the current counter and then advances it; e.g. with
                // the counter at 3, a fresh object gets 3 and the counter becomes 4, while a
                // second call on the same object returns 3 again.
                SetContentId(d, _contentId++);
            }
            // Reading the property back, rather than the counter, gives the stored ID in both
            // branches.
            return GetContentId(d);
        }

        public static void ResetContentIdManager()
        {
            // IDs handed out after this start again at 1, so they can equal IDs already attached
            // to objects numbered before the call.
            _contentId = 1;
        }

    }

    /// <summary>
    /// 笔迹的描绘属性，包括笔针轮廓，颜色，缩放比等属性 
    /// </summary>
    public class DrawingAttributesExt : DrawingAttributes
    {
        /// <summary>
        /// Raised by the FillColor setter after the ink property notification, and only when the
        /// colour actually changes.
        /// </summary>
        public event EventHandler FillColorChanged;
        protected virtual void OnFillColorChanged()
        {
            if (FillColorChanged != null)
            {
                FillColorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DrawingAttributesExt()
        {
            // _strokeSize starts at 0, so this assignment passes the equality check and sets
            // Height and Width to 5 × the default zoom of 1 = 5.
            StrokeSize = 5;
        }

        private double _strokeSize;
        /// <summary>
        /// 笔迹粗细, 影响 Width , Height
        /// </summary>
        public double StrokeSize
        {
            get { return _strokeSize; }
            set
            {
                // Assigning the same size returns early, so no notification is raised and Height
                // and Width stay as they are.
                if (_strokeSize == value)
                {
                    return;
                }
                _strokeSize = value;
                OnPropertyChanged(DAFields.StrokeSize);

                // The pen size is size times zoom, and Width copies Height; e.g. size 5 with zoom
                // 1.5 gives Height = Width = 7.5.
                Height = _strokeSize * _strokeSizeZoom;
                Width = Height;
            }
        }
        /// <summary>
        /// 笔迹粗细的缩放比
        /// </summary>
        private double _strokeSizeZoom = 1;

        /// <summary>
        /// 获取或设置视图的缩放比
        /// </summary>
        public double StrokeSizeZoom
        {
            get { return _strokeSizeZoom; }
            set
            {
                if (_strokeSizeZoom == value)
                {
                    return;
                }
                _strokeSizeZoom = value;
                OnPropertyChanged(DAFields.StrokeSizeZoom);

                // The StrokeSize setter uses the same formula, so whichever of the two changes
                // last, Height and Width end up as their product; e.g. size 4 with zoom 2 gives 8.
                Height = _strokeSize * _strokeSizeZoom;
                Width = Height;
            }
        }

        private Color _fillColor = Brushes.Transparent.Color;
        /// <summary>
        /// 填充颜色
        /// </summary>
        public virtual Color FillColor
        {
            get { return _fillColor; }
            set
            {
                if (_fillColor != value)
                {
                    _fillColor = value;
                    OnPropertyChanged(DAFields.FillColor);
                    OnFillColorChanged();
                }
            }
        }

        /// <summary>
        /// 返回一个克隆对象  用于新建笔迹的DrawingAttributes属性。 
        /// </summary>
        /// <returns></returns>
        public DrawingAttributesExt Clone()
        {
            // StrokeSize is assigned before StrokeSizeZoom, and each recomputes Height and Width,
            // so the copy ends at size × zoom instead of copying Width and Height directly; e.g.
            // size 5 with zoom 2 gives 5 after the first assignment and 10 after the second. The
            // new instance starts with no FillColorChanged handlers.
            return new DrawingAttributesExt()
            {
                StrokeSize = this.StrokeSize,
                StrokeSizeZoom = this.StrokeSizeZoom,
                Color = this.Color,
                StylusTip = this.StylusTip,
                StylusTipTransform = this.StylusTipTransform,
                IsHighlighter = this.IsHighlighter,
                IgnorePressure = this.IgnorePressure,
                FitToCurve = this.FitToCurve,
                FillColor = this.FillColor
            };
        }

        /// <summary>
        /// 序列化到XML节点.
        /// </summary>
        /// <returns></returns>
        public virtual void WriteToXml(XmlElement xe)
        {
            // The new element must be created by the document that owns xe, so an element with no
            // owner document raises an exception before anything is written.
            XmlDocument xd = xe.OwnerDocument;
            if (xd == null)
            {
                throw new ApplicationException("无法获取 OwnerDocument");
            }
            XmlElement xeda = xd.CreateElement("DrawingAttributes");
            // Sizes are rounded to three decimals and formatted with the invariant culture, e.g.
            // 2.34567 is written as "2.346", so the invariant parse in Load reads them back.
            xeda.SetAttribute("StrokeSize", Math.Round(StrokeSize, 3).ToString
                (System.Globalization.CultureInfo.InvariantCulture));
            xeda.SetAttribute("StrokeSizeZoom", Math.Round(StrokeSizeZoom, 3).ToString
                (System.Globalization.CultureInfo.InvariantCulture));
            xeda.SetAttribute("Color", this.Color.ToString());

            // A transparent fill is left out, and Load then keeps the instance's current
            // FillColor, which is transparent for a new instance.
            if (FillColor != Colors.Transparent)
            {
                xeda.SetAttribute("FillColor", this.FillColor.ToString());
            }

            xeda.SetAttribute("StylusTip", this.StylusTip.ToString());
            xeda.SetAttribute("StylusTipTransform", this.StylusTipTransform.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // FitToCurve and IgnorePressure are not written, so a round trip through XML does not
            // carry them.
            xeda.SetAttribute("IsHighlighter", this.IsHighlighter.ToString());

            xe.AppendChild(xeda);
        }

        /// <summary>
        /// 从XML中加载数据
        /// </summary>
        /// <param name="xe"></param>
        public virtual void Load(XmlElement xe)
        {
            this.FitToCurve = true;                         //将这个属性强制打开， 这样线条才顺滑， 否则跟踪笔迹的时候 就是一个一个的圆点。
            // Attributes are read from xe itself, so the caller passes the DrawingAttributes child
            // that WriteToXml appends, not the parent element given to it. A missing or blank
            // attribute leaves the current value unchanged.
            string temp = xe.GetAttribute("StrokeSize").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                // StrokeSize is applied before StrokeSizeZoom, so Height and Width end as the
                // product of both loaded values.
                this.StrokeSize = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
            }
            temp = xe.GetAttribute("StrokeSizeZoom").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                this.StrokeSizeZoom = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
            }

            temp = xe.GetAttribute("Color").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                var o = System.Windows.Media.ColorConverter.ConvertFromString(temp);
                // ConvertFromString returns an object, and only a Color result is applied.
                if (o is Color)
                {
                    Color c = (Color)o;
                    this.Color = c;
                }
            }
            temp = xe.GetAttribute("FillColor").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                var o = System.Windows.Media.ColorConverter.ConvertFromString(temp);
                if (o is Color)
                {
                    Color c = (Color)o;
                    this.FillColor = c;
                }
            }

            temp = xe.GetAttribute("StylusTip").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                // Enum.Parse here is case-sensitive, which matches the names that
                // StylusTip.ToString writes; an unknown name throws.
                this.StylusTip = (System.Windows.Ink.StylusTip)Enum.Parse(typeof(System.Windows.Ink.StylusTip), temp);
            }
            temp = xe.GetAttribute("StylusTipTransform").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                this.StylusTipTransform = Matrix.Parse(temp);
            }
            temp = xe.GetAttribute("IsHighlighter").Trim();
            if (!string.IsNullOrEmpty(temp))
            {
                this.IsHighlighter = bool.Parse(temp);
            }
        }
    }
}
