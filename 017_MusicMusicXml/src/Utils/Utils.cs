/*
 * Gathers timing, velocity and notation helpers built around 960 ticks per quarter note.
 * ValueToTicks turns a note denominator into ticks, and ApplyDot, ApplyTuplet and ApplyGrace
 * adjust that tick count. TicksToMillis converts ticks to time at a given tempo. The remaining
 * methods map enum values to MusicXML text, clef lines and octave shifts, with a fallback for
 * unlisted values.
 */
using System.Collections.Generic;
using Music.MusicXml.Enums;

namespace Music.MusicXml.Utils
{
    public static class Utils
    {
        public const int QuarterTimeInTick = 960;
        public const int PercussionChannel = 9; // According to MIDI standard

        private const int MinVelocity = 15;
        private const int VelocityIncrement = 16;

        /// <summary>
        /// Converts the time in ticks to milliseconds. Fractions of a millisecond are truncated.
        /// </summary>
        /// <param name="ticks">The time in ticks</param>
        /// <param name="tempo">The tempo in quarter notes per minute</param>
        /// <returns>The time in milliseconds</returns>
        public static int TicksToMillis(int ticks, int tempo)
        {
            // Each quarter lasts 60000 / tempo ms, spread over 960 ticks; for example, 960 ticks
            // at tempo 120 give 500 ms, and 480 ticks give 250.
            var value = ticks * (60000d / (tempo * QuarterTimeInTick));
            return (int) value;
        }

        public static int ToTicks(this Duration duration)
        {
            // The enum's underlying int is used as the note denominator, so its values must be 1,
            // 2, 4, 8 and so on, or negative for percussion.
            return ValueToTicks((int)duration);
        }
        
        public static int ValueToTicks(int duration)
        {
            if (duration < 0) // Percussion durations are in reciprocal form
                return QuarterTimeInTick * 4 * -duration;

            // A whole note is four quarters; 8 gives 480, 4 gives 960, and 3 gives 1280.
            return (int)(QuarterTimeInTick * (4f / duration));
        }

        public static int ApplyDot(int ticks, bool isDoubleDotted)
        {
            // A double dot adds three quarters of the value: 960 becomes 960 + 240 * 3 = 1680.
            if (isDoubleDotted)
                return ticks + ((ticks >> 2) * 3);
            // A single dot adds half: 960 becomes 1440. The shift truncates odd tick counts.
            return ticks + (ticks >> 1);
        }

        public static int ApplyTuplet(int ticks, int numerator, int denominator)
        {
            // Multiplying before dividing keeps precision; a 3:2 triplet on 960 gives 960 * 2 / 3
            // = 640. A zero numerator throws DivideByZeroException.
            return (ticks * denominator) / numerator;
        }

        public static int ApplyGrace(int ticks)
        {
            // A grace note takes one eighth of the value: 960 becomes 120.
            return ticks >> 3;
        }

        public static int DynamicToVelocity(DynamicValue dyn)
        {
            // The enum's position steps the velocity by 16 from 15; for example, value 0 gives 15
            // and value 5 gives 95.
            return MinVelocity + (int) dyn * VelocityIncrement;
        }

        public static int CeilingPowerOfTwo(int number)
        {
            // Doubles from 1 until it reaches the number: 5 gives 8, 8 stays 8, and anything up to
            // 1 gives 1.
            var result = 1;
            while (result < number)
                result <<= 1;
            return result;
        }

        public static int FloorPowerOfTwo(int number)
        {
            // Halves the ceiling: 5 gives 4, but an exact power also drops, so 8 gives 4.
            return CeilingPowerOfTwo(number) >> 1;
        }

        public static bool IsPowerOfTwo(this int value)
        {
            // Subtracting 1 flips the lowest set bit and the bits below it, so the AND is zero
            // only when one bit is set; zero is excluded explicitly.
            return value != 0 && (value & (value - 1)) == 0;
        }

        public static KeyValuePair<string, int> GetClefAndLine(Clef clef)
        {
            // These defaults are returned for any clef the switch does not list.
            var signId = "G";
            var line = 2;
            switch (clef)
            {
                case Clef.Neutral:
                    signId = "percussion";
                    line = 2;
                    break;
                case Clef.C3:
                case Clef.C4:
                    signId = "C";
                    line = clef == Clef.C3 ? 3 : 4;
                    break;
                case Clef.F4:
                    signId = "F";
                    line = 4;
                    break;
                case Clef.G2:
                    signId = "G";
                    line = 2;
                    break;
            }
            return new KeyValuePair<string, int>(signId, line);
        }
        
        /// <summary>
        /// Gives the same sign names as GetClefAndLine but without the line, and also falls back to
        /// "G".
        /// </summary>
        public static string GetClef(Clef clef)
        {
            switch (clef)
            {
                case Clef.Neutral:
                    return "percussion";
                case Clef.C3:
                    return "C";
                case Clef.C4:
                    return "C";
                case Clef.F4:
                    return "F";
                case Clef.G2:
                    return "G";
                default:
                    return "G";
            }
        }
        
        public static int GetClefOttavia(ClefOttavia co)
        {
            // Returns the octave shift: +2 and +1 for the upward marks, -1 and -2 for the downward
            // ones, and 0 otherwise.
            switch (co)
            {
                case ClefOttavia._15ma:
                    return 2;
                case ClefOttavia._8va:
                    return 1;
                case ClefOttavia._8vb:
                    return -1;
                case ClefOttavia._15mb:
                    return -2;
                default:
                    return 0;
            }
        }

        public static string GetBarlineLocation(BarLineLocation bl)
        {
            // This mapper and the ones after it return an empty string for any value they do not
            // list.
            switch (bl)
            {
                case BarLineLocation.Left:
                    return "left";
                case BarLineLocation.Right:
                    return "right";
                default:
                    return string.Empty;
            }
        }

        public static string GetBarlineStyle(BarStyle bs)
        {
            switch (bs)
            {
                case BarStyle.Dotted:
                    return "dotted";
                case BarStyle.LightLight:
                    return "light-light";
                case BarStyle.LightHeavy:
                    return "light-heavy";
                case BarStyle.None:
                    return "none";
                default:
                    return string.Empty;
            }
        }

        public static string GetStem(Stem stem)
        {
            switch (stem)
            {
                case Stem.Up:
                    return "up";
                case Stem.Down:
                    return "down";
                case Stem.Double:
                    return "double";
                default:
                    return string.Empty;
            }
        }

        public static string GetDynamics(DynamicValue d)
        {
            switch (d)
            {
                case DynamicValue.Ppp:
                    return "ppp";
                case DynamicValue.Pp:
                    return "pp";
                case DynamicValue.P:
                    return "p";
                case DynamicValue.Mp:
                    return "mp";
                case DynamicValue.Mf:
                    return "mf";
                case DynamicValue.F:
                    return "f";
                case DynamicValue.Ff:
                    return "ff";
                case DynamicValue.Fff:
                    return "fff";
                default:
                    return string.Empty;
            }
        }

        public static string GetSyllabic(Syllabic s)
        {
            switch (s)
            {
                case Syllabic.Begin:
                    return "begin";
                case Syllabic.Single:
                    return "single";
                case Syllabic.End:
                    return "end";
                case Syllabic.Middle:
                    return "middle";
                default:
                    return string.Empty;
            }
        }

        public static string GetBeamType(BeamTypes b)
        {
            switch (b)
            {
                case BeamTypes.Begin:
                    return "begin";
                case BeamTypes.Continue:
                    return "continue";
                case BeamTypes.End:
                    return "end";
                default:
                    return string.Empty;
            }
        }
    }
}
