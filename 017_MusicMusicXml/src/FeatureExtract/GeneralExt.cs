/*
 * Edits a loaded score model and maps numbers to note names: it can reset every note's pitch, copy
 * pitches from one score onto another, shuffle all bars, move one bar, and turn a semitone number
 * into a note name. The bar-reordering methods apply one ordering to the master bars and to the
 * bars of every staff, so the staffs stay lined up. They keep tempo and clef settings on whichever
 * bar ends up first, then call Finish on the score. Two small data classes hold an interval with
 * two note strings, and note arguments read from a three-character string.
 */
using Music.MusicXml.Model;
using System;
using MoreLinq;
using System.Linq;
using BaseExtensions;

namespace Music.MusicXml.FeatureExtract
{   
    public static class GeneralExt
    {
        /// <summary>
        /// These three tables are indexed by semitone within the octave, with 0 being C. Black keys
        /// are spelled as flats, so at index 1 Notes gives "Db", Steps gives the letter 'D' and
        /// Accidentals gives ForceFlat.
        /// </summary>
        static readonly string[] Notes = new string[]{"C", "Db", "D", "Eb", "E", "F", "Gb", "G", "Ab", "A", "Bb", "B"};
        static readonly char[] Steps = new char[]{'C', 'D', 'D', 'E', 'E', 'F', 'G', 'G', 'A', 'A', 'B', 'B'};
        static readonly Music.MusicXml.Model.NoteAccidentalMode[] Accidentals = new NoteAccidentalMode[] {
            NoteAccidentalMode.Default, 
            NoteAccidentalMode.ForceFlat, 
            NoteAccidentalMode.Default,
            NoteAccidentalMode.ForceFlat,
            NoteAccidentalMode.Default,
            NoteAccidentalMode.Default,
            NoteAccidentalMode.ForceFlat,
            NoteAccidentalMode.Default,
            NoteAccidentalMode.ForceFlat,
            NoteAccidentalMode.Default,
            NoteAccidentalMode.ForceFlat,
            NoteAccidentalMode.Default
        };
        
        public static void WipeNotesPitch(this Score score){
            // Every note in every track, staff, bar, voice and beat becomes A4 with no alteration.
            // Rhythm and beat structure are left as they were.
            score.Tracks.SelectMany(v=>v.Staffs).SelectMany(v=>v.Bars).SelectMany(v=>v.Voices).SelectMany(v=>v.Beats).SelectMany(v=>v.Notes).ToList().ForEach(v=>{
                v.Octave = 4;
                v.Step = 'A';
                v.Alter = 0;
                v.AccidentalMode = NoteAccidentalMode.Default;
            });
            // wipe key signatures as well
            score.MasterBars.ForEach(v=>{
                v.KeySignatureType = Music.MusicXml.Enums.KeySignatureType.Major;
                v.KeySignature = 0;
            });
        }
        public static void CopyNotesPitchToOther(this Score score1, Score score2){
            // Only the first staff of each track and the first voice of each bar are read, and
            // rest beats are dropped. Tracks are joined in order into one flat beat list per
            // score.
            var notes1 = score1.Tracks.Select(track => track.Staffs[0]).SelectMany(staff=>staff.Bars).Select(bar => bar.Voices[0]).SelectMany(voice=>voice.Beats).Where(b=>!b.IsRest).ToList();
            var notes2 = score2.Tracks.Select(track => track.Staffs[0]).SelectMany(staff=>staff.Bars).Select(bar => bar.Voices[0]).SelectMany(voice=>voice.Beats).Where(b=>!b.IsRest).ToList();
            // Only the key signature of the first master bar is copied, so key changes in later
            // bars of score2 stay as they were.
            score2.MasterBars[0].KeySignature = score1.MasterBars[0].KeySignature;
            score2.MasterBars[0].KeySignatureType = score1.MasterBars[0].KeySignatureType;
            for (int i = 0; i < notes2.Count; i++)
            {
                var n2 = notes2[i];
                // Target beat i takes source beat floor(count1*i/count2), which spreads the source
                // evenly over the target. For example, with 10 source beats and 4 target beats, i
                // = 0..3 reads 0, 2, 5, 7. If notes1 is empty while notes2 is not, this index is
                // out of range.
                var n1 = notes1[notes1.Count()*i/notes2.Count()];
                // Only the first note of each beat is copied, so the other notes of a chord keep
                // their pitch.
                if (n2.Notes.Any() && n1.Notes.Any())
                {
                    n2.Notes[0].Step = n1.Notes[0].Step;
                    n2.Notes[0].Octave = n1.Notes[0].Octave;
                    n2.Notes[0].Alter = n1.Notes[0].Alter;
                    n2.Notes[0].Accentuated = n1.Notes[0].Accentuated;
                    n2.Notes[0].AccidentalMode = n1.Notes[0].AccidentalMode;
                }
            }
        }
        
        public static Score CreateBarsShuffledScore(this Score score){
            // The shuffle works on a deep clone, so the caller's score is not changed.
            score = score.DeepClone();
            // in case set tempo not in bar 0
            var automation = score.MasterBars[0].TempoAutomation;
            // Tempo data is taken off bar 0 and put back on whichever bar lands first. Tempo then
            // stays at the start of the score instead of moving with its bar.
            score.MasterBars[0].TempoAutomation = null;
            var beatunit = score.MasterBars[0].BeatUnit;
            score.MasterBars[0].BeatUnit = null;
            var permin = score.MasterBars[0].PerMinute;
            score.MasterBars[0].PerMinute = 0;
            
            // fromto[k] is the old index of the bar placed at position k. For example, [2,0,1]
            // puts old bar 2 first. Every staff needs at least as many bars as there are master
            // bars for this list to index them.
            var fromto = MoreEnumerable.Shuffle(Enumerable.Range(0,score.MasterBars.Count)).ToList();
            
            var rearrangedMB = fromto.Select(i=>score.MasterBars[i]).ToList();
            score.MasterBars.Clear();
            rearrangedMB.ForEach(score.AddMasterBar);
            score.MasterBars[0].TempoAutomation = automation;
            score.MasterBars[0].BeatUnit = beatunit;
            score.MasterBars[0].PerMinute = permin;
            
            foreach(var track in score.Tracks){
                foreach(var staff in track.Staffs){
                    // all bars are rearranged in one staff at the same time
                    // therefore staff clef need to be fixed
                    var clef = staff.Bars[0].Clef;
                    var clefline = staff.Bars[0].ClefLine;
                    var clefnumber = staff.Bars[0].ClefNumber;
                    var clefoctavia = staff.Bars[0].ClefOctavia;
                    var rearrangedBars = fromto.Select(i=>staff.Bars[i]).ToList();
                    staff.Bars.Clear();
                    rearrangedBars.ForEach(staff.AddBar);
                    staff.Bars[0].Clef = clef;
                    staff.Bars[0].ClefLine = clefline;
                    staff.Bars[0].ClefNumber = clefnumber;
                    staff.Bars[0].ClefOctavia = clefoctavia;
                }
            }
            return score.Finish();
        }
        /// <summary>
        /// Works in place on the given score. The bar is removed before it is inserted, so
        /// toBarIndex counts positions in the list without the moved bar. For example, moving 0 to
        /// 2 in [a,b,c,d] gives [b,c,a,d].
        /// </summary>
        public static void MoveBarScore(this Score score, int fromBarIndex, int toBarIndex){
            // in case set tempo not in bar 0
            var automation = score.MasterBars[0].TempoAutomation;
            score.MasterBars[0].TempoAutomation = null;
            var beatunit = score.MasterBars[0].BeatUnit;
            score.MasterBars[0].BeatUnit = null;
            var permin = score.MasterBars[0].PerMinute;
            score.MasterBars[0].PerMinute = 0;

            var mb = score.MasterBars[fromBarIndex];
            score.MasterBars.RemoveAt(fromBarIndex);
            score.MasterBars.Insert(toBarIndex, mb);
            score.MasterBars[0].TempoAutomation = automation;
            score.MasterBars[0].BeatUnit = beatunit;
            score.MasterBars[0].PerMinute = permin;
            
            foreach(var track in score.Tracks){
                foreach(var staff in track.Staffs){
                    var clef = staff.Bars[0].Clef;
                    var clefline = staff.Bars[0].ClefLine;
                    var clefnumber = staff.Bars[0].ClefNumber;
                    var clefoctavia = staff.Bars[0].ClefOctavia;
                    
                    var bar = staff.Bars[fromBarIndex];
                    staff.Bars.RemoveAt(fromBarIndex);
                    staff.Bars.Insert(toBarIndex, bar);
                    staff.Bars[0].Clef = clef;
                    staff.Bars[0].ClefLine = clefline;
                    staff.Bars[0].ClefNumber = clefnumber;
                    staff.Bars[0].ClefOctavia = clefoctavia;
                }
            }
            // Unlike CreateBarsShuffledScore, the value returned by Finish is not passed back to
            // the caller.
            score.Finish();
        }
        public static string GetNoteNameForTuning(int tuning)
        {
            // Returns only the name and ignores the octave, step and accidental.
            return GetNoteNameForTuning(tuning, out var o, out var s, out var a);
        }
        public static string GetNoteNameForTuning(int tuning, out int octave, out char step, out NoteAccidentalMode accidental)
        {
            octave = 0;
            step = '\0';
            accidental = NoteAccidentalMode.Default;
            // A tuning of 0 returns an empty name, with octave 0, step '\0' and the Default
            // accidental.
            if (tuning == 0)
            {
                return string.Empty;
            }
            
            // For example, tuning 61 gives octave 5 and remainder 1, so the result is "Db5" with
            // step 'D' and ForceFlat. A negative tuning gives a negative remainder, which is
            // outside the tables.
            octave = tuning / 12;
            int 余 =  tuning % 12;
            step = Steps[余];
            accidental = Accidentals[余];
            return $"{Notes[余]}{octave}";
        }
        
    }
    public class IntervalNotes
    {
        public IntervalNotes(Music.MusicXml.Enums.IntervalEnum interval, string strNoteA, string strNoteB)
        {
            this.IntervalEnum = interval;
            this.Notea = strNoteA;
            this.Noteb = strNoteB;
        }
        public Music.MusicXml.Enums.IntervalEnum IntervalEnum{get;set;}
        public string IntervalName{get=>IntervalEnum.GetDescription();}
        public string Notea{get;set;}
        public string Noteb{get;set;}
        /// <summary>
        /// Two objects are equal when the interval and both note strings match by value. A null
        /// argument throws when its fields are read.
        /// </summary>
        public bool Equal(IntervalNotes i){
            if(this.IntervalEnum == i.IntervalEnum && this.Notea == i.Notea && this.Noteb == i.Noteb) {
                return true;
            } 
            return false;
        }
    }
    public class NoteGenerateArgs
    {
        public NoteGenerateArgs(int octave, char step, AccidentalType accident)
        {
            Octave = octave;
            Step = step;
            Accident = accident;
        }
        public static NoteGenerateArgs FromNoteInfos(string noteInfos){
            // Expects at least three characters: an octave digit, a step letter, then a digit cast
            // to AccidentalType. For example, "4C0" gives octave 4, step 'C' and accidental value
            // 0. Octaves above 9 cannot be written, and a shorter string throws.
            int octave = Convert.ToInt32(noteInfos.Substring(0,1));
            char step = Convert.ToChar(noteInfos.Substring(1,1));
            AccidentalType accident = (AccidentalType)Convert.ToInt32(noteInfos.Substring(2,1));
            return new NoteGenerateArgs(octave, step, accident);
        }
        public int Octave{get;private set;}
        public char Step{get;private set;}
        public AccidentalType Accident{get;private set;}
    }
    
    
}
