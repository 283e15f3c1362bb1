/*
 * Holds a page's background: a pure color, an image brush or none, with a change notification
 * raised for each setting. Brush is what gets drawn; SetPureColorBackground, SetImage and
 * RemoveBackground set it together with BackGroundType. LayoutType decides how an ImageBrush is
 * stretched or tiled, and it is reapplied whenever either the layout or the brush changes.
 * WriteToXmlElement and LoadFromXmlElement store the background as attributes on an element they
 * are given, so Page puts them on its own Page element.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using Whiteboard2.Utilities;
using WpfFrame;

namespace Whiteboard2.Core
{
	public class PageBackground : NotificationObject
	{
		private BackGroundTypes dp;
		private Color dq = Colors.White;
		/// <summary>
		/// 页面的布局方式
		/// </summary>
		private BackGroundLayoutTypes _layoutType;

		private Brush _brush;

		/// <summary>
		/// 几何对象的颜色
		/// </summary>
		private Color dr = Colors.Black;

		/// <summary>
		/// 几何对象的高度
		/// </summary>
		private double _geometryHeight = 250;

		/// <summary>
		/// 几何对象的宽度
		/// </summary>
		private double _geometryWidth = 250;

		/// <summary>
		/// Get or set a string that be assigned to the geometry
		/// </summary>
		private string ds = String.Empty;
		private string dt;

		/// <summary>
		/// The background type of InkCanvas
		/// </summary>
		public BackGroundTypes BackGroundType
		{
			get
			{
				return this.dp;
			}
			set
			{
				if (this.dp == value)
				{
					return;
				}
				this.dp = value;
				this.OnPropertyChanged("BackGroundType");
			}
		}

		/// <summary>
		/// 页面的布局方式
		/// </summary>
		public BackGroundLayoutTypes LayoutType
		{
			get { return _layoutType; }
			set
			{
				// Only an ImageBrush is laid out, and it is changed in place; a solid color brush
				// ignores LayoutType.
				if (_layoutType == value)
					return;

				_layoutType = value;

				OnPropertyChanged(nameof(LayoutType));

				if (Brush is ImageBrush imgBrush)
				{
					SetBrushLayout(_layoutType, imgBrush);
				}
			}
		}


		/// <summary>
		/// Get or set the color, if the Color is SolidColor
		/// </summary>
		public Color Color
		{
			get
			{
				return this.dq;
			}
			set
			{
				if (Color.Equals(this.dq, value))
				{
					return;
				}
				this.dq = value;
				this.OnPropertyChanged("Color");
			}
		}

		/// <summary>
		/// Get or set the color of the geometry
		/// </summary>
		public Color GeometryColor
		{
			get
			{
				return this.dr;
			}
			set
			{
				if (Color.Equals(this.dr, value))
				{
					return;
				}
				this.dr = value;
				this.OnPropertyChanged("GeometryColor");
			}
		}

		/// <summary>
		/// Get or set the height of the geomtry
		/// </summary>
		public double GeometryHeight
		{
			get
			{
				return this._geometryHeight;
			}
			set
			{
				if (this._geometryHeight == value)
				{
					return;
				}
				// Values are clamped to GeometrySizeMin..GeometrySizeMax: 30 becomes 50 and 2000
				// becomes 1200. A notification follows each clamp step.
				this._geometryHeight = Math.Max(GeometrySizeMin, value);
				this.OnPropertyChanged("GeometryHeight");

				this._geometryHeight = Math.Min(GeometrySizeMax, this._geometryHeight);
				this.OnPropertyChanged("GeometryHeight");
			}
		}

		/// <summary>
		/// 几何对象最大尺寸
		/// </summary>
		public double GeometrySizeMax { get; } = 1200;

		/// <summary>
		/// 几何对象最小尺寸
		/// </summary>
		public double GeometrySizeMin { get; } = 50;

		/// <summary>
		/// Get or set the width of the geometry
		/// </summary>
		public double GeometryWidth
		{
			get
			{
				return this._geometryWidth;
			}
			set
			{
				if (this._geometryWidth == value)
				{
					return;
				}
				// Uses the same clamp as GeometryHeight: 20 becomes 50 and 5000 becomes 1200, with
				// a notification after each step.
				this._geometryWidth = Math.Max(GeometrySizeMin, value);
				this.OnPropertyChanged("GeometryWidth");

				this._geometryWidth = Math.Min(GeometrySizeMax, this._geometryWidth);
				this.OnPropertyChanged("GeometryWidth");
			}
		}

		/// <summary>
		/// 背景画刷
		/// </summary>
		public Brush Brush
		{
			get
			{
				return this._brush;
			}
			set
			{
				if (object.Equals(this._brush, value))
				{
					return;
				}
				this._brush = value;
				this.OnPropertyChanged("Brush");

				// The layout is applied to the newly assigned ImageBrush, so a brush set here is
				// changed by this setter.
				if (Brush is ImageBrush imgBrush)
				{
					SetBrushLayout(_layoutType, imgBrush);
				}
			}
		}

		/// <summary>
		/// Get or set a string that be assigned to the geometry
		/// </summary>
		public string GeometryTemplateKey
		{
			get
			{
				return this.ds;
			}
			set
			{
				if (String.Equals(this.ds, value, StringComparison.Ordinal))
				{
					return;
				}
				this.ds = value;
				this.OnPropertyChanged("GeometryTemplateKey");
			}
		}

		/// <summary>
		/// 背景图片的文件名
		/// </summary>
		public string ImageFileName
		{
			get
			{
				return this.dt;
			}
			set
			{
				if (String.Equals(this.dt, value, StringComparison.Ordinal))
				{
					return;
				}
				this.dt = value;
				this.OnPropertyChanged("ImageFileName");
			}
		}

		public PageBackground()
		{
			// Color starts as white, so a new background is a white solid brush of type PureColor.
			this.SetPureColorBackground(this.Color);
		}

		public void CopyFromOther(PageBackground other)
		{
			this.BackGroundType = other.BackGroundType;
			this.LayoutType = other.LayoutType;
			this.Color = other.Color;
			this.GeometryColor = other.GeometryColor;
			this.GeometryHeight = other.GeometryHeight;
			this.GeometryWidth = other.GeometryWidth;
			// The brush is cloned so that later layout changes here leave the other background's
			// brush alone. LayoutType is copied first, and the Brush setter then lays out the
			// clone with it. ImageFileName is not copied.
			this.Brush = other.Brush?.Clone();
			this.GeometryTemplateKey = other.GeometryTemplateKey;
		}

		/// <summary>
		/// Adaptive and Stretch clear any absolute viewport so one image fills the area; Uniform
		/// keeps the aspect ratio and Fill does not. Original and Tile set a viewport of the
		/// bitmap's pixel size in absolute units, so the image shows at pixel size once at top-left
		/// or repeated.
		/// </summary>
		private static void SetBrushLayout(BackGroundLayoutTypes layoutType, ImageBrush imgBrush)
		{
			switch (layoutType)
			{
				case BackGroundLayoutTypes.Adaptive:
					imgBrush.TileMode = TileMode.None;
					imgBrush.Stretch = Stretch.Uniform;
					imgBrush.ClearValue(TileBrush.ViewportProperty);
					imgBrush.ClearValue(TileBrush.ViewportUnitsProperty);
					break;

				case BackGroundLayoutTypes.Original:
					imgBrush.TileMode = TileMode.None;
					imgBrush.Stretch = Stretch.Fill;
					imgBrush.AlignmentX = AlignmentX.Left;
					imgBrush.AlignmentY = AlignmentY.Top;
					if (imgBrush.ImageSource is BitmapSource bitmapSource)
					{
						// 图源尺寸就是显示的
						imgBrush.Viewport = new Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
						imgBrush.ViewportUnits = BrushMappingMode.Absolute;
					}
					break;

				case BackGroundLayoutTypes.Tile:
					imgBrush.TileMode = TileMode.Tile;
					imgBrush.Stretch = Stretch.Fill;
					imgBrush.ViewportUnits = BrushMappingMode.Absolute;
					if (imgBrush.ImageSource is BitmapSource bitmapSource1)
						// 图源尺寸就是显示的
						imgBrush.Viewport = new Rect(0, 0, bitmapSource1.PixelWidth, bitmapSource1.PixelHeight);
					break;

				case BackGroundLayoutTypes.Stretch:
					imgBrush.TileMode = TileMode.None;
					imgBrush.Stretch = Stretch.Fill;
					imgBrush.ClearValue(TileBrush.ViewportProperty);
					imgBrush.ClearValue(TileBrush.ViewportUnitsProperty);
					break;
			}
		}

		public string ToXml()
		{
			XmlDocument xdReturn = new XmlDocument();
			xdReturn.AppendChild(xdReturn.CreateElement("BkInfo"));

			this.WriteToXmlElement(xdReturn.DocumentElement);
			return xdReturn.OuterXml;
		}

		public void WriteToXmlElement(XmlElement xmlElement)
		{
			// BgType is written for every type. Color is written only with a SolidColorBrush and
			// Data only with an ImageBrush; the None type writes nothing else.
			xmlElement.SetAttribute("BgType", this.BackGroundType.ToString());
			switch (this.BackGroundType)
			{
				case BackGroundTypes.PureColor:
					var brush = Brush as SolidColorBrush;

					// 及其少见的颜色出错丢失情况，按照默认白色进行处理
					if (brush == null)
						break;

					xmlElement.SetAttribute("Color", brush.Color.ToString());
					break;

				case BackGroundTypes.Image:
					xmlElement.SetAttribute("LayoutType", this.LayoutType.ToString());
					if (Brush is ImageBrush imgBrush)
					{
						string data;
						// An image that carries an inner file path stores that path; otherwise its
						// pixels are embedded as base64 PNG text.
						if (string.IsNullOrWhiteSpace(imgBrush.GetInnerFilePath()))
							data = $"image/png;base64,{imgBrush.ToBase64String()}";
						else
							data = imgBrush.GetInnerFilePath();

						xmlElement.SetAttribute("Data", data);
					}
					break;
			}
		}

		public void LoadFromXmlString(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);

			LoadFromXmlElement(doc.DocumentElement);
		}

		public void LoadFromXmlElement(XmlElement xmlElement)
		{
			// LayoutType is set first, so an image brush assigned below is laid out with the
			// loaded layout. An unrecognized LayoutType string throws from Enum.Parse, while
			// BgType falls back to PureColor.
			LayoutType = ParseLayoutType(xmlElement);

			switch (ParseBackGroundType(xmlElement))
			{
				case BackGroundTypes.PureColor:
					var color = ParseToColor(xmlElement);
					Color = color;
					// Color is set from the parsed value, then SetPureColorBackground replaces
					// Brush and sets the type.
					SetPureColorBackground(color);
					break;

				case BackGroundTypes.Image:
					SetImageFromXmlElement(xmlElement);
					break;

				default:
					RemoveBackground();
					break;
			}
		}

		private static BackGroundTypes ParseBackGroundType(XmlElement xmlElement)
		{
			// A missing BgType, or one that Enum.Parse rejects, counts as PureColor; the exception
			// is swallowed.
			string strBgType = xmlElement.GetAttribute("BgType").Trim();
			if (String.IsNullOrWhiteSpace(strBgType))
			{
				return BackGroundTypes.PureColor;
			}
			try
			{
				return (BackGroundTypes)Enum.Parse(typeof(BackGroundTypes), strBgType);
			}
			catch
			{
			}

			return BackGroundTypes.PureColor;
		}

		public void SetPureColorBackground(Color color)
		{
			if (Color != color)
				Color = color;

			Brush = new SolidColorBrush(color);
			BackGroundType = BackGroundTypes.PureColor;
		}

		private static Color ParseToColor(XmlElement xmlElement)
		{
			string strColor = xmlElement.GetAttribute("Color").Trim();
			// A missing or blank Color attribute gives white, as does a converted value that is
			// not a Color.
			if (String.IsNullOrWhiteSpace(strColor))
			{
				return Colors.White;
			}

			object color = System.Windows.Media.ColorConverter.ConvertFromString(strColor);
			if (color is Color)
			{
				return (Color)color;
			}

			return Colors.White;
		}

		private static BackGroundLayoutTypes ParseLayoutType(XmlElement xmlElement)
		{
			var strLayoutType = xmlElement.GetAttribute("LayoutType").Trim();
			if (!String.IsNullOrWhiteSpace(strLayoutType))
			{
				return (BackGroundLayoutTypes)Enum.Parse(typeof(BackGroundLayoutTypes), strLayoutType);
			}

			return BackGroundLayoutTypes.Original;
		}

		private void SetImageFromXmlElement(XmlElement xmlElement)
		{
			var data = xmlElement.GetAttribute("Data").Trim();
			if (!string.IsNullOrWhiteSpace(data))
			{
				SetImageFromString(data);
			}
			else
			{
				// Without Data, the ImageFileName attribute is read as a relative or absolute URI
				// for the bitmap.
				data = xmlElement.GetAttribute("ImageFileName").Trim();
				SetImageFromBitmapFile(data);
			}
		}

		public void SetImageFromString(string imageData)
		{
			var imageSource = imageData.GetImageSourceFromString(out string name);
			SetImage(imageSource, name);
		}

		public void SetImageFromBitmapFile(string bitmapFile)
		{
			var bmpImg = new BitmapImage();
			bmpImg.BeginInit();
			bmpImg.UriSource = new Uri(bitmapFile, UriKind.RelativeOrAbsolute);
			// Setting UriSource between BeginInit and EndInit is the BitmapImage way to load from
			// a URI.
			bmpImg.EndInit();

			SetImage(bmpImg);
		}

		public void SetImage(System.Drawing.Bitmap bitmap)
		{
			BitmapImage bmpImg = bitmap.ToBitmapSource();
			SetImage(bmpImg);
		}

		public void SetImage(ImageSource imageSource, string name = null)
		{
			ImageBrush imgBrush = new ImageBrush(imageSource);

			// The name is stored on the brush so WriteToXmlElement can save the path instead of
			// the pixels.
			if (!string.IsNullOrWhiteSpace(name))
			{
				imgBrush.SetInnerFilePath(name);
			}

			Brush = imgBrush;
			BackGroundType = BackGroundTypes.Image;
		}

		/// <summary>
		/// 取消背景
		/// </summary>
		public void RemoveBackground()
		{
			// The static LikeTransparent brush, white at alpha 10 of 255, replaces the background
			// instead of a null brush, so Brush always has a value here.
			Brush = LikeTransparent;
			BackGroundType = BackGroundTypes.None;
		}

		public static readonly SolidColorBrush LikeTransparent
			= new SolidColorBrush(Color.FromArgb(10, 255, 255, 255));
	}
}
