/*
 * Defines a black piano key control whose inner border takes its fill and tag from the control's
 * own dependency properties. The sized constructor gives the control and the border the same width
 * and height, clears the pressed flag, and binds the border to this control. After that, writes to
 * BlackKeyBrackground or BlackKeyBorderTag reach the border. The parameterless constructor makes
 * none of these bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Music.Piano
{
    public partial class PianoBlackKey : UserControl
    {
        /// <summary>
        /// Defaults to a black brush and, like the other two properties here, binds two-way by
        /// default when used as a binding target.
        /// </summary>
        public static readonly DependencyProperty PianoKeyBrackgroundProperty =
            DependencyProperty.Register("BlackKeyBrackground", typeof(Brush), typeof(UserControl),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PianoKeyBorderTagProperty =
            DependencyProperty.Register("BlackKeyBorderTag", typeof(object), typeof(UserControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PianoKeyIsPressProperty =
            DependencyProperty.Register("BlackKeyIsPress", typeof(bool), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush BlackKeyBrackground
        {
            get { return (Brush)GetValue(PianoKeyBrackgroundProperty); }
            set { SetValue(PianoKeyBrackgroundProperty, value); }
        }

        public object BlackKeyBorderTag
        {
            get { return GetValue(PianoKeyBorderTagProperty); }
            set { SetValue(PianoKeyBorderTagProperty, value); }
        }

        public bool BlackKeyIsPress
        {
            get { return (bool)GetValue(PianoKeyIsPressProperty); }
            set { SetValue(PianoKeyIsPressProperty, value); }
        }

        public PianoBlackKey()
        {
            InitializeComponent();
        }

        public PianoBlackKey(double width, double height)
        {
            InitializeComponent();
            this.Width = width;
            this.Height = height;
            BlackKeyIsPress = false;
            BrdBlackKey.Width = width;
            BrdBlackKey.Height = height;
            // These bindings use this control as their Source, so no DataContext is needed;
            // two-way mode lets a change made on the border's Background or Tag flow back into the
            // control's property.
            BrdBlackKey.SetBinding(Border.BackgroundProperty, new Binding("BlackKeyBrackground") { Source = this, Mode = BindingMode.TwoWay });
            BrdBlackKey.SetBinding(Border.TagProperty, new Binding("BlackKeyBorderTag") { Source = this, Mode = BindingMode.TwoWay });
        }
    }
}
