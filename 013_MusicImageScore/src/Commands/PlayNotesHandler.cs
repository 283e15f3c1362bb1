using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Music.ImageScore.Commands
{
    /// <summary>
    /// Sounds timed notes through a MidiComponent, clocked by DateTime.Now: a note starts once the
    /// clock passes its start and stops once it passes its end. Only one list plays at a time.
    /// </summary>
    public class PlayNotesHandler
    {
        private readonly object _lock = new object();
        private readonly List<(double end, int note)> _sounding = new List<(double end, int note)>();
        private CancellationTokenSource _cts;
        private DateTime _startTime;
        private DateTime _pausedTime;

        public PlayNotesHandler(MidiComponent midiComponent)
        {
            MidiComponent = midiComponent;
        }

        public MidiComponent MidiComponent { get; }

        public bool IsPlaying { get; private set; }

        public bool IsPaused { get; private set; }

        /// <summary>
        /// Plays notes given as (start, end) in milliseconds from the list's start and a MIDI note
        /// number; speed 2 plays them twice as fast. Stops what was playing; ends when the last note
        /// ends or Stop is called.
        /// </summary>
        public async Task PlayAsync(IEnumerable<(double start, double end, int note)> notes, double speed = 1)
        {
            var list = notes.OrderBy(n => n.start).ToList();
            CancellationToken token;
            lock (_lock)
            {
                StopCore();
                _cts = new CancellationTokenSource();
                token = _cts.Token;
                _startTime = DateTime.Now;
                IsPlaying = true;
            }

            var next = 0;
            while (!token.IsCancellationRequested)
            {
                lock (_lock)
                {
                    if (token.IsCancellationRequested)
                        break;
                    if (!IsPaused)
                    {
                        var now = (DateTime.Now - _startTime).TotalMilliseconds * speed;
                        foreach (var n in _sounding.Where(s => s.end <= now).ToList())
                        {
                            MidiComponent.NoteOff(n.note);
                            _sounding.Remove(n);
                        }

                        for (; next < list.Count && list[next].start <= now; next++)
                        {
                            MidiComponent.NoteOn(list[next].note);
                            _sounding.Add((list[next].end, list[next].note));
                        }

                        if (next == list.Count && _sounding.Count == 0)
                        {
                            IsPlaying = false;
                            return;
                        }
                    }
                }

                await Task.Delay(5);
            }
        }

        /// <summary>
        /// Pauses the playing notes, keeping the time reached; called again, it goes on from there.
        /// </summary>
        public void PauseByDatetime()
        {
            lock (_lock)
            {
                if (!IsPlaying)
                    return;
                if (IsPaused)
                {
                    _startTime += DateTime.Now - _pausedTime;
                    IsPaused = false;
                    return;
                }

                _pausedTime = DateTime.Now;
                IsPaused = true;
                ReleaseSounding();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                StopCore();
            }
        }

        private void StopCore()
        {
            _cts?.Cancel();
            _cts = null;
            IsPlaying = false;
            IsPaused = false;
            ReleaseSounding();
        }

        private void ReleaseSounding()
        {
            _sounding.ForEach(n => MidiComponent.NoteOff(n.note));
            _sounding.Clear();
        }
    }
}
