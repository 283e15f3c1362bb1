/*
 * Lists the major key signatures by their count of fifths, from -7 (seven flats) to 7 (seven
 * sharps), each with a Chinese Description for display. The Sharp and Flat members repeat those
 * values under other names and carry the same Description text, so a description looked up through
 * either name of a value reads the same.
 */
using System.ComponentModel;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// 调号. The value is the fifths count of the key signature (sharps positive, flats
    /// negative), so it equals MasterBar.KeySignature. The Sharp/Flat names are aliases.
    /// </summary>
    public enum KeySigType
    {
        [Description("降C大调")] CFlatMajor = -7,
        [Description("降G大调")] GFlatMajor = -6,
        [Description("降D大调")] DFlatMajor = -5,
        [Description("降A大调")] AFlatMajor = -4,
        [Description("降E大调")] EFlatMajor = -3,
        [Description("降B大调")] BFlatMajor = -2,
        [Description("F大调")] FMajor = -1,
        [Description("C大调")] CMajor = 0,
        [Description("G大调")] GMajor = 1,
        [Description("D大调")] DMajor = 2,
        [Description("A大调")] AMajor = 3,
        [Description("E大调")] EMajor = 4,
        [Description("B大调")] BMajor = 5,
        [Description("升F大调")] FSharpMajor = 6,
        [Description("升C大调")] CSharpMajor = 7,

        /// <summary>
        /// These aliases share their values with the members above, so turning a value back into a
        /// name (ToString, Enum.GetName) may give either spelling; compare by value, not by name.
        /// </summary>
        [Description("C大调")] Sharp0 = CMajor,
        [Description("G大调")] Sharp1 = GMajor,
        [Description("D大调")] Sharp2 = DMajor,
        [Description("A大调")] Sharp3 = AMajor,
        [Description("E大调")] Sharp4 = EMajor,
        [Description("B大调")] Sharp5 = BMajor,
        [Description("升F大调")] Sharp6 = FSharpMajor,
        [Description("升C大调")] Sharp7 = CSharpMajor,
        [Description("F大调")] Flat1 = FMajor,
        [Description("降B大调")] Flat2 = BFlatMajor,
        [Description("降E大调")] Flat3 = EFlatMajor,
        [Description("降A大调")] Flat4 = AFlatMajor,
        [Description("降D大调")] Flat5 = DFlatMajor,
        [Description("降G大调")] Flat6 = GFlatMajor,
        [Description("降C大调")] Flat7 = CFlatMajor
    }
}
