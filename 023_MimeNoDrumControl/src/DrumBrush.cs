/*
 * Holds shared, type-wide WPF brushes for drawing a drum control: flat and radial fills for odd
 * and even beats, graded radial node fills, and image brushes loaded from pack URIs in the
 * MimeNo.DrumControl assembly. Every radial fill comes from one helper that builds a two-stop
 * gradient. All fields are static, so each brush instance is shared by every user of the class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MimeNo.DrumControl
{
    public class DrumBrush
    {
        /// <summary>
        /// The begin colors also seed the flat brushes below, so they must be declared first, since
        /// static initializers run in text order.
        /// </summary>
        public static Color BeginOddBeatColor = Color.FromRgb(255, 255, 0);
        public static Color BeginEvenBeatColor = Color.FromArgb(255,253,252,249);

        public static Color EndOddBeatColor = Color.FromRgb(255, 204, 0);
        public static Color EndEvenBeatColor = Color.FromArgb(255, 53, 197, 17);

        /// <summary>
        /// Color is a struct, so the brush keeps its own copy; assigning BeginOddBeatColor later
        /// does not recolor OddBrush.
        /// </summary>
        public static SolidColorBrush OddBrush = new SolidColorBrush(BeginOddBeatColor);
        public static SolidColorBrush EvenBrush = new SolidColorBrush(BeginEvenBeatColor);

        public static RadialGradientBrush EvenRgBrush;
        /// <summary>
        /// The chained assignment makes both fields refer to one brush object, so a change made
        /// through either field shows up in both.
        /// </summary>
        public static RadialGradientBrush OddRgBrush = EvenRgBrush= CreatRadialDrumBrush(Color.FromRgb(225, 225, 225), Color.FromRgb(131, 131, 131),2,1);

        /// <summary>
        /// Down each series the end-stop offset grows from 0.5 to 1.5; at 0.5 the end color pads
        /// the outer half, while at 1.5 the edge of the brush shows only two thirds of the blend.
        /// </summary>
        public static RadialGradientBrush OddNodeBrush64 = CreatRadialDrumBrush(Color.FromRgb(255, 249, 0), Color.FromRgb(255, 209, 0), 0.5, 1);
        public static RadialGradientBrush OddNodeBrush128 = CreatRadialDrumBrush(Color.FromRgb(255, 249, 0), Color.FromRgb(255, 204, 51), 0.7, 1);
        public static RadialGradientBrush OddNodeBrush192 = CreatRadialDrumBrush(Color.FromRgb(255, 252, 0), Color.FromRgb(255, 153, 0), 0.9, 1);
        public static RadialGradientBrush OddNodeBrush255 = CreatRadialDrumBrush(Color.FromRgb(255, 249, 0), Color.FromRgb(255, 102, 0), 1.5, 1);
        
        public static RadialGradientBrush EvenNodeBrush64 = CreatRadialDrumBrush(Color.FromRgb(220, 255, 219), Color.FromRgb(89, 255, 81), 0.5, 1);
        public static RadialGradientBrush EvenNodeBrush128 = CreatRadialDrumBrush(Color.FromRgb(183, 255, 183), Color.FromRgb(97, 255, 79), 0.7, 1);
        public static RadialGradientBrush EvenNodeBrush192 = CreatRadialDrumBrush(Color.FromRgb(183, 255, 183), Color.FromRgb(17, 230, 0), 0.9, 1);
        public static RadialGradientBrush EvenNodeBrush255 = CreatRadialDrumBrush(Color.FromRgb(173, 254, 172), Color.FromRgb(19, 160, 12), 1.5, 1);
        
        /// <summary>
        /// The bitmap is loaded from the assembly's resources when the class is first used, not
        /// when the brush is drawn.
        /// </summary>
        public static ImageBrush NoneOddImageBrush= new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/None_o.png", UriKind.RelativeOrAbsolute)));
        public static ImageBrush NoneEvenImageBrush= new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/None_e.png", UriKind.RelativeOrAbsolute)));

        /// <summary>
        /// Builds a gradient from begincolor at the center to endcolor at the given offset. An
        /// offset above 1, such as 2, puts the end stop outside the brush, so the edge shows a mid
        /// blend; an offset below 1 fills the rest with endcolor.
        /// </summary>
        static private RadialGradientBrush CreatRadialDrumBrush(Color begincolor, Color endcolor, double offset, double opacity)
        {
            RadialGradientBrush rg = new RadialGradientBrush();
            GradientStop beginStop = new GradientStop(begincolor, 0);
            GradientStop endStop = new GradientStop(endcolor, offset);
            rg.GradientStops.Add(beginStop);
            rg.GradientStops.Add(endStop);
            rg.Opacity = opacity;
            return rg;
        }

        /// <summary>
        /// Look up brushes by drum name; each name also has a "_c" key for a second image, and an
        /// unknown key throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, ImageBrush> DrumDicBrushes =new Dictionary<string, ImageBrush>
        {
            {"军鼓",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/军鼓.png", UriKind.RelativeOrAbsolute))) },
            {"军鼓_c",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/军鼓_c.png", UriKind.RelativeOrAbsolute))) },
            {"底鼓",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/底鼓.png", UriKind.RelativeOrAbsolute))) },
            {"底鼓_c",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/底鼓_c.png", UriKind.RelativeOrAbsolute))) },
            {"踩镲",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/踩镲.png", UriKind.RelativeOrAbsolute))) },
            {"踩镲_c",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/踩镲_c.png", UriKind.RelativeOrAbsolute))) },
            {"吊镲",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/吊镲.png", UriKind.RelativeOrAbsolute))) },
            {"吊镲_c",new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/吊镲_c.png", UriKind.RelativeOrAbsolute))) }
        };
    




    }
}
