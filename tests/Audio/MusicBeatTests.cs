/*
 * Runs MusicBeat muted at fast tempos and records its HitBeatEvent. It checks the bar and beat
 * numbers that each hit reports and the total play time, and that Pause, Resume and Stop act on a
 * PlayAsync that is still running.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Music.MetronomeModule.Metronome;
using Xunit;

namespace Tests.Audio
{
    public class MusicBeatTests
    {
        [Fact]
        public async Task PlayAsync_HitsEveryBeatOfEveryBarInTimeThenEnds()
        {
            // 3/8 at quarter = 300: an eighth note lasts 100 ms.
            using var beat = new MusicBeat { Numerator = 3, Denominator = 8, Tempo = 300, BeatTimes = 2, IsMute = true };
            var hits = new List<(int, int)>();
            beat.HitBeatEvent += (s, e) => hits.Add((e.Times, e.Counting));

            var clock = Stopwatch.StartNew();
            await beat.PlayAsync();

            // Times is the bar and Counting the beat within it, giving six hits of 100 ms each,
            // which is the 600 ms that the time check allows 20 ms under.
            Assert.Equal(new[] { (1, 1), (1, 2), (1, 3), (2, 1), (2, 2), (2, 3) }, hits);
            // Six beats, the last one lasting to the end.
            Assert.InRange(clock.ElapsedMilliseconds, 580, 2000);
        }

        [Fact]
        public async Task PauseHoldsTheBeatAndStopEndsIt()
        {
            using var beat = new MusicBeat { Numerator = 4, Denominator = 4, Tempo = 600, BeatTimes = int.MaxValue, IsMute = true };
            var hits = 0;
            beat.HitBeatEvent += (s, e) => hits++;

            var playing = beat.PlayAsync();
            await Task.Delay(250);
            beat.Pause();
            // At 600 a quarter lasts 100 ms; the 50 ms wait lets a beat already under way land
            // before the count is taken, and the following 300 ms, three beats' worth, must add
            // none.
            await Task.Delay(50);
            var pausedAt = hits;
            await Task.Delay(300);
            Assert.Equal(pausedAt, hits);

            beat.Resume();
            await Task.Delay(300);
            Assert.True(hits > pausedAt);

            beat.Stop();
            // Stop must end PlayAsync within a second, even though BeatTimes would never run out.
            Assert.Same(playing, await Task.WhenAny(playing, Task.Delay(1000)));
        }
    }
}
