// Stand-in for the Material colour swatches (a third-party colour set that no served package
// holds here): the 19 palettes as hue lists 50..900, written by hand.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace Whiteboard2.WbPlugIn.Model.Colors
{
    /// <summary>
    /// A palette's name and its colours in order.
    /// </summary>
    public interface ISwatch
    {
        string Name { get; }

        IEnumerable<Color> Hues { get; }
    }

    /// <summary>
    /// A named palette whose hues run from light to dark.
    /// </summary>
    public abstract class Swatch : ISwatch
    {
        /// <summary>
        /// hues is split on single spaces; each token is read as three two-digit hex pairs for red,
        /// green and blue, so "0A1B2C" gives 10, 27, 44.
        /// </summary>
        protected Swatch(string name, string hues)
        {
            Name = name;
            // Color.FromRgb makes each colour fully opaque; a token shorter than six characters
            // makes Substring throw, a non-hex character makes byte.Parse throw, and a double
            // space leaves an empty token that throws too.
            Hues = hues.Split(' ').Select(h => Color.FromRgb(
                byte.Parse(h.Substring(0, 2), NumberStyles.HexNumber),
                byte.Parse(h.Substring(2, 2), NumberStyles.HexNumber),
                byte.Parse(h.Substring(4, 2), NumberStyles.HexNumber))).ToList();
        }

        public string Name { get; }

        /// <summary>
        /// Holds the parsed list, in the order the tokens were given.
        /// </summary>
        public IEnumerable<Color> Hues { get; }
    }

    /// <summary>
    /// Each subclass only passes a name and a hue string to the base constructor; here ten tokens
    /// give ten colours.
    /// </summary>
    public class RedSwatch : Swatch
    {
        public RedSwatch() : base("Red", "FFEBEE FFCDD2 EF9A9A E57373 EF5350 F44336 E53935 D32F2F C62828 B71C1C") { }
    }

    public class PinkSwatch : Swatch
    {
        public PinkSwatch() : base("Pink", "FCE4EC F8BBD0 F48FB1 F06292 EC407A E91E63 D81B60 C2185B AD1457 880E4F") { }
    }

    public class PurpleSwatch : Swatch
    {
        public PurpleSwatch() : base("Purple", "F3E5F5 E1BEE7 CE93D8 BA68C8 AB47BC 9C27B0 8E24AA 7B1FA2 6A1B9A 4A148C") { }
    }

    public class DeepPurpleSwatch : Swatch
    {
        public DeepPurpleSwatch() : base("DeepPurple", "EDE7F6 D1C4E9 B39DDB 9575CD 7E57C2 673AB7 5E35B1 512DA8 4527A0 311B92") { }
    }

    public class IndigoSwatch : Swatch
    {
        public IndigoSwatch() : base("Indigo", "E8EAF6 C5CAE9 9FA8DA 7986CB 5C6BC0 3F51B5 3949AB 303F9F 283593 1A237E") { }
    }

    public class BlueSwatch : Swatch
    {
        public BlueSwatch() : base("Blue", "E3F2FD BBDEFB 90CAF9 64B5F6 42A5F5 2196F3 1E88E5 1976D2 1565C0 0D47A1") { }
    }

    public class LightBlueSwatch : Swatch
    {
        public LightBlueSwatch() : base("LightBlue", "E1F5FE B3E5FC 81D4FA 4FC3F7 29B6F6 03A9F4 039BE5 0288D1 0277BD 01579B") { }
    }

    public class CyanSwatch : Swatch
    {
        public CyanSwatch() : base("Cyan", "E0F7FA B2EBF2 80DEEA 4DD0E1 26C6DA 00BCD4 00ACC1 0097A7 00838F 006064") { }
    }

    public class TealSwatch : Swatch
    {
        public TealSwatch() : base("Teal", "E0F2F1 B2DFDB 80CBC4 4DB6AC 26A69A 009688 00897B 00796B 00695C 004D40") { }
    }

    public class GreenSwatch : Swatch
    {
        public GreenSwatch() : base("Green", "E8F5E9 C8E6C9 A5D6A7 81C784 66BB6A 4CAF50 43A047 388E3C 2E7D32 1B5E20") { }
    }

    public class LightGreenSwatch : Swatch
    {
        public LightGreenSwatch() : base("LightGreen", "F1F8E9 DCEDC8 C5E1A5 AED581 9CCC65 8BC34A 7CB342 689F38 558B2F 33691E") { }
    }

    public class LimeSwatch : Swatch
    {
        public LimeSwatch() : base("Lime", "F9FBE7 F0F4C3 E6EE9C DCE775 D4E157 CDDC39 C0CA33 AFB42B 9E9D24 827717") { }
    }

    public class YellowSwatch : Swatch
    {
        public YellowSwatch() : base("Yellow", "FFFDE7 FFF9C4 FFF59D FFF176 FFEE58 FFEB3B FDD835 FBC02D F9A825 F57F17") { }
    }

    public class AmberSwatch : Swatch
    {
        public AmberSwatch() : base("Amber", "FFF8E1 FFECB3 FFE082 FFD54F FFCA28 FFC107 FFB300 FFA000 FF8F00 FF6F00") { }
    }

    public class OrangeSwatch : Swatch
    {
        public OrangeSwatch() : base("Orange", "FFF3E0 FFE0B2 FFCC80 FFB74D FFA726 FF9800 FB8C00 F57C00 EF6C00 E65100") { }
    }

    public class DeepOrangeSwatch : Swatch
    {
        public DeepOrangeSwatch() : base("DeepOrange", "FBE9E7 FFCCBC FFAB91 FF8A65 FF7043 FF5722 F4511E E64A19 D84315 BF360C") { }
    }

    public class BrownSwatch : Swatch
    {
        public BrownSwatch() : base("Brown", "EFEBE9 D7CCC8 BCAAA4 A1887F 8D6E63 795548 6D4C41 5D4037 4E342E 3E2723") { }
    }

    public class GreySwatch : Swatch
    {
        public GreySwatch() : base("Grey", "FAFAFA F5F5F5 EEEEEE E0E0E0 BDBDBD 9E9E9E 757575 616161 424242 212121") { }
    }

    /// <summary>
    /// Like the other subclasses, all its parsing happens in Swatch.
    /// </summary>
    public class BlueGreySwatch : Swatch
    {
        public BlueGreySwatch() : base("BlueGrey", "ECEFF1 CFD8DC B0BEC5 90A4AE 78909C 607D8B 546E7A 455A64 37474F 263238") { }
    }
}
