/*
 * Defines a white piano key control whose border fill, tag and note label are driven by its own
 * dependency properties. The sized constructor makes the border fill the key and places the label
 * text block in the lower part of the key. It then binds the border, the text block and the text
 * block's two runs back to this control, so setting Letter, Number, ShowLetter or the size
 * properties updates the display. The parameterless constructor makes none of these bindings. The
 * label stays hidden until ShowLetter is set to Visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Music.Piano
{
    public partial class PianoWhiteKey : UserControl
    {
        /// <summary>
        /// Hidden by default, so a key built with the sized constructor shows no label until this
        /// is changed; Hidden still keeps the label's layout space, unlike Collapsed.
        /// </summary>
        public static readonly DependencyProperty ShowLetterProperty =
            DependencyProperty.Register("ShowLetter", typeof(Visibility), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty LetterProperty =
            DependencyProperty.Register("Letter", typeof(string), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PianoKeyBrackgroundProperty =
            DependencyProperty.Register("WhiteKeyBrackground", typeof(Brush), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PianoKeyBorderTagProperty =
            DependencyProperty.Register("WhiteKeyBorderTag", typeof(object), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PianoKeyIsPressProperty =
            DependencyProperty.Register("WhiteKeyIsPress", typeof(bool), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Font size of the whole label text block in device-independent units; the number run uses
        /// NumberSize instead.
        /// </summary>
        public static readonly DependencyProperty TextSizeProperty =
            DependencyProperty.Register("TextSize", typeof(double), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(15.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register("Number", typeof(string), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Lets the number run sit raised or lowered relative to the letter, for example
        /// Superscript or Subscript; the Baseline default keeps both on one line.
        /// </summary>
        public static readonly DependencyProperty NumberBaselineAlignmentProperty =
            DependencyProperty.Register("NumberBaselineAlignment", typeof(BaselineAlignment), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(BaselineAlignment.Baseline, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty NumberSizeProperty =
            DependencyProperty.Register("NumberSize", typeof(double), typeof(PianoWhiteKey),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Visibility ShowLetter
        {
            get { return (Visibility)GetValue(ShowLetterProperty); }
            set { SetValue(ShowLetterProperty, value); }
        }

        public string Letter
        {
            get { return (string)GetValue(LetterProperty); }
            set { SetValue(LetterProperty, value); }
        }

        public Brush WhiteKeyBrackground
        {
            get { return (Brush)GetValue(PianoKeyBrackgroundProperty); }
            set { SetValue(PianoKeyBrackgroundProperty, value); }
        }

        public object WhiteKeyBorderTag
        {
            get { return GetValue(PianoKeyBorderTagProperty); }
            set { SetValue(PianoKeyBorderTagProperty, value); }
        }

        public bool WhiteKeyIsPress
        {
            get { return (bool)GetValue(PianoKeyIsPressProperty); }
            set { SetValue(PianoKeyIsPressProperty, value); }
        }

        public double TextSize
        {
            get { return (double)GetValue(TextSizeProperty); }
            set { SetValue(TextSizeProperty, value); }
        }

        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public BaselineAlignment NumberBaselineAlignment
        {
            get { return (BaselineAlignment)GetValue(NumberBaselineAlignmentProperty); }
            set { SetValue(NumberBaselineAlignmentProperty, value); }
        }

        public double NumberSize
        {
            get { return (double)GetValue(NumberSizeProperty); }
            set { SetValue(NumberSizeProperty, value); }
        }

        public PianoWhiteKey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The width and height become the key's fixed size, and all label geometry below is
        /// derived from them as percentages.
        /// </summary>
        public PianoWhiteKey(double width, double height)
        {
            InitializeComponent();
            this.Width = width;
            this.Height = height;
            BrdWhiteKey.Width = width;
            BrdWhiteKey.Height = height;
            // For a height of 200 the label gets a top margin of 140 and a height of 50. For a
            // width of 40 its width is 34, which is 85% of the key.
            var lowerHeight = height * 70d / 100d;
            TxtNote.Width = width / 100d * 85d;
            TxtNote.Height = height / 100d * 25d;
            TxtNote.Margin = new Thickness(0, lowerHeight, 0, 0);
            // Set before the bindings are made; the pressed flag itself is not bound to any
            // element here.
            WhiteKeyIsPress = false;
            BrdWhiteKey.SetBinding(Border.BackgroundProperty, new Binding("WhiteKeyBrackground") { Source = this, Mode = BindingMode.TwoWay });
            BrdWhiteKey.SetBinding(Border.TagProperty, new Binding("WhiteKeyBorderTag") { Source = this, Mode = BindingMode.TwoWay });
            TxtNote.SetBinding(TextBlock.VisibilityProperty, new Binding("ShowLetter") { Source = this, Mode = BindingMode.TwoWay });
            TxtNote.SetBinding(TextBlock.FontSizeProperty, new Binding("TextSize") { Source = this, Mode = BindingMode.TwoWay });
            // Letter and Number fill two runs inside the one label, so their texts appear side by
            // side, with the number run taking its own size and baseline.
            RunLetter.SetBinding(Run.TextProperty, new Binding("Letter") { Source = this, Mode = BindingMode.TwoWay });
            RunNote.SetBinding(Run.BaselineAlignmentProperty, new Binding("NumberBaselineAlignment") { Source = this, Mode = BindingMode.TwoWay });
            RunNote.SetBinding(Run.TextProperty, new Binding("Number") { Source = this, Mode = BindingMode.TwoWay });
            RunNote.SetBinding(Run.FontSizeProperty, new Binding("NumberSize") { Source = this, Mode = BindingMode.TwoWay });
        }
    }
}
