/*
 * A WPF dial control holding an integer Value kept within Minimum and Maximum and shown as a
 * read-only Angle between -130 and 130 degrees. Value and Angle drive each other through their
 * change callbacks: a new Value recomputes Angle, and a new Angle (from a click or drag on the
 * template's canvas) recomputes Value. Each side writes only when its result differs, which ends
 * the loop. Optional plus and minus template buttons step Value by one and are enabled only while
 * that step stays in range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Music.Controls2
{
    public class TempoChanger : Control
    {
        // Canvas on which this control is drawn
        Canvas _mainCanvas;

        // + and - ButtonBases (buttons) on both sides of the control
        ButtonBase _buttonMinus;
        ButtonBase _buttonAdd;

        static TempoChanger()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TempoChanger),
                new FrameworkPropertyMetadata(typeof(TempoChanger)));
        }

        #region Minimum

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(TempoChanger), new PropertyMetadata(40, MinimumPropertyChanged,
                MinimumPropertyCoerce));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// A Minimum set above the current Maximum comes back as Maximum (Maximum 160, Minimum 200
        /// gives 160); Maximum's coerce mirrors this against Minimum.
        /// </summary>
        static object MinimumPropertyCoerce(DependencyObject d, object baseValue)
        {
            if (d is TempoChanger control && baseValue is int value)
            {
                if (value > control.Maximum)
                {
                    return control.Maximum;
                }
            }
            return baseValue;
        }

        static void MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TempoChanger control)
            {
                // Value is recoerced first so a bound that now excludes it pulls it back in; the
                // angle is recomputed even if Value is unchanged, because the same Value sits at a
                // new spot in a different range.
                control.CoerceValue(ValueProperty);
                control.UpdateAngleByValue();
                control.UpdateButtonEnable();
            }
        }

        #endregion

        #region Maximum

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(TempoChanger), new PropertyMetadata(160, MaximumPropertyChanged,
                MaximumPropertyCoerce));

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        static object MaximumPropertyCoerce(DependencyObject d, object baseValue)
        {
            if (d is TempoChanger control && baseValue is int value)
            {
                if (value < control.Minimum)
                {
                    return control.Minimum;
                }
            }
            return baseValue;
        }

        static void MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TempoChanger control)
            {
                control.CoerceValue(ValueProperty);
                control.UpdateAngleByValue();
                control.UpdateButtonEnable();
            }
        }

        #endregion

        #region Value

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(TempoChanger), new PropertyMetadata(0, ValuePropertyChanged,
                ValuePropertyCoerce));

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Clamps into Minimum..Maximum; the default of 0 lies below the default Minimum of 40, so
        /// setting 0 yields 40.
        /// </summary>
        static object ValuePropertyCoerce(DependencyObject d, object baseValue)
        {
            if (d is TempoChanger control && baseValue is int value)
            {
                if (value < control.Minimum)
                {
                    return control.Minimum;
                }
                if (value > control.Maximum)
                {
                    return control.Maximum;
                }
            }
            return baseValue;
        }

        static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TempoChanger control)
            {
                control.UpdateAngleByValue();
                control.UpdateButtonEnable();
            }
        }

        #endregion

        #region Angle

        /// <summary>
        /// Only this class can set Angle, through this key; 0 points straight up and positive
        /// angles run clockwise.
        /// </summary>
        static readonly DependencyPropertyKey AngleKey =
            DependencyProperty.RegisterReadOnly("Angle", typeof(int), typeof(TempoChanger),
                new PropertyMetadata(0, AnglePropertyChanged));

        public static readonly DependencyProperty AngleProperty = AngleKey.DependencyProperty;

        public int Angle
        {
            get { return (int)GetValue(AngleProperty); }
            private set { SetValue(AngleKey, value); }
        }

        static void AnglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TempoChanger control)
            {
                // Writing Angle feeds back into Value: dragging to Angle 5 on 40–160 gives
                // round(40 + 120*135/260) = 102, Value's callback maps 102 back to Angle 4, which
                // again yields 102, so the dial snaps to the nearest Value.
                control.UpdateValueByAngle();
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every part is optional: a template lacking one leaves its field null and that input
            // unwired.
            _mainCanvas = GetTemplateChild("PART_MainCanvas") as Canvas;
            if (_mainCanvas != null)
            {
                _mainCanvas.MouseLeftButtonDown += MainCanvas_OnMouseLeftButtonDown;
                _mainCanvas.MouseMove += MainCanvas_OnMouseMove;
            }

            _buttonMinus = GetTemplateChild("PART_ButtonMinus") as ButtonBase;
            if (_buttonMinus != null)
            {
                _buttonMinus.Click += _buttonMinus_Click;
            }

            _buttonAdd = GetTemplateChild("PART_ButtonAdd") as ButtonBase;
            if (_buttonAdd != null)
            {
                _buttonAdd.Click += _buttonAdd_Click;
            }
        }

        void UpdateButtonEnable()
        {
            if (_buttonAdd != null)
            {
                // The null checks matter because property callbacks can run before any template is
                // applied.
                _buttonAdd.IsEnabled = Value < Maximum;
            }
            if (_buttonMinus != null)
            {
                _buttonMinus.IsEnabled = Value > Minimum;
            }
        }

        void _buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (Value < Maximum)
            {
                Value++;
            }
        }

        void _buttonMinus_Click(object sender, RoutedEventArgs e)
        {
            if (Value > Minimum)
            {
                Value--;
            }
        }

        void MainCanvas_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Half the canvas height serves as both radius and centre coordinate, so the centre is
            // taken as (radius, radius).
            UpdateAngleByMousePoint(e.GetPosition(_mainCanvas), _mainCanvas.ActualHeight / 2);
            e.Handled = true;
        }

        void MainCanvas_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Only a drag with the left button held moves the dial; plain hovering does nothing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                UpdateAngleByMousePoint(e.GetPosition(_mainCanvas), _mainCanvas.ActualHeight / 2);
            }
            e.Handled = true;
        }

        Point _lastPoint;

        void UpdateAngleByMousePoint(Point mousePoint, double radius)
        {
            // A repeated event at the same point is skipped rather than recomputing an identical
            // angle.
            if (_lastPoint.Equals(mousePoint))
            {
                return;
            }
            _lastPoint = mousePoint;
            // 求出与圆心的距离
            var distance = Math.Sqrt((mousePoint.X - radius) * (mousePoint.X - radius) + (mousePoint.Y - radius) * (mousePoint.Y - radius));
            // Points within 30 units of the centre are ignored and leave Angle unchanged.
            if (distance <= 30)
            {
                return;
            }
            // 求出与Y轴负半轴的夹角
            var currentAngle = Math.Asin(Math.Abs(mousePoint.Y - radius) / distance) / Math.PI * 180;
            // Asin gives 0–90 degrees from the horizontal; these branches extend it to a clockwise
            // angle from the leftward ray: left 0, top 90, right 180, bottom 270.
            if (mousePoint.X > radius && mousePoint.Y < radius)
            {
                currentAngle = 180 - currentAngle;
            }
            else if (mousePoint.X > radius && mousePoint.Y > radius)
            {
                currentAngle = 180 + currentAngle;
            }
            else if (mousePoint.X < radius && mousePoint.Y > radius)
            {
                currentAngle = 360 - currentAngle;
            }
            // 再将角度-90
            currentAngle = currentAngle - 90;
            // After subtracting 90 and wrapping into -180..180, up is 0: a point straight right
            // gives 180 - 90 = 90, one straight left gives 0 - 90 = -90.
            if (currentAngle < 0)
            {
                currentAngle += 360;
            }
            if (currentAngle > 180)
            {
                currentAngle -= 360;
            }
            // The clamps keep the pointer out of the 100-degree gap at the bottom: lower-left with
            // asin 45 gives 315 - 90 = 225, wrapped to -135, then held at -130.
            if (currentAngle < -130)
            {
                currentAngle = -130;
            }
            if (currentAngle > 130)
            {
                currentAngle = 130;
            }

            Angle = (int)currentAngle;
        }

        void UpdateAngleByValue()
        {
            // (-130°,130°)
            var angle = (int)Math.Round((Value - Minimum) / (double)(Maximum - Minimum) * 260 - 130);
            // Linear map of the range onto 260 degrees: on 40–160, Value 100 gives 60/120*260 -
            // 130 = 0 and Value 41 gives -127.83, rounded to -128; the comparison avoids re-firing
            // Angle's callback when nothing moved.
            if (Angle != angle)
            {
                Angle = angle;
            }
        }

        void UpdateValueByAngle()
        {
            // Inverse map: Angle -128 on 40–160 gives 40 + 120*2/260 = 40.92, rounded to 41, the
            // Value that produced it, so no further write occurs.
            var value = (int)Math.Round(Minimum + (Maximum - Minimum) * (Angle + 130d) / 260);
            if (Value != value)
            {
                Value = value;
            }
        }

    }
}
