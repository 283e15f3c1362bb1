using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;

namespace Music.ImageScore.Commands
{
    /// <summary>
    /// Plays one track of a score through its PlayNotesHandler: by time, by bars at a speed, with a
    /// band unit (another track of the same score) beside it, or a list of steps.
    /// </summary>
    public class PlayUnit
    {
        private CancellationTokenSource _cts;
        private PlayUnit _bandPlayUnit;

        public PlayUnit(Track track, PlayNotesHandler playNotesHandler)
        {
            Track = track;
            PlayNotesHandler = playNotesHandler;
        }

        public Track Track { get; }

        public PlayNotesHandler PlayNotesHandler { get; }

        /// <summary>
        /// Quarter notes per minute: the score's tempo.
        /// </summary>
        public int Tempo => Track.ParentScore?.GetTempo() ?? Score.DefaultTempo;

        /// <summary>
        /// Plays the notes sounding from startTimeSpan to endTimeSpan (null: from the start, to the end).
        /// </summary>
        public void Play(TimeSpan? startTimeSpan, TimeSpan? endTimeSpan)
        {
            var bars = Track.Staffs[0].Bars;
            var start = startTimeSpan?.TotalMilliseconds ?? 0;
            var end = endTimeSpan?.TotalMilliseconds ?? double.MaxValue;
            var notes = GetNotes(bars.First(), bars.Last()).Where(n => n.start >= start && n.start < end)
                .Select(n => (n.start - start, Math.Min(n.end, end) - start, n.note));
            Run(token => PlayNotesHandler.PlayAsync(notes));
        }

        /// <summary>
        /// After intervalLeaferTimeSpan, plays startBar to endBar at speed again and again, waiting
        /// intervalTimeSpan between the passes, until stopped.
        /// </summary>
        public void PlayInterValAndSpeed(Bar startBar, Bar endBar, TimeSpan intervalTimeSpan, TimeSpan intervalLeaferTimeSpan, Double speed)
        {
            var notes = GetNotes(startBar, endBar);
            Run(async token =>
            {
                await Task.Delay(intervalLeaferTimeSpan, token);
                while (!token.IsCancellationRequested)
                {
                    await PlayNotesHandler.PlayAsync(notes, speed);
                    await Task.Delay(intervalTimeSpan, token);
                }
            });
        }

        /// <summary>
        /// Plays startBar to endBar together with the same bars of the band unit.
        /// </summary>
        public void PlayBandAccompany(PlayUnit bandPlayUnit, Bar startBar, Bar endBar)
        {
            var notes = GetNotes(startBar, endBar);
            var bandNotes = bandPlayUnit.GetNotes(startBar.IndexInStaff, endBar.IndexInStaff);
            Run(token => Task.WhenAll(PlayNotesHandler.PlayAsync(notes), bandPlayUnit.PlayNotesHandler.PlayAsync(bandNotes)), bandPlayUnit);
        }

        /// <summary>
        /// Plays startBar to endBar with the band again and again, each pass step faster (speed 1 first),
        /// until a pass would last less than maxSpeedTimeSpan: from there on it keeps that fastest speed.
        /// Null maxSpeedTimeSpan: no limit.
        /// </summary>
        public void PlaySpeedAndFastestPlay(PlayUnit bandPlayUnit, Bar startBar, Bar endBar, Double step, TimeSpan? maxSpeedTimeSpan)
        {
            var notes = GetNotes(startBar, endBar);
            var bandNotes = bandPlayUnit.GetNotes(startBar.IndexInStaff, endBar.IndexInStaff);
            var length = notes.Concat(bandNotes).Select(n => n.end).DefaultIfEmpty(0).Max();
            var fastest = maxSpeedTimeSpan is { TotalMilliseconds: > 0 } max ? length / max.TotalMilliseconds : double.MaxValue;
            Run(async token =>
            {
                for (var speed = 1.0; !token.IsCancellationRequested; speed = Math.Min(speed + step, Math.Max(fastest, 1)))
                {
                    await Task.WhenAll(PlayNotesHandler.PlayAsync(notes, speed), bandPlayUnit.PlayNotesHandler.PlayAsync(bandNotes, speed));
                }
            }, bandPlayUnit);
        }

        /// <summary>
        /// Plays steps: step i starts at ordinateValueList[i] milliseconds with the MIDI note
        /// verticalCoordinateValueList[i] and lasts to the next step's start (the last one, one beat).
        /// </summary>
        public void PlayStepList(List<double> ordinateValueList, List<double> verticalCoordinateValueList)
        {
            var count = Math.Min(ordinateValueList.Count, verticalCoordinateValueList.Count);
            var notes = Enumerable.Range(0, count).Select(i => (ordinateValueList[i],
                i + 1 < count ? ordinateValueList[i + 1] : ordinateValueList[i] + 60000.0 / Tempo,
                (int)Math.Round(verticalCoordinateValueList[i]))).ToList();
            Run(token => PlayNotesHandler.PlayAsync(notes));
        }

        /// <summary>
        /// Stops this unit and the band unit playing with it.
        /// </summary>
        public void StopByScore()
        {
            _cts?.Cancel();
            _cts = null;
            PlayNotesHandler.Stop();
            _bandPlayUnit?.StopByScore();
            _bandPlayUnit = null;
        }

        /// <summary>
        /// The notes of this track's bars with the given indexes, timed from the first bar's start at
        /// the score's tempo (960 ticks per quarter note); a tied note lengthens the one it continues.
        /// </summary>
        public List<(double start, double end, int note)> GetNotes(int startBarIndex, int endBarIndex)
        {
            var bars = Track.Staffs[0].Bars;
            return GetNotes(bars[startBarIndex], bars[endBarIndex]);
        }

        public List<(double start, double end, int note)> GetNotes(Bar startBar, Bar endBar)
        {
            var msPerTick = 60000.0 / (Utils.QuarterTimeInTick * Tempo);
            var notes = new List<(double start, double end, int note)>();
            double time = 0;
            foreach (var bar in Track.Staffs[0].Bars.Where(b => b.IndexInStaff >= startBar.IndexInStaff && b.IndexInStaff <= endBar.IndexInStaff))
            {
                foreach (var beat in bar.Voices[0].Beats)
                {
                    var end = time + beat.CalculateDuration() * msPerTick;
                    foreach (var note in beat.IsRest ? Enumerable.Empty<Note>() : beat.Notes)
                    {
                        // RealValue counts C4 as 48, MIDI as 60.
                        var key = note.RealValue + 12;
                        var tied = note.IsTieStop ? notes.FindLastIndex(n => n.note == key) : -1;
                        if (tied >= 0)
                            notes[tied] = (notes[tied].start, end, notes[tied].note);
                        else
                            notes.Add((time, end, key));
                    }

                    time = end;
                }
            }

            return notes;
        }

        private void Run(Func<CancellationToken, Task> play, PlayUnit bandPlayUnit = null)
        {
            StopByScore();
            _bandPlayUnit = bandPlayUnit;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            play(token).ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
