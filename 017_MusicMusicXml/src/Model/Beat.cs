using System.Collections.Generic;
using System.Linq;
using Music.MusicXml.Enums;
using Music.MusicXml.Utils;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// One rhythmic event of a voice: a rest, a single note or a chord (all notes share the
    /// beat's duration). Times are in ticks, 960 per quarter.
    /// </summary>
    public class Beat
    {
        /// <summary>
        /// Shared by every Beat; each constructor takes the current value and increments it.
        /// </summary>
        public static int GlobalBeatId;

        public Beat()
        {
            Id = GlobalBeatId++;
            Notes = new List<Note>();
            SlurList = new List<Slur>();
            MusicXmlLyrics = new List<MusicXmlLyric>();
            Duration = Duration.Quarter;
            TupletNumerator = -1;
            TupletDenominator = -1;
            // Ppp is 0, so a default of 0 would export <ppp/> on every note.
            Dynamic = DynamicValue.F;
            GraceType = GraceType.NONE;
            StaffIndex = 1;
            VoiceIndex = 1;
        }

        public int Id { get; set; }
        public int Index { get; set; }
        public Voice ParentVoice { get; set; }
        public Beat NextBeat { get; set; }
        public Beat PreviousBeat { get; set; }

        public List<Note> Notes { get; }
        public bool IsRest { get; set; }
        public bool IsEmpty => !IsRest && Notes.Count == 0;

        public Duration Duration { get; set; }
        public int Dots { get; set; }
        /// <summary>
        /// actual-notes and normal-notes of a tuplet (3 in the time of 2); -1 when not a tuplet.
        /// </summary>
        public int TupletNumerator { get; set; }
        public int TupletDenominator { get; set; }
        /// <summary>
        /// MusicXML note type: "whole", "half", "quarter", "eighth", "16th" ...
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// MusicXML &lt;duration&gt; in the track's divisions per quarter.
        /// </summary>
        public int Dur { get; set; }

        public GraceType GraceType { get; set; }
        public bool IsGraceSlash { get; set; }
        public DynamicValue Dynamic { get; set; }
        public List<MusicXmlLyric> MusicXmlLyrics { get; }
        public string LyricText => MusicXmlLyrics.FirstOrDefault()?.Text;
        public List<Slur> SlurList { get; }
        public Tuplet RestTuplet { get; set; }

        /// <summary>
        /// MusicXML staff and voice numbers, 1-based.
        /// </summary>
        public int StaffIndex { get; set; }
        public int VoiceIndex { get; set; }

        public bool IsLegatoOrigin { get; set; }
        public bool IsLegatoDestination { get; set; }
        public bool IsEdited { get; set; }
        public bool IsResChosen { get; set; }

        public long AbsoluteDisplayStartTime { get; set; }
        public long AbsoluteDisplayEndTime { get; set; }
        public long AdjustStart { get; set; }

        public Note MaxNote => Notes.Count == 0 ? null : Notes.Aggregate((a, b) => b.RealValue > a.RealValue ? b : a);
        public Note MinNote => Notes.Count == 0 ? null : Notes.Aggregate((a, b) => b.RealValue < a.RealValue ? b : a);

        /// <summary>
        /// Grace beats take no time of their own in the voice.
        /// </summary>
        public int TimeLength => GraceType == GraceType.NONE ? CalculateDuration() : 0;

        /// <summary>
        /// Ticks of the beat: the written duration with dots, tuplet and grace applied. A dotted
        /// quarter is 1440, a triplet eighth 320.
        /// </summary>
        public int CalculateDuration()
        {
            var ticks = Duration.ToTicks();
            if (Dots > 0)
            {
                ticks = Utils.Utils.ApplyDot(ticks, Dots > 1);
            }
            if (TupletNumerator > 0 && TupletDenominator > 0)
            {
                ticks = Utils.Utils.ApplyTuplet(ticks, TupletNumerator, TupletDenominator);
            }
            if (GraceType != GraceType.NONE)
            {
                ticks = Utils.Utils.ApplyGrace(ticks);
            }
            return ticks;
        }

        public void AddNote(Note note)
        {
            note.ParentBeat = this;
            note.IndexInBeat = Notes.Count;
            Notes.Add(note);
        }

        public void RemoveNote(Note note)
        {
            Notes.Remove(note);
            for (var i = 0; i < Notes.Count; i++)
            {
                Notes[i].IndexInBeat = i;
            }
        }

        public Note GetNoteOnString(int noteString)
        {
            return Notes.Find(n => n.String == noteString);
        }

        /// <summary>
        /// Sets the display times from the previous beat of the voice (or the master bar's start)
        /// and finishes the notes. Dur is filled from the ticks when it was never read from a file.
        /// </summary>
        public void Finish()
        {
            var bar = ParentVoice?.ParentBar;
            var track = bar?.ParentStaff?.ParentTrack;
            var masterBars = track?.ParentScore?.MasterBars;
            long start = 0;
            if (ParentVoice != null && Index > 0 && Index < ParentVoice.Beats.Count && ParentVoice.Beats[Index - 1] != this)
            {
                start = ParentVoice.Beats[Index - 1].AbsoluteDisplayEndTime;
            }
            else if (masterBars != null && bar.IndexInStaff < masterBars.Count)
            {
                start = masterBars[bar.IndexInStaff].StartTime;
            }
            AbsoluteDisplayStartTime = start;
            AbsoluteDisplayEndTime = start + TimeLength;

            if (Dur <= 0 && GraceType == GraceType.NONE && track != null && track.Divisions > 0)
            {
                Dur = CalculateDuration() * track.Divisions / Utils.Utils.QuarterTimeInTick;
            }

            foreach (var note in Notes)
            {
                note.ParentBeat = this;
                note.Finish();
            }
        }

        /// <summary>
        /// Copies the beat with clones of its notes, slurs and lyrics; it gets a new Id and no
        /// links to a voice or neighbours.
        /// </summary>
        public Beat Clone()
        {
            var dst = new Beat
            {
                IsRest = IsRest,
                Duration = Duration,
                Dots = Dots,
                TupletNumerator = TupletNumerator,
                TupletDenominator = TupletDenominator,
                Type = Type,
                Dur = Dur,
                GraceType = GraceType,
                IsGraceSlash = IsGraceSlash,
                Dynamic = Dynamic,
                RestTuplet = RestTuplet?.Clone(),
                StaffIndex = StaffIndex,
                VoiceIndex = VoiceIndex,
                IsLegatoOrigin = IsLegatoOrigin,
                IsLegatoDestination = IsLegatoDestination,
                IsEdited = IsEdited,
                AbsoluteDisplayStartTime = AbsoluteDisplayStartTime,
                AbsoluteDisplayEndTime = AbsoluteDisplayEndTime,
                AdjustStart = AdjustStart
            };
            dst.SlurList.AddRange(SlurList.Select(s => s.Clone()));
            dst.MusicXmlLyrics.AddRange(MusicXmlLyrics.Select(l => l.Clone()));
            foreach (var note in Notes)
            {
                dst.AddNote(note.Clone());
            }
            return dst;
        }
    }
}
