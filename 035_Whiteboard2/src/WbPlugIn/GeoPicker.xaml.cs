/*
 * Implements a templated WPF control made of a radio button for a shape tool, an optional
 * presenter for the chosen shape and a popup listing the shapes in ShapesCfg. OnApplyTemplate
 * requires the popup and the radio button but treats the presenter and the list as optional,
 * binding each only when present. Depending on ShowPopupMode, a click or hover on the radio button
 * opens the popup. Running GeoSelectedCommand with a shape stores it in SelectedShape, closes the
 * popup and checks the radio button, and the presenter shows the new shape through its binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfFrame.Commands;
using Whiteboard2.Stroke.Geo;
using Whiteboard2.WbPlugIn.Model;

namespace Whiteboard2.WbPlugIn
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    [TemplatePart(Name = "PRAT_RadioButton", Type = typeof(System.Windows.Controls.RadioButton))]
    [TemplatePart(Name = "PART_GeoPresenter", Type = typeof(GeoPresenter))]
    [TemplatePart(Name = "PART_ShapeList", Type = typeof(ItemsControl))]
    public class GeoPicker : System.Windows.Controls.Control
    {
        private System.Windows.Controls.Primitives.Popup? _popup;
        /// <summary>
        /// These fields are set only in OnApplyTemplate. The presenter and the list stay null if
        /// the template omits them.
        /// </summary>
        private RadioButton _radioButton;
        private GeoPresenter _geoPresenter;
        private ItemsControl _shapeList;

        /// <summary>
        /// The ShapesCfg created here is the registered default, so every GeoPicker that does not
        /// set ShapesCfg shares this one instance.
        /// </summary>
        public static readonly DependencyProperty ShapesCfgProperty =
            DependencyProperty.Register("ShapesCfg",
                typeof(ShapesCfg),
                typeof(GeoPicker),
                new PropertyMetadata(new ShapesCfg())
            );
        public static readonly DependencyProperty SelectedShapeProperty =
            DependencyProperty.Register("SelectedShape",
                typeof(OneShape),
                typeof(GeoPicker),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Created once in the constructor; executing it with a shape calls GeoSelected.
        /// </summary>
        public DelegateCommand<OneShape> GeoSelectedCommand { get; }

        static GeoPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GeoPicker), new FrameworkPropertyMetadata(typeof(GeoPicker)));
        }
        #region DependencyProperty

        public ShapesCfg ShapesCfg
        {
            get => (ShapesCfg)GetValue(ShapesCfgProperty);
            set => SetValue(ShapesCfgProperty, value);
        }
        public OneShape SelectedShape
        {
            get => (OneShape)GetValue(SelectedShapeProperty);
            set => SetValue(SelectedShapeProperty, value);
        }
        public ShowPopupMode ShowPopupMode { get; set; } = ShowPopupMode.WhenMouseClick;
        #endregion

        public GeoPicker()
        {
            // The command is created before ApplyTemplate, so it already exists when the template
            // is applied.
            GeoSelectedCommand = new DelegateCommand<OneShape>(GeoSelected);

            UpdateDefaultStyle();
            ApplyTemplate();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _popup = GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup;
            if (_popup == null)
            {
                throw new ApplicationException($"无效的 GeoPicker 样式,样式中未包含必须的元素 PART_Popup,\r\n当前样式:{Style}\r\n当前模版:{Template}");
            }

            // The part is looked up under the name PRAT_RadioButton, matching the TemplatePart
            // attribute above, so the template must use exactly this name.
            _radioButton = GetTemplateChild("PRAT_RadioButton") as RadioButton;
            if (_radioButton == null)
            {
                throw new ApplicationException($"无效的 GeoPicker 样式,样式中未包含必须的元素 RadioButton");
            }

            // These two parts get no null check because they are optional; the bindings below are
            // skipped when they are absent.
            _geoPresenter = GetTemplateChild("PART_GeoPresenter") as GeoPresenter;
            _shapeList = GetTemplateChild("PART_ShapeList") as ItemsControl;


            System.Windows.Data.Binding binding = new System.Windows.Data.Binding
            {
                Source = this
            };
            _popup.SetBinding(System.Windows.Controls.Primitives.Popup.PlacementTargetProperty, binding);

            binding = new System.Windows.Data.Binding
            {
                Source = this
            };
            _popup.SetBinding(FrameworkElement.TagProperty, binding);


            if (_geoPresenter != null)
            {
                binding = new System.Windows.Data.Binding
                {
                    Path = new PropertyPath(nameof(SelectedShape)),
                    Source = this
                };
                _geoPresenter.SetBinding(GeoPresenter.GeoProperty, binding);
            }

            if (_shapeList != null)
            {
                binding = new System.Windows.Data.Binding
                {
                    Path = new PropertyPath(nameof(ShapesCfg) + ".ShapeList"),
                    Source = this
                };
                _shapeList.SetBinding(ItemsControl.ItemsSourceProperty, binding);
            }


            _radioButton.MouseEnter += _radioButton_MouseEnter;
            _radioButton.Click += _radioButton_Click;

            // This name evaluates to "ToolBoxRadioButtonGroup1". Radio buttons that share a group
            // name are mutually exclusive, so checking this one unchecks the others in that group.
            _radioButton.GroupName = nameof(ToolBox) + "RadioButtonGroup" + "1";
        }

        private void _radioButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ShowPopupMode == ShowPopupMode.WhenMouseHover)
            {
                // Closing first makes an already open popup reopen, rather than leaving the
                // assignment to true with no effect.
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }
        private void _radioButton_Click(object sender, RoutedEventArgs e)
        {
            if (ShowPopupMode == ShowPopupMode.WhenMouseClick)
            {
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }
        /// <summary>
        /// SelectedShape is set first so the presenter shows the new shape. Then the popup closes
        /// and the radio button is checked, which unchecks the others in its group.
        /// </summary>
        private void GeoSelected(OneShape shape)
        {
            SelectedShape = shape;
            _popup.IsOpen = false;
            _radioButton.IsChecked = true;
        }
    }
}
