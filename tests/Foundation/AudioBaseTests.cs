/*
 * Checks the conversions between beats per minute and microseconds per quarter, and from frequency
 * to MIDI note number.
 */
using Music.AudioBase;
using Xunit;

namespace Tests.Foundation
{
    public class AudioBaseTests
    {
        [Fact]
        public void BpmCalculator_ConvertsBpmToTempoAndBack()
        {
            // 60,000,000 µs per minute / 120 = 500000.
            Assert.Equal(500000, BpmCalculator.Bpm2Tempo(120));
            Assert.Equal(120, BpmCalculator.Tempo2Bpm(500000));
        }

        [Fact]
        public void FreqToNote_GivesMidiNoteNumbersAndZeroOutsideTheRange()
        {
            Assert.Equal(69, Theorem.FreqToNote(440), 6);
            // Doubling the frequency is one octave, twelve notes above A4 at 69; zero and NaN give
            // 0.
            Assert.Equal(81, Theorem.FreqToNote(880), 6);
            Assert.Equal(0, Theorem.FreqToNote(0));
            Assert.Equal(0, Theorem.FreqToNote(double.NaN));
        }
    }
}
