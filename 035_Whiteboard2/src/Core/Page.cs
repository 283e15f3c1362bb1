/*
 * Holds one whiteboard page: its strokes, its size, its background and its undo stack. It also
 * moves that content to and from XML and the clipboard. Loading, pasting and drawing all reach
 * AddStroke, which adds a stroke once, grows Width and Height to fit it, converts it to absolute
 * coordinates and can push an undo command onto the page's CommandStack. Save writes a Page
 * element whose InkCanvas child holds the XML of each stroke and the background image, and
 * LoadFrom reads that shape back, picking a stroke factory by the StrokeClass attribute. Copy puts
 * the strokes under a WbCopies root, and Paste rebuilds them with fresh ids and shifts them before
 * adding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Xml;
using Whiteboard2.Utilities;
using Whiteboard2.Stroke;
using Whiteboard2.Stroke.Geo;
using Whiteboard2.Stroke.Text;
using DrawingStrokeMode = Whiteboard2.Stroke.StrokeMode;

namespace Whiteboard2.Core
{
	/// <summary>
	/// 页面对象
	/// </summary>
	public class Page : DependencyObject
	{
		/// <summary>
		/// 页面ToXml的字典，做为本对象的工厂使用
		/// </summary>
		private readonly Dictionary<string, IStrokeFactory> _strokeFactoriesDictionary;

		/// <summary>
		/// 复制时候的偏移量
		/// </summary>
		private const double CopyOffset = 30;

		/// <summary>
		/// 粘贴完成后发生
		/// </summary>
		public event EventHandler<StrokeCollectionEventArgs> Pasted;

		/// <summary>
		/// 初始化
		/// </summary>
		public Page(ShapesCfg shapesCfg)
		{
			this.ShapesCfg = shapesCfg;

			UndoRedoService = new UndoRedo.CommandStack(this);
			// The keys are StrokeClass attribute values found in saved XML. LoadFrom indexes this
			// map directly, so a class name missing here makes loading throw KeyNotFoundException.
			var strokesFactories =
					new Dictionary<string, IStrokeFactory>
					{
						{ "WbCore_MT.Src.Geo.ArcStroke", new ArcStrokeFactory() },
						{ "WbCore_MT.Src.Geo.FreePolygonStroke", new FreePolygonStrokeFactory() },
						{ "WbCore_MT.Src.Geo.GeoStroke", new GeoStrokeFactory(ShapesCfg) },
						{ "WbCore_MT.Src.Text.TextStroke", new TextStrokeFactory() },
						{ "WbCore_MT.Src.Core.StrokeExt", new StrokeExtFactory() },
					};
			this._strokeFactoriesDictionary = strokesFactories;

			// These aliases reuse factories already built above, so several StrokeClass spellings
			// share one instance. Dictionary.Add throws on a duplicate key, so each alias must be
			// a new key.
			_strokeFactoriesDictionary.Add("WbCore_MT.Geo.ArcStroke", this._strokeFactoriesDictionary["WbCore_MT.Src.Geo.ArcStroke"]);
			_strokeFactoriesDictionary.Add("WbCore_MT.Geo.FreePolygonStroke", _strokeFactoriesDictionary["WbCore_MT.Src.Geo.FreePolygonStroke"]);
			_strokeFactoriesDictionary.Add("WbCore_MT.Geo.GeoStroke", _strokeFactoriesDictionary["WbCore_MT.Src.Geo.GeoStroke"]);
			_strokeFactoriesDictionary.Add("WbCore_MT.Text.TextStroke", _strokeFactoriesDictionary["WbCore_MT.Src.Text.TextStroke"]);

			_strokeFactoriesDictionary.Add("WbCore_MT.Core.StrokeExt", _strokeFactoriesDictionary["WbCore_MT.Src.Core.StrokeExt"]);
			_strokeFactoriesDictionary.Add("Whiteboard2.Core.StrokeExt", _strokeFactoriesDictionary["WbCore_MT.Src.Core.StrokeExt"]);
			_strokeFactoriesDictionary.Add("Whiteboard2.Geo.GeoStroke", this._strokeFactoriesDictionary["WbCore_MT.Src.Geo.GeoStroke"]);

			// An instance is created up front because Save and LoadFrom read BackgroundImageSource
			// members without a null check.
			BackgroundImageSource = new WhiteBoardImage();
		}

		/// <summary>
		/// 图形配置
		/// </summary>
		public ShapesCfg ShapesCfg { get; }

		/// <summary>
		/// 当前复制次数，用于复制时候依次增加偏移量
		/// </summary>
		public int CopyTimes { get; private set; }

		/// <summary>
		/// 重置复制次数
		/// </summary>
		public void ResetCopyTimes()
		{
			// CopyTimes drives the growing paste offset, so after a reset the next clipboard Paste
			// shifts by one CopyOffset (30) again.
			CopyTimes = 0;
		}

		/// <summary>
		/// 宽度
		/// </summary>
		public double Width { get; set; }

		/// <summary>
		/// 高度
		/// </summary>
		public double Height { get; set; }

		/// <summary>
		/// 指示这个页面是否被修改过
		/// </summary>
		public bool IsModified { get; set; }

		/// <summary>
		/// 页面的背景
		/// </summary>
		public PageBackground PageBackground { get; set; } = new PageBackground();

		/// <summary>
		/// 笔画列表
		/// </summary>
		public StrokeCollection Strokes { get; private set; } = new StrokeCollection();

		/// <summary>
		/// 图片背景
		/// </summary>
		public static readonly DependencyProperty BackgroundImageSourceProperty =
			DependencyProperty.Register("BackgroundImageSource", typeof(WhiteBoardImage), typeof(Page), new PropertyMetadata(null));

		/// <summary>
		/// 图片背景
		/// </summary>
		public WhiteBoardImage BackgroundImageSource
		{
			get { return (WhiteBoardImage)GetValue(BackgroundImageSourceProperty); }
			set { SetValue(BackgroundImageSourceProperty, value); }
		}

		/// <summary>
		/// 撤销/重做命令栈实例
		/// </summary>
		internal UndoRedo.CommandStack UndoRedoService { get; }

		/// <summary>
		/// 指示是否可以撤销
		/// </summary>
		public bool CanUndo => UndoRedoService.CanUndo;

		/// <summary>
		/// 指示是否可以重做
		/// </summary>
		public bool CanRedo => UndoRedoService.CanRedo;

		/// <summary>
		/// 记录增加一笔
		/// </summary>
		public void RecordAddStroke(StrokeExt stroke)
		{
			if (stroke == null)
				throw new ArgumentNullException("stroke");

			// The command lists this one stroke as added and nothing as removed.
			AddUndoCommand(
				new UndoRedo.StrokesAndUiElementsAddedOrRemoved(
					UndoRedoService,
					InkCanvasEditingMode.None,
					new StrokeCollection { stroke },
					null));
		}

		public void AddUndoCommand(UndoRedo.CommandItem item)
		{
			UndoRedoService.Enqueue(item);
		}

		public double MinWidth
		{
			get
			{
				// The rightmost stylus point plus an 80 margin: a maximum X of 500 gives 580. An
				// empty page gives 1.
				if (Strokes.Any())
					return Strokes.SelectMany(s => s.StylusPoints).Max(p => p.X) + 80;

				return 1;
			}
		}

		public double MinHeight
		{
			get
			{
				// The lowest stylus point plus an 80 margin: a maximum Y of 700 gives 780. An
				// empty page gives 1.
				if (Strokes.Any())
					return Strokes.SelectMany(s => s.StylusPoints).Max(p => p.Y) + 80;

				return 1;
			}
		}

		/// <summary>
		/// Each StrokeExt is added with recording off, then the whole collection goes onto the
		/// stack as one command instead of one per stroke. Items that are not StrokeExt are
		/// skipped.
		/// </summary>
		private void AddStroke(StrokeCollection strokesList, bool isRecord = true)
		{
			if (strokesList != null)
			{
				strokesList.OfType<StrokeExt>().ToList().ForEach(stroke =>
				{
					AddStroke(stroke, false);
				});
			}

			if (isRecord)
			{
				AddUndoCommand(
					new UndoRedo.StrokesAndUiElementsAddedOrRemoved(
						UndoRedoService,
						InkCanvasEditingMode.None,
						new StrokeCollection { strokesList },
						null));
			}
		}

		public void AddStroke(StrokeExt stroke, bool isRecord = true)
		{
			if (stroke == null)
			{
				return;
			}

			// A stroke already on the page is ignored entirely: it gets no undo record, causes no
			// resize and leaves IsModified as it was.
			if (Strokes.Contains(stroke) == false)
			{
				Strokes.Add(stroke);
				stroke.Refresh();

				if (isRecord)
				{
					RecordAddStroke(stroke);
				}

				// The page grows from the stroke's bounds before the coordinate conversion below.
				TryExpandSize(stroke);

				// 转换成绝对模式，坐标是绝对坐标
				if (stroke.StrokeMode != DrawingStrokeMode.Absolute)
				{
					// The identity matrix moves no points; the call is made for the conversion the
					// comment above describes.
					stroke.Transform(Matrix.Identity, false);
				}

				IsModified = true;
			}
		}

		/// <summary>
		/// The undo command covers the whole collection and is queued before any removal. The
		/// per-stroke calls pass false so nothing is recorded twice. Entries that are not StrokeExt
		/// stay on the page.
		/// </summary>
		public void DeleteStroke(StrokeCollection lstStrokes, bool isRecord = true)
		{
			if (isRecord)
			{
				AddUndoCommand(
					new UndoRedo.StrokesAndUiElementsAddedOrRemoved(
						UndoRedoService,
						InkCanvasEditingMode.None,
						null,
						lstStrokes));

				IsModified = true;
			}

			lstStrokes.OfType<StrokeExt>().ToList().ForEach(stroke =>
			{
				DeleteStroke(stroke, false);
			});
		}

		/// <summary>
		/// If the stroke is not on the page, the only effects are the undo record and setting
		/// IsModified.
		/// </summary>
		public void DeleteStroke(StrokeExt stroke, bool isRecord = true)
		{
			if (isRecord)
			{
				AddUndoCommand(
					new UndoRedo.StrokesAndUiElementsAddedOrRemoved(
						UndoRedoService,
						InkCanvasEditingMode.None,
						null,
						new StrokeCollection { stroke }));
			}

			IsModified = true;

			if (Strokes.Contains(stroke))
			{
				Strokes.Remove(stroke);
			}
		}

		public StrokeExt FindStroke(int id)
		{
			// A linear search over all strokes. Strokes that are not StrokeExt never match, and
			// the result is null when no id matches.
			StrokeExt findStroke = Strokes.FirstOrDefault(stroke =>
			{
				StrokeExt stk = stroke as StrokeExt;
				if (stk == null)
					return false;

				return stk.Id == id;
			})
				as StrokeExt;

			return findStroke;
		}

		/// <summary>
		/// 在需要的时候,扩大页面大小规格
		/// </summary>
		private void TryExpandSize(StrokeExt stroke)
		{
			Rect bounds = stroke.GetBounds();
			TryExpandSize(bounds.Right, bounds.Bottom);
		}

		/// <summary>
		/// 在需要的时候,扩大页面大小规格
		/// </summary>
		private void TryExpandSize(double right, double bottom)
		{
			// Once a stroke reaches or passes an edge, that side becomes the edge plus 80: Width
			// 1000 and a right edge of 1000 give 1080. The page never shrinks here.
			if (right >= Width)
			{
				Width = right + 80;
			}
			if (bottom >= Height)
			{
				Height = bottom + 80;
			}
		}

		public void Save(XmlElement xeWbData)
		{
			var doc = xeWbData.OwnerDocument;
			if (doc == null)
			{
				throw new ApplicationException("xeWbData.OwnerDocument 不能为 null.");
			}

			// <WbData>
			// 		<Page Width="1122" Height="793" BgType="PureColor" Color="#FFFAFAFA">
			// 			<InkCanvas>
			//				其他方法的生产成果

			XmlElement xePage = doc.CreateElement("Page");
			xeWbData.AppendChild(xePage);
			// The saved size comes from MinWidth and MinHeight truncated to int, so it follows the
			// stroke extents rather than Width and Height.
			xePage.SetAttribute("Width", ((int)MinWidth).ToString());
			xePage.SetAttribute("Height", ((int)MinHeight).ToString());
			this.PageBackground.WriteToXmlElement(xePage);

			var xeCanvas = doc.CreateElement("InkCanvas");
			xePage.AppendChild(xeCanvas);
			// The foreach casts each item to StrokeExt, so Strokes must hold only StrokeExt when
			// saving.
			foreach (StrokeExt stk in Strokes)
			{
				stk.WriteToXml(xeCanvas);
			}

			// The image element sits inside InkCanvas next to the strokes. Its numbers are written
			// in invariant culture so LoadFrom can parse them back on any locale.
			if (BackgroundImageSource.BitmapSource != null)
			{
				var xeImage = doc.CreateElement("Image");
				xeImage.SetAttribute("Width", BackgroundImageSource.Width.ToString(CultureInfo.InvariantCulture));
				xeImage.SetAttribute("Height", BackgroundImageSource.Height.ToString(CultureInfo.InvariantCulture));
				xeImage.SetAttribute("Left", BackgroundImageSource.Left.ToString(CultureInfo.InvariantCulture));
				xeImage.SetAttribute("Top", BackgroundImageSource.Top.ToString(CultureInfo.InvariantCulture));
				xeImage.SetAttribute("Data",
					"image/png;base64," + BackgroundImageSource.BitmapSource.ToBase64String());

				xeCanvas.AppendChild(xeImage);
			}
		}

		/// <summary>
		/// 从Xml加载页面数据
		/// </summary>
		public void LoadFrom(XmlElement xe)
		{
			// The page element must have exactly one child, named InkCanvas in any letter case.
			// Otherwise nothing is loaded and IsModified is left as it was.
			if (xe.ChildNodes.Count != 1
				|| String.Equals(xe.FirstChild.Name, "InkCanvas", StringComparison.OrdinalIgnoreCase) == false)
			{
				return;
			}

			double width;
			// Width only grows, taking the larger of the current and saved values, while Height is
			// overwritten. Both parse with the current culture, unlike the image attributes.
			if (Double.TryParse(xe.GetAttribute("Width"), out width))
			{
				Width = Math.Max(Width, width);
			}
			double height;
			if (Double.TryParse(xe.GetAttribute("Height"), out height))
			{
				Height = height;
			}

			this.PageBackground.LoadFromXmlElement(xe);

			XmlElement xeCanvas = xe.FirstChild as XmlElement;
			if (xeCanvas != null)
			{
				foreach (var node in xeCanvas.ChildNodes)
				{
					XmlElement xeCurrent = node as XmlElement;
					if (xeCurrent == null)
					{
						continue;
					}

					if (String.Equals(xeCurrent.Name, "OneStroke", StringComparison.OrdinalIgnoreCase))
					{
						string strokeClass = xeCurrent.GetAttribute("StrokeClass");
						// An unknown StrokeClass throws KeyNotFoundException from the indexer.
						// Passing false to AddStroke keeps loaded strokes off the undo stack.
						IStrokeFactory factory = this._strokeFactoriesDictionary[strokeClass] as IStrokeFactory;
						StrokeExt stroke = factory.Create(xeCurrent);
						AddStroke(stroke, false);
					}
					else if (String.Equals(xeCurrent.Name, "Image", StringComparison.OrdinalIgnoreCase) && xeCurrent.HasAttributes)
					{
						double imageWidth;
						// An Image element whose Width, Height, Left or Top is missing or
						// unparseable is skipped whole.
						if (Double.TryParse(xeCurrent.GetAttribute("Width"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out imageWidth) == false)
						{
							continue;
						}
						double imageHeight;
						if (Double.TryParse(xeCurrent.GetAttribute("Height"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out imageHeight) == false)
						{
							continue;
						}

						double left;
						if (Double.TryParse(xeCurrent.GetAttribute("Left"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out left) == false)
						{
							continue;
						}

						double top;
						if (Double.TryParse(xeCurrent.GetAttribute("Top"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out top) == false)
						{
							continue;
						}

						string imageFileName;
						// Every Image element writes into the same BackgroundImageSource, so the
						// last valid one wins.
						BitmapSource imgSoure = xeCurrent.GetAttribute("Data").GetImageSourceFromString(out imageFileName);
						BackgroundImageSource.Width = imageWidth;
						BackgroundImageSource.Height = imageHeight;
						BackgroundImageSource.Left = left;
						BackgroundImageSource.Top = top;
						BackgroundImageSource.BitmapSource = imgSoure;
					}
				}
			}

			// Loaded content counts as unmodified, even though each AddStroke call above set
			// IsModified.
			IsModified = false;
		}

		/// <summary>
		/// 清空笔画
		/// </summary>
		public void Clear()
		{
			// A snapshot is needed because removing strokes changes Strokes, which must not happen
			// while Strokes itself is being enumerated.
			var ls = new StrokeCollection();
			foreach (var item in this.Strokes)
			{
				ls.Add(item);
			}
			DeleteStroke(ls, true);
		}

		/// <summary>
		/// 复制
		/// </summary>
		public string Copy(bool copyToClipboard = true)
		{
			// Produces a WbCopies root holding the XML of each stroke. With copyToClipboard set,
			// the same string is stored under the "WbCopies" clipboard format and the paste offset
			// restarts.
			XmlDocument ret = new XmlDocument();
			var xeWbCopies = ret.CreateElement("WbCopies");
			ret.AppendChild(xeWbCopies);
			foreach (StrokeExt stk in this.Strokes.OfType<StrokeExt>())
			{
				stk.WriteToXml(xeWbCopies);
			}

			if (copyToClipboard)
			{
				Clipboard.Clear();
				Clipboard.SetData("WbCopies", ret.OuterXml);
				ResetCopyTimes();
			}

			return ret.OuterXml;
		}

		/// <summary>
		/// Null or whitespace data adds nothing, and malformed XML throws from LoadXml. Unlike
		/// LoadFrom, only the five WbCore_MT.Src class names are accepted, any other throws, and a
		/// new factory is built for each stroke.
		/// </summary>
		private void PasteBase(string copyData, StrokeCollection addStrokes)
		{
			if (!string.IsNullOrWhiteSpace(copyData))
			{
				XmlDocument xdMain = new XmlDocument();
				xdMain.LoadXml(copyData);

				if (xdMain.DocumentElement != null)
				{
					foreach (var item in xdMain.DocumentElement.ChildNodes.OfType<XmlElement>())
					{
						var xeCurrent = item;
						if (String.Equals(xeCurrent.Name, "OneStroke", StringComparison.OrdinalIgnoreCase))
						{
							string strokeClass = xeCurrent.GetAttribute("StrokeClass");

							IStrokeFactory factory;
							switch (strokeClass)
							{
								case "WbCore_MT.Src.Core.StrokeExt":
									factory = new StrokeExtFactory();
									break;

								case "WbCore_MT.Src.Text.TextStroke":
									factory = new TextStrokeFactory();
									break;

								case "WbCore_MT.Src.Geo.GeoStroke":
									factory = new GeoStrokeFactory(this.ShapesCfg);
									break;

								case "WbCore_MT.Src.Geo.FreePolygonStroke":
									factory = new FreePolygonStrokeFactory();
									break;

								case "WbCore_MT.Src.Geo.ArcStroke":
									factory = new ArcStrokeFactory();
									break;

								default:
									throw new ApplicationException("未支持的Stroke类型 " + strokeClass);
							}

							StrokeExt stroke = factory.Create(xeCurrent);

							stroke.RefreshId();

							addStrokes.Add(stroke);
						}
					}
				}
			}
		}

		public void Paste()
		{
			// The clipboard paste stops here whenever the clipboard holds text.
			if (Clipboard.ContainsText())
			{
				return;
			}

			StrokeCollection addStrokes = new StrokeCollection();
			string copyData = Clipboard.GetData("WbCopies") as string;
			PasteBase(copyData, addStrokes);

			// Each paste shifts by CopyTimes times 30: the first paste after Copy moves by 30,30
			// and the second by 60,60, so repeated pastes do not land on top of each other.
			CopyTimes++;

			var shiftOffset = CopyTimes * CopyOffset;
			Matrix matrix = Matrix.Identity;
			matrix.Translate(shiftOffset, shiftOffset);

			foreach (System.Windows.Ink.Stroke stroke2 in addStrokes)
			{
				stroke2.Transform(matrix, false);
			}


			// Pasted fires only after the strokes are on the page and recorded as one command, and
			// its handlers get that same collection.
			AddStroke(addStrokes, true);

			Pasted?.Invoke(
				this,
				new StrokeCollectionEventArgs(addStrokes));
		}

		/// <summary>
		/// The caller's offsets replace the CopyTimes rule, and CopyTimes is left unchanged.
		/// </summary>
		public void Paste(string copyData, double xOffset, double yOffset)
		{
			StrokeCollection addStrokes = new StrokeCollection();
			PasteBase(copyData, addStrokes);

			Matrix matrix = Matrix.Identity;
			matrix.Translate(xOffset, yOffset);

			foreach (System.Windows.Ink.Stroke stroke2 in addStrokes)
			{
				stroke2.Transform(matrix, false);
			}


			AddStroke(addStrokes, true);

			Pasted?.Invoke(
				this,
				new StrokeCollectionEventArgs(addStrokes));

		}

		/// <summary>
		/// 粘贴事件参数
		/// </summary>
		public class StrokeCollectionEventArgs : EventArgs
		{
			public StrokeCollectionEventArgs(StrokeCollection strokeCollection)
			{
				StrokeCollection = strokeCollection;
			}

			public StrokeCollection StrokeCollection { get; set; }
		}
	}
}
