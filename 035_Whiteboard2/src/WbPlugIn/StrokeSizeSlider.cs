/*
 * A templated control exposes a StrokeSize dependency property (default 5.0) and opens a popup
 * from its template button, either on click or on mouse enter, depending on ShowPopupMode. The
 * static constructor points the control at its default style. OnApplyTemplate then looks up
 * PART_Popup and PART_Button, throws if either is missing, and wires the button events. The
 * handlers use the popup field, so they depend on the template having been applied first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Whiteboard2.WbPlugIn.Model;


namespace Whiteboard2.WbPlugIn
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_Button", Type = typeof(ButtonBase))]
    public class StrokeSizeSlider : UserControl
    {
        private Popup _popup;
        private ButtonBase _buttonBase;


        public double StrokeSize
        {
            get { return (double)GetValue(StrokeSizeProperty); }
            set { SetValue(StrokeSizeProperty, value); }
        }

        public static readonly DependencyProperty StrokeSizeProperty =
            DependencyProperty.Register("StrokeSize", typeof(double), typeof(StrokeSizeSlider), new PropertyMetadata(5.0));

        //属性:弹出方式
        public ShowPopupMode ShowPopupMode { get; set; } = ShowPopupMode.WhenMouseClick;


        static StrokeSizeSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrokeSizeSlider), new FrameworkPropertyMetadata(typeof(StrokeSizeSlider)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _popup = GetTemplateChild("PART_Popup") as Popup;
            if (_popup == null)
            {
                throw new ApplicationException("无效的 StrokeSizeSlider 样式,样式中未包含必须的元素 PART_Popup");
            }

            _buttonBase = GetTemplateChild("PART_Button") as ButtonBase;
            if (_buttonBase == null)
            {
                throw new ApplicationException("无效的 StrokeSizeSlider 样式,样式中未包含必须的元素 PART_Button");
            }
            _buttonBase.Click += _buttonBase_Click;
            _buttonBase.MouseEnter += _buttonBase_MouseEnter;
        }

        private void _buttonBase_Click(object sender, RoutedEventArgs e)
        {

            if (ShowPopupMode == ShowPopupMode.WhenMouseClick)
            {
                // Setting IsOpen to true on an open popup changes nothing, so closing it first
                // forces an already open popup to close and show again.
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }

        }

        private void _buttonBase_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This path only opens the popup; nothing in this class closes it again.
            if (ShowPopupMode == ShowPopupMode.WhenMouseEnter)
            {
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }

        }

    }
}
