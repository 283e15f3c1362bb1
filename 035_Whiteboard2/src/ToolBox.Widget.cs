/*
 * A lookless toolbar control for the whiteboard that exposes the current writing tool, stroke
 * size, colours and shape choice as dependency properties. OnApplyTemplate finds whichever named
 * parts the template supplies, gives the buttons their UI commands, and binds the shape picker,
 * colour selector and slider to the ToolBox's own properties, mostly two-way. The ToolBox is
 * therefore the one place an outside view binds to, while the template's parts read and write
 * through it. The tool radios raise the Open command with a tool name, and the binding added in
 * the constructor turns that name into a new WritingToolBase stored in WritingTool.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.Stroke.Geo;
using Whiteboard2.WritingTools;
using Whiteboard2.WbPlugIn;
using WpfFrame.ValueConverter;
using System.Windows.Data;

namespace Whiteboard2
{
    /// <summary>
    /// These are the names OnApplyTemplate looks up; a template may leave out any of them, because
    /// each lookup is checked for null before use.
    /// </summary>
    [TemplatePart(Name = "PART_ButtonClear", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ButtonUndo", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ButtonSend", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ButtonRedo", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_RadioPencil", Type = typeof(RadioButton))]
    [TemplatePart(Name = "PART_FiveLines", Type = typeof(RadioButton))]
    [TemplatePart(Name = "PART_ToggleBackground", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_RadioSelect", Type = typeof(RadioButton))]
    [TemplatePart(Name = "PART_RadioEraser", Type = typeof(RadioButton))]
    [TemplatePart(Name = "PART_GeoPicker", Type = typeof(GeoPicker))]
    [TemplatePart(Name = "PART_ColorSelector", Type = typeof(ColorSelector))]
    [TemplatePart(Name = "PART_StrokeSizeSlider", Type = typeof(StrokeSizeSlider))]
    public class ToolBox : UserControl
    {
        /// <summary>
        /// Points the default style key at ToolBox, so the theme style for this type supplies the
        /// template instead of UserControl's.
        /// </summary>
        static ToolBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBox), new FrameworkPropertyMetadata(typeof(ToolBox)));
        }
        /// <summary>
        /// Open is the only command this control handles itself; the other commands given to its
        /// buttons are left to command bindings outside it.
        /// </summary>
        public ToolBox()
        {
            // 下面这个为了居于最前面，以便模板变化后不会影响功能
            this.CommandBindings.Add(
                new CommandBinding(UiCommands.Open, ItemsControl_CommandBinding_Executed));
        }

        // Using a DependencyProperty as the backing store for StrokeSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StrokeSizeProperty =
            DependencyProperty.Register(
                "StrokeSize",
                typeof(double),
                typeof(ToolBox),
                new PropertyMetadata(0d));
        /// <summary>
        /// Stroke width kept in step with the slider part through a two-way binding; it starts at 0
        /// until the slider or a caller sets it.
        /// </summary>
        public double StrokeSize
        {
            get { return (double)GetValue(StrokeSizeProperty); }
            set { SetValue(StrokeSizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for WritingTool.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WritingToolProperty =
            DependencyProperty.Register(
                "WritingTool",
                typeof(WritingToolBase),
                typeof(ToolBox),
                new PropertyMetadata(null));
        /// <summary>
        /// Tool in use, replaced by the Open handler; it stays null until a tool radio is clicked
        /// or a caller assigns one.
        /// </summary>
        public WritingToolBase WritingTool
        {
            get { return (WritingToolBase)GetValue(WritingToolProperty); }
            set { SetValue(WritingToolProperty, value); }
        }

        // 内置画图：几何形状
        public static readonly DependencyProperty ShapesCfgProperty =
            DependencyProperty.Register(
                "ShapesCfg",
                typeof(ShapesCfg),
                typeof(ToolBox),
                new PropertyMetadata(null));
        /// <summary>
        /// Shape configuration handed to the geo picker and to each new ToolGeo; it may be null if
        /// never set.
        /// </summary>
        public ShapesCfg ShapesCfg
        {
            get { return (ShapesCfg)GetValue(ShapesCfgProperty); }
            set { SetValue(ShapesCfgProperty, value); }
        }
        // 选择的形状
        public static readonly DependencyProperty SelectedShapeProperty =
            DependencyProperty.Register(
                "SelectedShape",
                typeof(OneShape),
                typeof(ToolBox),
                new PropertyMetadata(null));
        /// <summary>
        /// Shape chosen in the geo picker; the two-way binding writes each pick back here.
        /// </summary>
        public OneShape SelectedShape
        {
            get { return (OneShape)GetValue(SelectedShapeProperty); }
            set { SetValue(SelectedShapeProperty, value); }
        }
        /// <summary>
        /// Default width of 56 device-independent units.
        /// </summary>
        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register(
                "ButtonWidth",
                typeof(double),
                typeof(ToolBox),
                new PropertyMetadata(56d));
        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        /// <summary>
        /// Default height of 56 device-independent units.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register(
                "ButtonHeight",
                typeof(double),
                typeof(ToolBox),
                new PropertyMetadata(56d));
        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }
        /// <summary>
        /// Defaults to new Color(), whose channels are all zero, so it is fully transparent until
        /// the colour selector or a caller sets it.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register(
                "BackgroundColor",
                typeof(Color),
                typeof(ToolBox),
                new PropertyMetadata(new Color()));

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        // 发送
        public static readonly DependencyProperty IsShowSendProperty =
            DependencyProperty.Register(
                "IsShowSend",
                typeof(bool),
                typeof(ToolBox),
                new PropertyMetadata(false));
        /// <summary>
        /// Controls the send button's Visibility through a converter; false by default.
        /// </summary>
        public bool IsShowSend
        {
            get { return (bool)GetValue(IsShowSendProperty); }
            set { SetValue(IsShowSendProperty, value); }
        }

        /// <summary>
        /// Same default as BackgroundColor, all channels zero, and kept in step with the colour
        /// selector two-way.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register(
                "ForegroundColor",
                typeof(Color),
                typeof(ToolBox),
                new PropertyMetadata(new Color()));

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// These fields hold the parts found in OnApplyTemplate; each is null when the template
        /// lacks that name or the element is of another type.
        /// </summary>
        private ButtonBase _buttonClear; // = "PART_ButtonClear";
        private ButtonBase _buttonUndo; // = "PART_ButtonUndo";
        private ButtonBase _buttonSend; // = "PART_ButtonSend";
        private ButtonBase _buttonRedo; // = "PART_ButtonRedo";
        private RadioButton _radioPencil; //"PART_RadioPencil";
        private RadioButton _radioFiveLines; //"PART_FiveLines";
        private RadioButton _radioSelect; //"PART_RadioSelect";
        private RadioButton _radioEraser; //"PART_RadioEraser";
        private ToggleButton _toggleBackground; //"PART_ToggleBackground";
        private GeoPicker _geoPicker; //"PART_GeoPicker";
        private ColorSelector _colorSelector; //"PART_ColorSelector";
        private StrokeSizeSlider _strokeSizeSlider;

        /// <summary>
        /// This runs each time a template is applied, so the fields are fetched again and the
        /// commands and bindings are set on the new template's parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _buttonClear = GetTemplateChild("PART_ButtonClear") as ButtonBase;
            _buttonUndo = GetTemplateChild("PART_ButtonUndo") as ButtonBase;
            _buttonRedo = GetTemplateChild("PART_ButtonRedo") as ButtonBase;
            _buttonSend = GetTemplateChild("PART_ButtonSend") as ButtonBase;
            _radioPencil = GetTemplateChild("PART_RadioPencil") as RadioButton;
            _radioFiveLines = GetTemplateChild("PART_FiveLines") as RadioButton;
            _radioSelect = GetTemplateChild("PART_RadioSelect") as RadioButton;
            _radioEraser = GetTemplateChild("PART_RadioEraser") as RadioButton;
            _toggleBackground = GetTemplateChild("PART_ToggleBackground") as ToggleButton;
            _geoPicker = GetTemplateChild("PART_GeoPicker") as GeoPicker;
            _colorSelector = GetTemplateChild("PART_ColorSelector") as ColorSelector;
            _strokeSizeSlider = GetTemplateChild("PART_StrokeSizeSlider") as StrokeSizeSlider;

            // A single converter instance is enough, as only the send button binding uses it.
            var boolToVsbConverter = new BoolToVisibilityConverter();


            #region 给子控件添加命令
            // Clear, undo and redo get a command but no parameter, so their handlers receive a
            // null parameter.
            if (_buttonClear != null)
            {
                _buttonClear.Command = UiCommands.ClearPage;
            }
            if (_buttonUndo != null)
            {
                _buttonUndo.Command = UiCommands.Undo;
            }
            if (_buttonRedo != null)
            {
                _buttonRedo.Command = UiCommands.Redo;
            }
            if (_buttonSend != null)
            {
                _buttonSend.Command = UiCommands.Send;

                // Binding to this control's IsShowSend lets the host show or hide send without
                // reaching into the template.
                Binding binding = new Binding()
                {
                    Path = new PropertyPath("IsShowSend"),
                    Source = this,
                    Converter = boolToVsbConverter,
                };
                _buttonSend.SetBinding(UIElement.VisibilityProperty, binding);
            }
            if (_radioPencil != null)
            {
                // The tool radios all raise Open; the string parameter picks the tool in
                // ItemsControl_CommandBinding_Executed.
                _radioPencil.Command = UiCommands.Open;
                _radioPencil.CommandParameter = "ToolPencil";
                // All four radios share one group name, so they stay mutually exclusive even if
                // the template places them in different panels.
                _radioPencil.GroupName = "ToolBoxRadioButtonGroup1";
                // Setting IsChecked in code does not raise a click, so Open is not executed here
                // and WritingTool keeps its current value until a radio is clicked.
                _radioPencil.IsChecked = true;
            }
            if (_radioFiveLines != null)
            {
                _radioFiveLines.Command = UiCommands.Open;
                // This part sends ToolGeo, so choosing it opens the shape tool built from
                // ShapesCfg.
                _radioFiveLines.CommandParameter = "ToolGeo";
                _radioFiveLines.GroupName = "ToolBoxRadioButtonGroup1";
            }
            if (_radioSelect != null)
            {
                _radioSelect.Command = UiCommands.Open;
                _radioSelect.CommandParameter = "ToolSelect";
                _radioSelect.GroupName = "ToolBoxRadioButtonGroup1";
            }
            if (_radioEraser != null)
            {
                _radioEraser.Command = UiCommands.Open;
                // The stroke eraser is the only eraser any radio here sends; ToolEraserByPoint and
                // ToolEmpty are reached only through other senders of Open.
                _radioEraser.CommandParameter = "ToolEraserByStroke";
                _radioEraser.GroupName = "ToolBoxRadioButtonGroup1";
            }
            if (_toggleBackground != null)
            {
                _toggleBackground.Command = UiCommands.ShowBackGround;
                // Binding the command parameter to the button's own IsChecked makes ShowBackGround
                // receive the checked state instead of a fixed value.
                var b = new Binding()
                {
                    Source = _toggleBackground,
                    Path = new PropertyPath("IsChecked"),
                };
                _toggleBackground.SetBinding(ToggleButton.CommandParameterProperty, b);
            }
            if (_geoPicker != null)
            {
                // Two-way, so a shape picked in the picker lands in SelectedShape and a shape set
                // on the ToolBox shows in the picker.
                Binding b = new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("SelectedShape"),
                    Mode = BindingMode.TwoWay,
                };
                _geoPicker.SetBinding(GeoPicker.SelectedShapeProperty, b);
                // No Mode is given, so the binding uses the default mode of the picker's ShapesCfg
                // property.
                b = new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("ShapesCfg"),
                };
                _geoPicker.SetBinding(GeoPicker.ShapesCfgProperty, b);
            }
            if (_colorSelector != null)
            {
                // Both colours are bound two-way, so the selector and the ToolBox properties
                // always show the same values.
                Binding b = new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("BackgroundColor"),
                    Mode = BindingMode.TwoWay
                };
                _colorSelector.SetBinding(ColorSelector.BackgroundColorProperty, b);
                b = new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("ForegroundColor"),
                    Mode = BindingMode.TwoWay
                };
                _colorSelector.SetBinding(ColorSelector.ForegroundColorProperty, b);
            }
            if (_strokeSizeSlider != null)
            {
                // The slider's value flows into StrokeSize, and values set on StrokeSize move the
                // slider.
                Binding b = new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("StrokeSize"),
                    Mode = BindingMode.TwoWay
                };
                _strokeSizeSlider.SetBinding(StrokeSizeSlider.StrokeSizeProperty, b);
            }
            #endregion
        }

        /// <summary>
        /// Handles Open raised by the radios or any other element inside the control, turning the
        /// tool name in the parameter into the tool stored in WritingTool.
        /// </summary>
        private void ItemsControl_CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is null or not a string is ignored, and WritingTool is left as it
            // was.
            string p = e.Parameter as string;
            if (p != null)
            {
                WritingToolBase tool;
                switch (p)
                {
                    // Each known name builds a fresh instance, so clicking the radio that is
                    // already selected still replaces the tool with a new object.
                    case "ToolEmpty":
                        tool = new ToolEmpty();
                        break;
                    case "ToolEraserByPoint":
                        tool = new ToolEraserByPoint();
                        break;
                    case "ToolEraserByStroke":
                        tool = new ToolEraserByStroke();
                        break;
                    case "ToolGeo":
                        // ToolGeo receives the ShapesCfg value current at the moment of the
                        // command, which may be null.
                        tool = new ToolGeo(ShapesCfg);
                        break;
                    case "ToolPencil":
                        tool = new ToolPencil();
                        break;
                    case "ToolSelect":
                        tool = new ToolSelect();
                        break;
                    default:
                        // An unknown name, such as "ToolFoo", keeps the present tool.
                        tool = WritingTool;
                        break;
                }
                // When tool is the same reference that WritingTool already holds, as in the
                // default case, the dependency property system sees no change and raises no change
                // notification.
                WritingTool = tool;
            }
        }
    }
}
