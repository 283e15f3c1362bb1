/*
 * Builds the whiteboard control in code: a layered grid of page background, page image, ink
 * canvas, gesture icon and toolbox, wired by bindings so the canvas shows SelectedPage and draws
 * with the toolbox's writing tool. Toolbox colour, fill and size changes pass through
 * ChangeAttribute into the canvas's drawing attributes and onto the selected strokes as one undo
 * command. Touch pan and zoom change the scale and translate transforms, which the image layer
 * shares so it stays aligned with the ink. The clear, undo, redo and background commands act on
 * SelectedPage and are disabled while it is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.Core.UndoRedo;
using Whiteboard2.Stroke;
using Whiteboard2.Stroke.Geo;
using Whiteboard2.WritingTools;
using WpfFrame.ValueConverter;
using Page = Whiteboard2.Core.Page;

namespace Whiteboard2
{
    /// <summary>
    /// 白板: the pages, the canvas that shows the selected one, and the toolbox whose tools,
    /// colours, sizes and buttons act on it. Touch pan and zoom move and scale the canvas.
    /// </summary>
    public class WhiteboardBase : UserControl
    {
        /// <summary>
        /// Scale comes first in the group, so a pan offset added to _translate is in screen units
        /// and is not itself scaled.
        /// </summary>
        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TranslateTransform _translate = new TranslateTransform();
        /// <summary>
        /// The page background before ShowBackGround covered it, restored when it is unchecked.
        /// </summary>
        private string _backgroundBeforeShow;

        public WhiteboardBase()
        {
            InkCanvas = new InkCanvasExt
            {
                RenderTransform = new TransformGroup { Children = { _scale, _translate } }
            };
            ToolBox = new ToolBox
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            var background = new Border();
            // Until SelectedPage is set the path has no source value, so the border has no brush.
            background.SetBinding(Border.BackgroundProperty, new Binding("SelectedPage.PageBackground.Brush") { Source = this });

            // The page's own image sits under the ink, at the place saved with the page.
            var image = new Image { Stretch = Stretch.Fill };
            // These bind through InkCanvas.Page, itself bound to SelectedPage below, so the image
            // follows the page shown.
            image.SetBinding(Image.SourceProperty, new Binding("Page.BackgroundImageSource.BitmapSource") { Source = InkCanvas });
            image.SetBinding(WidthProperty, new Binding("Page.BackgroundImageSource.Width") { Source = InkCanvas });
            image.SetBinding(HeightProperty, new Binding("Page.BackgroundImageSource.Height") { Source = InkCanvas });
            image.SetBinding(Canvas.LeftProperty, new Binding("Page.BackgroundImageSource.Left") { Source = InkCanvas });
            image.SetBinding(Canvas.TopProperty, new Binding("Page.BackgroundImageSource.Top") { Source = InkCanvas });
            // The layer reuses the canvas's TransformGroup instance, so every pan and zoom moves
            // the image with the ink.
            var imageLayer = new Canvas { IsHitTestVisible = false, RenderTransform = InkCanvas.RenderTransform, Children = { image } };

            // The icon sits above the canvas, so it takes no hit tests and leaves touches to the
            // canvas.
            var gestureIcon = new Image { Width = 64, Height = 64, IsHitTestVisible = false };
            gestureIcon.SetBinding(Image.SourceProperty, new Binding(nameof(SimpleTouchGesture.GestureImage)) { Source = InkCanvas.TouchGesture });
            gestureIcon.SetBinding(VisibilityProperty, new Binding(nameof(SimpleTouchGesture.IsShowGestureIcon))
            {
                Source = InkCanvas.TouchGesture,
                Converter = new BoolToVisibilityConverter()
            });

            // Later children draw on top: background lowest, toolbox highest; ClipToBounds keeps a
            // zoomed or panned canvas inside the control.
            Content = new Grid { ClipToBounds = true, Children = { background, imageLayer, InkCanvas, gestureIcon, ToolBox } };

            InkCanvas.SetBinding(InkCanvasExt.PageProperty, new Binding(nameof(SelectedPage)) { Source = this });
            InkCanvas.SetBinding(InkCanvasExt.WritingToolProperty, new Binding(nameof(ToolBox.WritingTool)) { Source = ToolBox });
            ToolBox.SetBinding(ToolBox.ShapesCfgProperty, new Binding(nameof(ShapesCfg)) { Source = this });

            // These defaults are set before the change handlers are attached below, so they do not
            // run ChangeAttribute; the pen attributes are copied by hand for that reason.
            ToolBox.ForegroundColor = WbCoreOptions.DefaultPenColor;
            ToolBox.BackgroundColor = WbCoreOptions.DefaultFillColor;
            ToolBox.StrokeSize = WbCoreOptions.DefaultStrokeSize;
            // A dependency property's default value raises no change callback, so the default
            // ShapesCfg's shape is copied here.
            ToolBox.SelectedShape = ShapesCfg.SelectedShape;
            InkCanvas.DrawingAttributesExt.Color = ToolBox.ForegroundColor;
            InkCanvas.DrawingAttributesExt.FillColor = ToolBox.BackgroundColor;
            InkCanvas.DrawingAttributesExt.StrokeSize = ToolBox.StrokeSize;
            OnToolBoxChanged(ToolBox.ForegroundColorProperty, (s, e) => ChangeAttribute(StrokeAttributeChangeType.Color));
            OnToolBoxChanged(ToolBox.BackgroundColorProperty, (s, e) => ChangeAttribute(StrokeAttributeChangeType.Fill));
            OnToolBoxChanged(ToolBox.StrokeSizeProperty, (s, e) => ChangeAttribute(StrokeAttributeChangeType.StrokeSize));
            OnToolBoxChanged(ToolBox.SelectedShapeProperty, (s, e) =>
            {
                // Only a shape in ShapeList is written back; null or any other shape leaves
                // ShapesCfg unchanged.
                if (ToolBox.SelectedShape != null && ShapesCfg.ShapeList.Contains(ToolBox.SelectedShape))
                {
                    ShapesCfg.SelectedShape = ToolBox.SelectedShape;
                }
            });
            // The pencil radio starts checked, so the pencil is the first tool.
            ToolBox.WritingTool = new ToolPencil();

            InkCanvas.TouchGesture.Pan += (s, e) =>
            {
                _translate.X += e.Vector.X;
                _translate.Y += e.Vector.Y;
            };
            // Each gesture event moves the scale by 0.02, within the limits Zoom keeps.
            InkCanvas.TouchGesture.ZoomIn += (s, e) => Zoom(0.02);
            InkCanvas.TouchGesture.ZoomOut += (s, e) => Zoom(-0.02);

            CommandBindings.Add(new CommandBinding(UiCommands.ClearPage, (s, e) =>
            {
                // The selection is cleared first so the adorner does not stay around strokes the
                // page removes.
                InkCanvas.SelectService.Clear();
                SelectedPage.Clear();
            }, HasPage));
            // ?. makes a null page count as nothing to undo, which disables the command.
            CommandBindings.Add(new CommandBinding(UiCommands.Undo, (s, e) => UndoRedo(true), (s, e) => e.CanExecute = SelectedPage?.CanUndo == true));
            CommandBindings.Add(new CommandBinding(UiCommands.Redo, (s, e) => UndoRedo(false), (s, e) => e.CanExecute = SelectedPage?.CanRedo == true));
            CommandBindings.Add(new CommandBinding(UiCommands.ShowBackGround, ShowBackGround_Executed, HasPage));
        }

        public InkCanvasExt InkCanvas { get; }

        public ToolBox ToolBox { get; }

        public ObservableCollection<Page> Pages { get; } = new ObservableCollection<Page>();

        /// <summary>
        /// A default set in metadata is one instance shared by every WhiteboardBase that does not
        /// set its own; the callback hands the new config's shape to the toolbox, null for a null
        /// config.
        /// </summary>
        public static readonly DependencyProperty ShapesCfgProperty =
            DependencyProperty.Register("ShapesCfg", typeof(ShapesCfg), typeof(WhiteboardBase),
                new PropertyMetadata(new ShapesCfg(), (d, e) => ((WhiteboardBase)d).ToolBox.SelectedShape = ((ShapesCfg)e.NewValue)?.SelectedShape));

        /// <summary>
        /// Shape templates of the shape tool and of the shapes on new pages.
        /// </summary>
        public ShapesCfg ShapesCfg
        {
            get => (ShapesCfg)GetValue(ShapesCfgProperty);
            set => SetValue(ShapesCfgProperty, value);
        }

        public static readonly DependencyProperty SelectedPageProperty =
            DependencyProperty.Register("SelectedPage", typeof(Page), typeof(WhiteboardBase), new PropertyMetadata(null));

        /// <summary>
        /// The page shown; null until the first page is created.
        /// </summary>
        public Page SelectedPage
        {
            get => (Page)GetValue(SelectedPageProperty);
            set => SetValue(SelectedPageProperty, value);
        }

        /// <summary>
        /// Setting SelectedPage is what shows the page, through the bindings set in the
        /// constructor.
        /// </summary>
        public Page CreateAndGotoNewPage()
        {
            var page = new Page(ShapesCfg);
            page.PageBackground.SetPureColorBackground(WbCoreOptions.DefaultBackgroundColor);
            Pages.Add(page);
            SelectedPage = page;
            return page;
        }

        private void HasPage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedPage != null;
        }

        private void OnToolBoxChanged(DependencyProperty property, EventHandler handler)
        {
            // The handler runs on every change of the property, whatever set it.
            DependencyPropertyDescriptor.FromProperty(property, typeof(ToolBox)).AddValueChanged(ToolBox, handler);
        }

        private void UndoRedo(bool undo)
        {
            if (undo)
                SelectedPage.UndoRedoService.Undo();
            else
                SelectedPage.UndoRedoService.Redo();
            // Undo or redo may move or remove selected strokes, so the adorner is fitted again;
            // the requery updates CanUndo and CanRedo for the buttons.
            InkCanvas.SelectService.Refresh();
            CommandManager.InvalidateRequerySuggested();
        }

        private void Zoom(double step)
        {
            // Clamped to 0.5..3 with X and Y kept equal: 2.99 + 0.02 gives 3, and 0.51 − 0.02
            // gives 0.5.
            var scale = Math.Max(0.5, Math.Min(3, _scale.ScaleX + step));
            _scale.ScaleX = scale;
            _scale.ScaleY = scale;
        }

        /// <summary>
        /// Checked covers the page with the default board colour; unchecked brings back the
        /// background it had. Both are undoable.
        /// </summary>
        private void ShowBackGround_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var background = SelectedPage.PageBackground;
            // The background is kept as XML before and after, so the undo item can reload either.
            var before = background.ToXml();
            // A null or non-bool parameter counts as unchecked.
            if (e.Parameter as bool? == true)
            {
                _backgroundBeforeShow = before;
                background.SetPureColorBackground(WbCoreOptions.DefaultBackgroundColor);
            }
            else if (_backgroundBeforeShow != null)
            {
                background.LoadFromXmlString(_backgroundBeforeShow);
                _backgroundBeforeShow = null;
            }
            SelectedPage.AddUndoCommand(new BackgroundChangedItem(SelectedPage.UndoRedoService, before, background.ToXml()));
            SelectedPage.IsModified = true;
        }

        /// <summary>
        /// A toolbox colour or size becomes the pen's, and the selected strokes take it too, as one
        /// undoable change.
        /// </summary>
        private void ChangeAttribute(StrokeAttributeChangeType type)
        {
            var da = InkCanvas.DrawingAttributesExt;
            // A size of zero or less is ignored entirely; the pen keeps its old size and no stroke
            // changes.
            if (type == StrokeAttributeChangeType.StrokeSize && ToolBox.StrokeSize <= 0)
            {
                return;
            }
            switch (type)
            {
                case StrokeAttributeChangeType.Color: da.Color = ToolBox.ForegroundColor; break;
                case StrokeAttributeChangeType.Fill: da.FillColor = ToolBox.BackgroundColor; break;
                // default covers StrokeSize, the remaining kind.
                default: da.StrokeSize = ToolBox.StrokeSize; break;
            }
            var strokes = InkCanvas.SelectService.SelectedStrokes.OfType<StrokeExt>().ToList();
            // With nothing selected only the pen changes and no undo is recorded.
            if (SelectedPage == null || strokes.Count == 0)
            {
                return;
            }
            var details = new List<StokeAttributeChangedDetail>();
            foreach (var stroke in strokes)
            {
                var attr = stroke.DrawingAttributesExt;
                // Each detail keeps from and to values for all three attributes, with the pen's
                // current values as the to side; the type given to the undo item names the one
                // changed.
                var detail = new StokeAttributeChangedDetail(stroke.Id)
                {
                    ColorFrom = attr.Color, ColorTo = da.Color,
                    FillFrom = attr.FillColor, FillTo = da.FillColor,
                    StrokeSizeFrom = attr.StrokeSize, StrokeSizeTo = da.StrokeSize
                };
                details.Add(detail);
                // Only the chosen attribute is written to the stroke.
                switch (type)
                {
                    case StrokeAttributeChangeType.Color: attr.Color = da.Color; break;
                    case StrokeAttributeChangeType.Fill: attr.FillColor = da.FillColor; break;
                    default: attr.StrokeSize = da.StrokeSize; break;
                }
            }
            SelectedPage.AddUndoCommand(new StrokeAttributeChangedItem(SelectedPage.UndoRedoService, type, details));
            SelectedPage.IsModified = true;
            // A new size can change a stroke's shown bounds, so the adorner is fitted again.
            InkCanvas.SelectService.Refresh();
        }
    }
}
