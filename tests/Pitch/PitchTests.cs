/*
 * Tests the pitch tracker and the wave helpers on synthetic 16 kHz mono tones. They cover the MIDI
 * pitch of a tone and none for silence, use of earlier short buffers, history reset and reinstall,
 * per-frame pitch and volume, the FFT peak, and trimming of silent frames. Tone builds each input,
 * and its start offset continues the sine's phase so consecutive buffers join into one unbroken
 * wave. Tests that call TrackPitchApi share its state: one resets it first, another relies on what
 * its own earlier calls left behind.
 */
using System;
using System.Linq;
using Music.Audio2.NAudioExt;
using Music.PitchTrack4CS;
using Xunit;

namespace Tests.Pitch
{
    // One class: TrackPitchApi keeps one native tracker per process, so these run one at a time.
    public class PitchTests
    {
        // 16 kHz 16-bit mono frame of a sine (amplitude 0 gives silence).
        static byte[] Tone(double hz, int samples, double amplitude = 0.5, int start = 0)
        {
            // Two bytes per sample; 1600 samples are a tenth of a second at 16 kHz.
            var bytes = new byte[samples * 2];
            // The phase uses start + i, not i, so a buffer made with start = k × 160 picks up
            // where the one before it ended.
            for (var i = 0; i < samples; i++)
                BitConverter.GetBytes((short)(amplitude * 32767 * Math.Sin(2 * Math.PI * hz * (start + i) / 16000))).CopyTo(bytes, i * 2);
            return bytes;
        }

        [Fact]
        public void GetPitch_GivesMidiNoteOfTone_AndNoneForSilence()
        {
            var info = TrackPitchApi.GetPitch(Tone(440, 1600));
            Assert.True(info.HasPitch);
            // 440 Hz is A4, MIDI 69; the range allows ±0.1.
            Assert.InRange(info.PitchValue, 68.9, 69.1);

            // 3200 zero bytes are 1600 silent samples, the same length as the tone.
            var silent = TrackPitchApi.GetPitch(new byte[3200]);
            Assert.False(silent.HasPitch);
            Assert.Equal(0, silent.PitchValue);
        }

        [Fact]
        public void GetPitch_OfShortRecorderBuffers_UsesTheFramesBefore()
        {
            // Clears history left by earlier tests, so only these six buffers count.
            TrackPitchApi.Reset1();
            PitchInfo info = null;
            // Each buffer is 160 samples, 10 ms; 220 Hz is an octave below 440, so 57 is expected.
            for (var k = 0; k < 6; k++)
                info = TrackPitchApi.GetPitch(Tone(220, 160, 0.5, k * 160));
            Assert.True(info.HasPitch);
            Assert.InRange(info.PitchValue, 56.9, 57.1);
        }

        [Fact]
        public void Reset1_FlushesHistory_AndUninstall1_LetsGetPitchStartAgain()
        {
            // The tone fills the history that the next, 320-byte (160-sample) silent buffer is
            // heard with.
            TrackPitchApi.GetPitch(Tone(440, 1600));
            // A short silent buffer is still heard with the tone before it...
            Assert.True(TrackPitchApi.GetPitch(new byte[320]).HasPitch);
            TrackPitchApi.GetPitch(Tone(440, 1600));
            TrackPitchApi.Reset1();
            // ...but not once the history is flushed.
            Assert.False(TrackPitchApi.GetPitch(new byte[320]).HasPitch);

            TrackPitchApi.Uninstall1();
            // A second Uninstall1 must not throw, and GetPitch afterwards must start the tracker
            // again.
            TrackPitchApi.Uninstall1();
            var info = TrackPitchApi.GetPitch(Tone(440, 1600));
            Assert.True(info.HasPitch);
            Assert.InRange(info.PitchValue, 68.9, 69.1);
        }

        [Fact]
        public void GetWavSample_GivesPitchAndVolumeOfFrame()
        {
            var sample = Tone(440, 1600).GetWavSample(NAudioExt.WaveFormat16000);
            Assert.InRange(sample.PitchInfo.PitchValue, 68.9, 69.1);
            // Amplitude 0.5 is expected as a volume near 50.
            Assert.InRange(sample.Volume, 49, 51);
            // Samples keep their sign: a positive peak is a positive volume.
            Assert.Equal(0.5f, new byte[] { 0x00, 0x40 }.ByteArrayToFloatArray(NAudioExt.WaveFormat16000)[0]);
        }

        [Fact]
        public void GetFftResultFromWaveData_PeaksAtToneFrequency()
        {
            // 1024 samples at 16 kHz give bins 15.625 Hz apart, and 1000 Hz falls exactly on bin
            // 64, so the peak reads 1000 to three places.
            var wave = Enumerable.Range(0, 1024).Select(i => (float)Math.Sin(2 * Math.PI * 1000 * i / 16000)).ToArray();
            var peak = NAudioExt.GetFftResultFromWaveData(wave, 16000).OrderByDescending(r => r.Intensity).First();
            Assert.Equal(1000, peak.Frequency, 3);
            // The pitch is the MIDI number of the frequency: 69 + 12·log2(1000/440) ≈ 83.21.
            Assert.Equal(69 + 12 * Math.Log2(1000 / 440.0), peak.Pitch, 3);
            // A length of 1000 is refused, unlike 1024.
            Assert.Throws<ArgumentException>(() => NAudioExt.GetFftResultFromWaveData(new float[1000], 16000));
        }

        [Fact]
        public void TrimSamples_DropsSilentFramesAtBothEnds()
        {
            // Silent, tone, silent, tone, silent, silent: trimming drops one frame in front and
            // two behind but keeps the silent frame between the tones.
            var frames = new[] { new byte[3200], Tone(440, 1600), new byte[3200], Tone(330, 1600), new byte[3200], new byte[3200] }
                .Select(f => f.GetWavSample(NAudioExt.WaveFormat16000)).ToList();
            var trimmed = frames.TrimSamples();
            Assert.Equal(frames.GetRange(1, 3), trimmed);
            // A list holding only a silent frame trims to nothing.
            Assert.Empty(frames.Take(1).ToList().TrimSamples());
        }
    }
}
