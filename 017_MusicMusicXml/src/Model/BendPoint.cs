/*
 * Stores one bend point as an offset and a value, with copy and clone helpers.
 */
namespace Music.MusicXml.Model
{
    public class BendPoint
    {
        /// <summary>
        /// The constructor stores its arguments without checking them against these limits.
        /// </summary>
        public const int MaxPosition = 60;
        public const int MaxValue = 12;
        public int Offset { get; set; }  
        public int Value { get; set; }

        public BendPoint(int offset = 0, int value = 0)
        {
            Offset = offset;
            Value = value;
        }

        public static void CopyTo(BendPoint src, BendPoint dst)
        {
            dst.Offset = src.Offset;
            dst.Value = src.Value;
        }


        public BendPoint Clone()
        {
            var result = new BendPoint(0, 0);
            CopyTo(this, result);
            return result;
        }
    }
}
