/*
 * Holds a beam's number and type, with copy and clone helpers and an ordering by number.
 */
using Music.MusicXml.Enums;
using System;

namespace Music.MusicXml.Model
{
    public class Beam: IComparable<Beam>
    {
        public int Number { get; set; }
        public BeamTypes Types { get; set; }

        public Beam()
        {
            Number = 0;
            Types = BeamTypes.None;
        }

        public Beam Clone()
        {
            var result = new Beam();
            CopyTo(this, result);
            return result;
        }

        public static void CopyTo(Beam src, Beam dst)
        {
            // With a null source, dst keeps its current values.
            if (src == null)
            {
                return;
            }
            dst.Number = src.Number;
            dst.Types = src.Types;
        }


        /// <summary>
        /// Orders by Number alone, so beams with equal numbers but different types compare as
        /// equal.
        /// </summary>
        public int CompareTo(Beam other)
        {
            if (this.Number < other.Number)
            {
                return -1;
            }
            else if (this.Number == other.Number)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
