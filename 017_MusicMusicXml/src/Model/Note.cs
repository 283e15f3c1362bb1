/*
 * Models one note of a score with the guitar, keyboard and percussion data read for it, and works
 * out its pitch from whichever group of fields is filled in: fret and string, step and octave, or
 * element and variation. Pitch properties read up through ParentBeat to the track for capo, string
 * tuning and transposition. Once a note's beat and its neighbours are linked, Finish ties the note
 * to an open tie start up to three bars back, and points hammer-on/pull-off and slide notes at the
 * next note on the same string up to three bars ahead. CopyTo and Clone duplicate a note, and the
 * copy keeps its own Id.
 */
using Music.MusicXml.Enums;
using Music.MusicXml.Utils;
using System;
using System.Collections.Generic;
using BaseExtensions;
using System.Linq;

namespace Music.MusicXml.Model
{
    public class Note
    {
        /// <summary>
        /// Counter shared by all Note instances. Each constructor call takes its current value as
        /// Id and then increments it, so ids follow creation order.
        /// </summary>
        public static int GlobalNoteId;

        public Note()
        {
            Id = GlobalNoteId++;

            BendPoints = new List<BendPoint>();
            Dynamic = DynamicValue.F;
            Accentuated = AccentuationType.None;
            Fret = int.MinValue;
            HarmonicType = HarmonicType.None;
            SlideType = SlideType.None;
            Vibrato = VibratoType.None;
            LeftHandFinger=Fingers.Unknown;
            RightHandFinger = Fingers.Unknown;
            // A TrillValue of -1 keeps IsTrill false until a trill pitch is set.
            TrillValue = -1;
            TrillSpeed=Duration.ThirtySecond;
            DurationPercent = 1;
            // Octave, Fret, String, Element and Variation start at -1. Until the reader fills in
            // one group, IsStringed, IsPiano and IsPercussion are all false and RealValue is 0.
            Octave = -1;
            Fret = -1;
            String = -1;
            Element = -1;
            Variation = -1;
            Step = '\0';
        }

        public int Id { get; set; }

        public List<Beam> Beams { get; } = new List<Beam>();

        public int IndexInBeat { get; set; }

        #region Piano|Percussion
        public AccentuationType Accentuated { get; set; }
        #endregion

        #region  带有Alter的实际音高 Piano
        public List<BendPoint> BendPoints { get; set; }

        /// <summary>
        /// Kept up to date only by AddBendPoint; assigning or editing BendPoints directly leaves it
        /// unchanged.
        /// </summary>
        public BendPoint MaxBendPoint { get; set; }

        public bool HasBend => BendPoints.Count > 0;

        public Stem Stem { get; set; }

        public float Alter { get; set; }

        public int Octave { get; set; }
        #endregion


        #region 取决于Alter的实际音高 Piano

        /// <summary>
        /// A tied stop note with a linked start takes the start note's Tone. Otherwise Tone is the
        /// step tone plus the truncated Alter, with Octave*12 removed. For Octave 4, step tone s
        /// and Alter 1, ValueWithoutAlter is 48 + s and Tone is s + 1.
        /// </summary>
        public int Tone => IsTieStop && TieStartNote!=null ? TieStartNote.Tone : ValueWithoutAlter - Octave * 12 + (int)Alter;
        #endregion

        #region 弦乐 Guitar|Bass
        /// <summary>
        /// Stringed wins whenever Fret and String are both non-negative, because IsPiano and
        /// IsPercussion both require !IsStringed, even if Octave or Element is also set.
        /// </summary>
        public bool IsStringed => Fret >= 0 && String >= 0;

        /// <summary>
        /// 指法
        /// 0	空弦
        /// 1-15	具体指法
        /// Min	手指按住
        /// </summary>
        public int Fret { get; set; }

        /// <summary>
        /// 弦
        /// 1-N弦
        /// </summary>
        public int String { get; set; }
        #endregion

        #region 键盘 Piano
        public bool IsPiano => !IsStringed && Octave >= 0;

        #endregion

        #region 打击乐 Percussion
        public bool IsPercussion => !IsStringed && Element >= 0 && Variation >= 0;

        /// <summary>
        /// 打击乐乐器
        /// </summary>
        public int Element { get; set; }

        /// <summary>
        /// 音色,默认为0
        /// </summary>
        public int Variation { get; set; }
        #endregion

        #region 连音
        /// <summary>
        /// 是否是连音的开始音符
        /// </summary>
        public bool IsHammerPullOrigin { get; set; }

        /// <summary>
        /// 是否是连音的结束音符
        /// </summary>
        public bool IsHammerPullDestination => HammerPullOrigin != null;

        public Note HammerPullOrigin { get; set; }

        public Note HammerPullDestination { get; set; }
        #endregion

        #region 泛音
        public bool IsHarmonic
            => HarmonicType != HarmonicType.None;

        /// <summary>
        /// 固定的泛音值，与指板无关
        /// </summary>
        public float HarmonicValue { get; set; }
        public HarmonicType HarmonicType { get; set; }
        #endregion

        #region 音符标记       
        public bool IsGhost { get; set; }

        public bool IsLetRing { get; set; }

        public bool IsPalmMute { get; set; }

        public bool IsDead { get; set; }

        public bool IsStaccato { get; set; }

        public SlideType SlideType { get; set; }

        public Note SlideTarget { get; set; }

        public VibratoType Vibrato { get; set; }

        public Note TieStartNote { get; set; }

        public Note TieEndNote { get; set; }

        /// <summary>
        /// 表示与上一个音符为同一个音符，该音符将与上一个音符合并，并且时长延长
        /// </summary>
        public bool IsTieStop { get; set; }

        public bool IsTieStart { get; set; }

        public Fingers LeftHandFinger { get; set; }

        public Fingers RightHandFinger { get; set; }

        public bool IsFingering { get; set; }

        /// <summary>
        /// 连震音
        /// </summary>
        public int TrillValue { get; set; }

        /// <summary>
        /// Turns the trill's absolute pitch back into a fret by subtracting the string's tuning
        /// plus capo. For example, TrillValue 45 on a string tuned to 40 with no capo gives fret 5.
        /// </summary>
        public int TrillFret => TrillValue - StringTuning;

        public bool IsTrill => TrillValue >= 0;

        /// <summary>
        /// 连震速度
        /// </summary>
        public Duration TrillSpeed { get; set; }    
        #endregion

        #region  时值
        public double DurationPercent { get; set; } = 1;
        #endregion

        #region 临时记号
        public NoteAccidentalMode AccidentalMode { get; set; }
        #endregion
            
        public Beat ParentBeat { get; set; }

        public DynamicValue Dynamic { get; set; }


        #region 吉他非EADG和弦
        /// <summary>
        /// Adds the track's Capo to the open-string pitch. A missing link anywhere from beat to
        /// track gives 0 for the capo and a null track to GetStringTuning, which also returns 0.
        /// </summary>
        public int StringTuning => (ParentBeat?.ParentVoice?.ParentBar?.ParentStaff?.ParentTrack?.Capo ?? 0) + GetStringTuning(ParentBeat?.ParentVoice?.ParentBar?.ParentStaff?.ParentTrack ,String);

        /// <summary>
        /// StaffTuning is read from its end at index Length - noteString. With six entries, string
        /// 1 reads entry 5 and string 6 reads entry 0. A null track or a null or empty tuning
        /// yields 0.
        /// </summary>
        public static int GetStringTuning(Track track,int noteString) => track?.StaffTuning == null || track.StaffTuning.Length == 0 ? 0 : track.StaffTuning[track.StaffTuning.Length - (noteString - 1) - 1];
        #endregion
        #region 实际音高
        /// <summary>
        /// 带Alter的real value
        /// </summary>
        public int RealValue
        {
            get
            {
                if (IsPercussion)
                {
                    return PercussionMapper.MidiFromElementVariation(this);
                }
                else if (IsStringed)
                {
                    // For example, fret 3 on a string whose tuning plus capo is 40, with
                    // transposition 2, gives 3 + 40 - 2 = 41.
                    return Fret + StringTuning - (ParentBeat?.ParentVoice?.ParentBar?.ParentStaff?.ParentTrack?.TranspositionPitch ?? 0);
                }
                else if (IsPiano)
                {
                    // Tone already has Octave*12 removed, so this adds it back. For Octave 4, step
                    // tone s and Alter -1, Tone is s - 1 and the result is 48 + s - 1, less the
                    // track's transposition.
                    return Octave * 12 + Tone - (ParentBeat?.ParentVoice?.ParentBar?.ParentStaff?.ParentTrack?.TranspositionPitch ?? 0);
                }
                else
                {
                    // A note with none of the three groups set has pitch 0.
                    return 0;
                }
            }
        }

        /// <summary>
        /// 不带带变音的值
        /// </summary>
        public int ValueWithoutAlter => Math.Max(0, Octave * 12 + StepTone);

        /// <summary>
        /// ValueWithoutAlter above builds on this value and clamps Octave*12 + StepTone at 0.
        /// </summary>
        public int StepTone => TuningParser.GetToneForText(Step.ToString());
        #endregion

        public char Step { get; set; }

        public string Name => $"{Step}{Octave}";

        /// <summary>
        /// For Step 'C', Alter 1 and Octave 4 this gives "C#4"; Alter -2 gives "Cbb4".
        /// </summary>
        public string NameWithAccidental => $"{Step}{AlterToText()}{Octave}";

        private string AlterToText()
        {
            string allterText;
            // Alter is truncated toward zero, so 1.5 prints as "#" and -0.5 prints nothing.
            switch ((int)Alter)
            {
                case 0:
                    allterText = string.Empty;
                    break;
                case 1:
                    allterText = "#";
                    break;
                case 2:
                    allterText = "X";
                    break;
                case -1:
                    allterText = "b";
                    break;
                case -2:
                    allterText = "bb";
                    break;
                default:
                    // Any other whole value throws, which also makes NameWithAccidental and
                    // ToString throw.
                    throw new ApplicationException("不支持的Alter值");
            }

            return allterText;
        }

        public string TieType { get; set; }


        #region 属性
        public NoteHead NoteHead { get; set; }


        public Unpitched Unpitched { get; set; }

        public Slur Slur { get; set; }

        public Tuplet Tuplet { get; set; }

        public Slide Slide { get; set; }

        public Glissando Glissando { get; set; }

        public string FermataType { get; set; }

        public bool IsArpeggiate { get; set; }

        public List<string> Articulations { get; set; }

        public List<Ornaments> Ornaments { get; set; }

        public List<Technical> Technicals { get; set; }

        public bool IsChordTone { get; set; }

        #endregion

        public bool IsChoosed { get; set; }


        public MidiInstrument MidiInstrument { get; set; }


        #region 方法

        /// <summary>
        /// Id is copied too, so Clone restores its own id afterwards. Bend points, tie and
        /// hammer/pull links, SlideTarget, MidiInstrument, IsChoosed and IndexInBeat
        /// are not copied.
        /// </summary>
        public static void CopyTo(Note src,Note dst)
        {
            dst.Id = src.Id;
            dst.Accentuated = src.Accentuated;
            dst.Fret = src.Fret;
            dst.Alter = src.Alter;
            dst.String = src.String;
            dst.IsHammerPullOrigin = src.IsHammerPullOrigin;
            dst.HarmonicValue = src.HarmonicValue;
            dst.HarmonicType = src.HarmonicType;
            dst.IsGhost = src.IsGhost;
            dst.IsLetRing = src.IsLetRing;
            dst.IsPalmMute = src.IsPalmMute;
            dst.IsDead = src.IsDead;
            dst.IsStaccato = src.IsStaccato;
            dst.SlideType = src.SlideType;
            dst.Vibrato= src.Vibrato;
            dst.IsTieStop = src.IsTieStop;
            dst.IsTieStart = src.IsTieStart;
            dst.LeftHandFinger=src.LeftHandFinger;
            dst.RightHandFinger=src.RightHandFinger;
            dst.IsFingering=src.IsFingering;
            dst.TrillValue=src.TrillValue;
            dst.TrillSpeed=src.TrillSpeed;
            dst.DurationPercent=src.DurationPercent;
            dst.AccidentalMode=src.AccidentalMode;
            dst.Dynamic=src.Dynamic;
            dst.Octave=src.Octave;
            dst.Element=src.Element;
            dst.Variation=src.Variation;
            dst.Step=src.Step;
            dst.TieType=src.TieType;

            // Beams has no setter, so src's entries are moved into dst's own list instead of
            // replacing the list.
            dst.Beams.Clear();
            dst.Beams.AddRange(src.Beams);

            // Each optional member is reset to null before copying, so a value already on dst does
            // not survive when src has none.
            dst.NoteHead = null;

            if(src.NoteHead!=null)
            {
                dst.NoteHead=src.NoteHead.Clone();

            }

            dst.Unpitched = null;

            if ( src.Unpitched != null)
            {
                dst.Unpitched = src.Unpitched.Clone();

            }

            // The copy stays attached to the same beat, so its tuning and transposition lookups
            // match. The beat's Notes list is not changed here.
            dst.ParentBeat = src.ParentBeat;
            dst.Slur = null;
            if (src.Slur!= null)
            {
                dst.Slur= src.Slur.Clone();

            }

            dst.Tuplet= null;
            if(src.Tuplet!=null)
            {
                dst.Tuplet = src.Tuplet.Clone();

            }

            dst.Slide= null;
            if (src.Slide!=null)
            {
                dst.Slide = src.Slide.Clone();

            }

            dst.Glissando=null;
            if(src.Glissando!=null)
            {
                dst.Glissando = src.Glissando.Clone();

            }

            dst.FermataType = src.FermataType;
            dst.IsArpeggiate = src.IsArpeggiate;

            dst.Articulations = null;
            if(src.Articulations!=null)
            {
                // List members are duplicated through the Clone extension imported from
                // BaseExtensions.
                dst.Articulations = src.Articulations.Clone();

            }

            dst.Ornaments=null;
            if(src.Ornaments!=null)
            {
                dst.Ornaments = src.Ornaments.Clone();
            }

            dst.Technicals = null;

            if(src.Technicals != null)
            {
                dst.Technicals = src.Technicals.Clone();

            }

            dst.IsChordTone = src.IsChordTone;
        }

        public Note Clone()
        {
            var dst = new Note();

            // CopyTo overwrites dst.Id with this note's Id, so the fresh Id the constructor drew
            // is saved here and restored at the end.
            var id = dst.Id;
            CopyTo(this,dst);

            // dst starts with an empty bend list from its constructor. Points are cloned one by
            // one through AddBendPoint so that dst works out its own MaxBendPoint.
            for (int i = 0; i < BendPoints.Count; i++)
            {
                dst.AddBendPoint(BendPoints[i].Clone());
            }
            dst.Id = id;

            return dst;
        }

        public void AddBendPoint(BendPoint point)
        {
            BendPoints.Add(point);
            // MaxBendPoint keeps the first point with the largest Value. For values 2, 4, 4 it
            // stays on the first 4, because an equal value does not replace it.
            if (MaxBendPoint == null)
            {
                MaxBendPoint = point;
            }
            else
            {
                if (point.Value > MaxBendPoint.Value)
                {
                    MaxBendPoint = point;
                }
            }
        }

        /// <summary>
        /// Width in bars of both searches below, measured by IndexInStaff. From bar 10 they reach
        /// forward to bar 13 or back to bar 7.
        /// </summary>
        private const int MaxOffsetForSameLineSearch = 3;

        /// <summary>
        /// Needs ParentBeat with ParentVoice and ParentBar set, and the beats'
        /// NextBeat/PreviousBeat links in place, because both searches dereference them directly.
        /// The earlier note of a tie must already have IsTieStart set.
        /// </summary>
        public void Finish()
        {
            //Tie
            if (IsTieStop)
            {
                var startNote = FindTieStartNote(this);

                if(startNote == null)
                {
                    // With no open tie start in range, the note is treated as untied from here on,
                    // so Tone uses its own values.
                    IsTieStop = false;

                    //在今后的处理中，将不存在停顿连线
                }
                else
                {
                    TieStartNote = startNote;
                    TieStartNote.IsTieStart = true;
                    // Setting TieEndNote closes the start note, so FindTieStartNote will not hand
                    // it to another stop note later.
                    TieStartNote.TieEndNote = this;

                    // Fret and Octave are taken from the start note so that pitch calculations
                    // follow it. Step and Alter keep the values that were read.
                    Fret = TieStartNote.Fret;
                    Octave = TieStartNote.Octave;
                }
                
            }


            //Hammer on,Pull off,tapping,slapping
            var nextNote = NextNoteOnSameLine(this);

            // With no later note on the same string in range, the hammer/pull flag is dropped.
            // Otherwise both notes are linked, which makes the next note's IsHammerPullDestination
            // true.
            if (IsHammerPullOrigin)
            {
                if(nextNote == null)
                {
                    IsHammerPullOrigin = false;

                }
                else
                {
                    HammerPullDestination = nextNote;
                    HammerPullDestination.HammerPullOrigin = this;
                }
            }

            //Slide target

            if (SlideType != SlideType.None)
            {
                // SlideTarget is null when no note on the same string follows within range.
                SlideTarget = nextNote;
            }
        }

        private static Note NextNoteOnSameLine(Note note)
        {
            // The search starts at the following beat, so notes in this note's own beat are never
            // considered.
            var nextBeat = note.ParentBeat.NextBeat;

            var searchStart = note.ParentBeat.ParentVoice.ParentBar.IndexInStaff;

            // Stops at the first beat past the window or at the end of the beat chain.
            while(nextBeat != null && nextBeat.ParentVoice.ParentBar.IndexInStaff <= searchStart + MaxOffsetForSameLineSearch)
            {
                // Matching is by string number only, and the first beat holding a note on that
                // string wins.
                var nextNote = nextBeat.GetNoteOnString(note.String);

                if (nextNote != null)
                {
                    return nextNote;
                }

                nextBeat = nextBeat.NextBeat;
            }

            return null;
        }

        private static Note FindTieStartNote(Note note)
        {
            // Walks backwards beat by beat from the previous beat, staying within the window.
            var previousNoteBeat = note.ParentBeat.PreviousBeat;
            var searchStart = note.ParentBeat.ParentVoice.ParentBar.IndexInStaff;

            while(previousNoteBeat != null 
                && previousNoteBeat.ParentVoice.ParentBar.IndexInStaff >= searchStart - MaxOffsetForSameLineSearch)
            {
                // A candidate is any note marked as a tie start whose TieEndNote is still null;
                // string and pitch are not compared. Find returns the first such note in the
                // beat's list.
                var previousNote = previousNoteBeat.Notes.Find(t=>t.IsTieStart && t.TieEndNote == null);

                if (previousNote != null)
                {
                    return previousNote;
                }

                previousNoteBeat = previousNoteBeat.PreviousBeat;
            }

            return null;
        }

        public override string ToString()
        {
            // Built from NameWithAccidental and RealValue, so it throws for unsupported Alter
            // values and depends on the parent chain in the same way as RealValue.
            return $"ID:\t{Id}\tNameWithAccidental:\t{NameWithAccidental}\tStep:\t{Step}\tOctave:{Octave}\tAlter:\t:{Alter}\tTone:\t{Tone}\tRealValue:\t{RealValue}";
        }
        #endregion
    }
}
