/*
 * Implements a templated WPF control for picking a foreground and a background color from two
 * palettes in a popup. The constructor loads the template right away, and OnApplyTemplate finds
 * the popup, the opening button and both palettes, throwing if any of them is missing. Each
 * palette's SelectedColor is bound two-way to ForegroundColor or BackgroundColor. A pick in a
 * palette therefore changes the control's property, and OnPropertyChanged reports that change
 * through SelectedColorChanged. A pick made by mouse click also closes the popup, and
 * ShowPopupMode decides whether the button opens the popup on click or on hover.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WpfFrame.Commands;
using Whiteboard2.WbPlugIn.Model;
using Whiteboard2.WbPlugIn.Model.Colors;

namespace Whiteboard2.WbPlugIn
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    [TemplatePart(Name = "PART_ButtonBase", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_ForegroundColorPalette", Type = typeof(Palette))]
    [TemplatePart(Name = "PART_BackgroundColorPalette", Type = typeof(Palette))]
    public class ColorSelector : System.Windows.Controls.Control
    {
        /// <summary>
        /// These template parts are filled by OnApplyTemplate and stay null until a template has
        /// been applied. The event handlers below use them without null checks.
        /// </summary>
        private System.Windows.Controls.Primitives.ButtonBase? _button;
        private System.Windows.Controls.Primitives.Popup? _popup;
        private Palette? _foregroundColorPalette;
        private Palette? _backgroundColorPalette;

        /// <summary>
        /// Raised once for each change of either color. The args carry the name of the changed
        /// property, ForegroundColor or BackgroundColor, so one handler can tell the two apart.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler? SelectedColorChanged;
        #region DependencyProperty

        /// <summary>
        /// The default list is built once, when the property is registered. Every ColorSelector
        /// that never sets Swatches shares this same list instance.
        /// </summary>
        public static readonly DependencyProperty SwatchesProperty =
            DependencyProperty.Register("Swatches",
                typeof(IEnumerable<ISwatch>),
                typeof(ColorSelector),
                new PropertyMetadata(new List<ISwatch>()
                {
                    new AmberSwatch(),
                    new BlueGreySwatch(),
                    new BlueSwatch(),
                    new BrownSwatch(),
                    new CyanSwatch(),
                    new DeepOrangeSwatch(),
                    new DeepPurpleSwatch(),
                    new GreenSwatch(),
                    new GreySwatch(),
                    new IndigoSwatch(),
                    new LightBlueSwatch(),
                    new LightGreenSwatch(),
                    new LimeSwatch(),
                    new OrangeSwatch(),
                    new PinkSwatch(),
                    new PurpleSwatch(),
                    new RedSwatch(),
                    new TealSwatch(),
                    new YellowSwatch()
                })
            );
        /// <summary>
        /// Both color properties default to default(Color), whose channels are all zero, until a
        /// palette or the caller sets them.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor",
                typeof(Color),
                typeof(ColorSelector),
                new PropertyMetadata(default(Color)));

        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register("ForegroundColor",
                typeof(Color),
                typeof(ColorSelector),
                new PropertyMetadata(default(Color)));

        static ColorSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorSelector), new FrameworkPropertyMetadata(typeof(ColorSelector)));
        }

        public IEnumerable<ISwatch> Swatches
        {
            get { return (IEnumerable<ISwatch>)GetValue(ColorSelector.SwatchesProperty); }
            set { SetValue(ColorSelector.SwatchesProperty, value); }
        }
        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }
        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it can't be bound or styled.
        /// It is read on each button event, so a change takes effect at the next click or hover.
        /// </summary>
        public ShowPopupMode ShowPopupMode { get; set; } = ShowPopupMode.WhenMouseClick;
        #endregion

        /// <summary>
        /// Calling UpdateDefaultStyle and ApplyTemplate here means the template parts are found
        /// while the control is being constructed. A template that lacks a part throws at that
        /// point rather than at first layout.
        /// </summary>
        public ColorSelector()
        {
            UpdateDefaultStyle();
            ApplyTemplate();
        }

        /// <summary>
        /// Each required part is looked up and checked before any of them is used. The binding and
        /// event wiring at the end dereference all four, so the checks must stay ahead of it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _popup = GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup;
            if (_popup == null)
            {
                throw new ApplicationException($"无效的 ColorSelector 样式,样式中未包含必须的元素 PART_Popup,\r\n当前样式:{Style}\r\n当前模版:{Template}");
            }

            _button = GetTemplateChild("PART_ButtonBase") as System.Windows.Controls.Primitives.ButtonBase;
            if (_button == null)
            {
                throw new ApplicationException($"无效的 ColorSelector 样式,样式中未包含必须的元素 PART_ButtonBase");
            }

            _foregroundColorPalette = GetTemplateChild("PART_ForegroundColorPalette") as Palette;
            if (_foregroundColorPalette == null)
            {
                throw new ApplicationException($"无效的 ColorSelector 样式,样式中未包含必须的元素 PART_ForegroundColorPalette");
            }

            _backgroundColorPalette = GetTemplateChild("PART_BackgroundColorPalette") as Palette;
            if (_backgroundColorPalette == null)
            {
                throw new ApplicationException($"无效的 ColorSelector 样式,样式中未包含必须的元素 PART_BackgroundColorPalette");
            }

            SetTempBinding();

            _button.MouseEnter += ColorSelector_OnMouseEnter;
            _button.Click += ColorSelector_OnClick;

            // Both palettes share one handler because a mouse pick in either only needs to close
            // the popup. The color itself has already reached this control through the two-way
            // binding.
            _foregroundColorPalette.SelectedColorPickedByMouseClick += _backgroundColorPalette_SelectedColorPickedByMouseClick; ;
            _backgroundColorPalette.SelectedColorPickedByMouseClick += _backgroundColorPalette_SelectedColorPickedByMouseClick;
        }

        /// <summary>
        /// 临时使用
        /// </summary>
        void SetTempBinding()
        {
            // A binding with a Source and no Path yields the source object itself. PlacementTarget
            // therefore becomes this control, and the popup is positioned against it.
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding
            {
                Source = this
            };
            _popup.SetBinding(System.Windows.Controls.Primitives.Popup.PlacementTargetProperty, binding);

            binding = new System.Windows.Data.Binding
            {
                Source = this
            };
            // Tag also receives the control itself, which gives the popup's content a way to reach
            // it.
            _popup.SetBinding(FrameworkElement.TagProperty, binding);

            // TwoWay means a color picked in the palette writes back to ForegroundColor, and a
            // color set on the control shows as selected in the palette.
            binding = new System.Windows.Data.Binding
            {
                Path = new PropertyPath(nameof(ForegroundColor)),
                Source = this,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            _foregroundColorPalette.SetBinding(Palette.SelectedColorProperty, binding);

            binding = new System.Windows.Data.Binding
            {
                Path = new PropertyPath(nameof(BackgroundColor)),
                Source = this,
                Mode = System.Windows.Data.BindingMode.TwoWay
            };
            _backgroundColorPalette.SetBinding(Palette.SelectedColorProperty, binding);
        }

        private void _backgroundColorPalette_SelectedColorPickedByMouseClick(object? sender, EventArgs e)
        {
            _popup.IsOpen = false;
        }
        void ColorSelector_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (ShowPopupMode == ShowPopupMode.WhenMouseHover)
            {
                // Setting IsOpen to false first means a popup that is already open is closed and
                // opened again, instead of the assignment to true having no effect.
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }
        void ColorSelector_OnClick(object sender, RoutedEventArgs e)
        {
            if (ShowPopupMode == ShowPopupMode.WhenMouseClick)
            {
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }

        /// <summary>
        /// WPF calls this for every dependency property change on the control, but only the two
        /// color properties become SelectedColorChanged notifications. A change to one color raises
        /// exactly one event.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == BackgroundColorProperty)
            {
                SelectedColorChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(BackgroundColor)));
            }

            if (e.Property == ForegroundColorProperty)
            {
                SelectedColorChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ForegroundColor)));
            }
        }
    }
}
