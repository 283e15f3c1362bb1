using System.Linq;

namespace Music.Piano
{
    /// <summary>
    /// Keyboard facts by MIDI note number (pitch class = note % 12, 0 = C).
    /// </summary>
    public static class Utils
    {
        private static readonly int[] BlackPitchClasses = { 1, 3, 6, 8, 10 };

        /// <summary>
        /// Per pitch class, the white keys of the octave that lie before it, counted from C: for a
        /// white key its index among the seven, for a black key the white keys left of its gap.
        /// </summary>
        public static readonly int[] NoteNumberIndex = { 0, 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6 };

        /// <summary>
        /// The letters of the seven white keys, indexed like NoteNumberIndex.
        /// </summary>
        public static readonly string[] NoteLetters = { "C", "D", "E", "F", "G", "A", "B" };

        public static bool IsWhitekey(int noteNumber)
        {
            return !BlackPitchClasses.Contains(noteNumber % 12);
        }
    }
}
