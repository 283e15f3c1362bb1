/*
 * Builds a Score from MusicXML partwise text: the header and part list are read first so each part
 * element can find its track by id, then each part's measures are walked in order. Master bars are
 * shared across parts by measure position, so the first part creates them and later parts reuse
 * them, while each part adds its own bar per staff. Per-part reading state sits in _data and is
 * reset at the start of each part. Each note becomes a beat in the voice chosen by its staff and
 * voice numbers, or joins the previous beat as a chord tone; Complete sets the tempo and finishes
 * the score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Music.AudioBase;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;
using static Music.MusicXml.Internal.XmlValue;

namespace Music.MusicXml.Import
{
    /// <summary>
    /// Reads a MusicXML partwise document into a Score; the reverse of Export2MusicXml. Each part
    /// becomes a track, each measure a master bar plus one bar per staff, each note a beat, and a
    /// note with &lt;chord/&gt; a further note of the previous beat.
    /// </summary>
    public class MusicXml2Importer
    {
        /// <summary>
        /// Reading state: divisions, previous beat and the staff-voice map are reset per part,
        /// while MaxVoices and the current track group run across the whole file.
        /// </summary>
        private readonly ImportTemporaryData _data = new ImportTemporaryData();
        /// <summary>
        /// Each ReadScore call makes a new importer, so nothing carries over between files.
        /// </summary>
        private readonly Score _score = new Score();

        /// <summary>
        /// Returns null when the text holds no score-partwise root. A leading byte-order mark is
        /// ignored; the DOCTYPE is not fetched.
        /// </summary>
        public static Score ReadScore(string xmlText)
        {
            // An XML declaration must come first, so leading whitespace before it would make
            // parsing fail.
            var doc = XDocument.Parse(xmlText.TrimStart('\uFEFF', ' ', '\r', '\n', '\t'));
            // The root is matched by local name only, so a namespaced root is accepted and a
            // score-timewise file returns null.
            if (doc.Root == null || doc.Root.Name.LocalName != "score-partwise")
            {
                return null;
            }

            var importer = new MusicXml2Importer();
            importer.ReadHeader(doc.Root);
            // A missing part-list is skipped; each part then creates its own track.
            importer.ReadPartList(doc.Root.Element("part-list"));
            foreach (var part in doc.Root.Elements("part"))
            {
                importer.ReadPart(part);
            }
            return importer.Complete();
        }

        #region header and part-list

        private void ReadHeader(XElement root)
        {
            _score.Title = root.Element("work")?.Element("work-title")?.Value;
            _score.SubTitle = root.Element("movement-title")?.Value;
            var identification = root.Element("identification");
            if (identification != null)
            {
                // Only the first creator of each type is read; the composer's name goes into
                // Words.
                _score.Words = identification.Elements("creator").FirstOrDefault(c => (string)c.Attribute("type") == "composer")?.Value;
                _score.Poet = identification.Elements("creator").FirstOrDefault(c => (string)c.Attribute("type") == "poet")?.Value;
                _score.Copyright = identification.Element("rights")?.Value;
            }

            var defaults = root.Element("defaults");
            if (defaults == null)
            {
                return;
            }
            var scaling = defaults.Element("scaling");
            // The score's current value is passed as the fallback for a missing element.
            _score.Millimeters = ToDouble(scaling?.Element("millimeters"), _score.Millimeters);
            _score.Tenths = ToDouble(scaling?.Element("tenths"), _score.Tenths);
            var pageLayout = defaults.Element("page-layout");
            _score.PageHeight = ToDouble(pageLayout?.Element("page-height"), _score.PageHeight);
            _score.PageWidth = ToDouble(pageLayout?.Element("page-width"), _score.PageWidth);
            foreach (var xeMargins in pageLayout?.Elements("page-margins") ?? Enumerable.Empty<XElement>())
            {
                var margins = new PageMargins
                {
                    LeftMargin = ToDouble(xeMargins.Element("left-margin"), 0),
                    RightMargin = ToDouble(xeMargins.Element("right-margin"), 0),
                    TopMargin = ToDouble(xeMargins.Element("top-margin"), 0),
                    BottomMargin = ToDouble(xeMargins.Element("bottom-margin"), 0)
                };
                // A page-margins without type sets both; odd sets only OddPageMargins and even
                // only EvenPageMargins, so a later block of the same kind replaces an earlier one.
                var type = (string)xeMargins.Attribute("type") ?? "both";
                if (type != "odd")
                {
                    _score.EvenPageMargins = margins;
                }
                if (type != "even")
                {
                    _score.OddPageMargins = margins;
                }
            }
            var lyricFont = defaults.Element("lyric-font");
            if (lyricFont != null)
            {
                _score.LyricFontStyle.FontFamily = (string)lyricFont.Attribute("font-family") ?? _score.LyricFontStyle.FontFamily;
                // A fractional size is rounded to even at the half: 10.5 becomes 10 and 11.5
                // becomes 12.
                _score.LyricFontStyle.FontSize = (int)Math.Round(ToDouble(lyricFont.Attribute("font-size")?.Value, _score.LyricFontStyle.FontSize));
            }
        }

        private void ReadPartList(XElement partList)
        {
            if (partList == null)
            {
                return;
            }
            foreach (var element in partList.Elements())
            {
                if (element.Name.LocalName == "part-group")
                {
                    // A start opens a group that every following score-part joins; any other type,
                    // such as stop, closes it.
                    _data.CurTrackGroup = (string)element.Attribute("type") == "start"
                        ? new TrackGroup { Name = element.Element("group-name")?.Value }
                        : null;
                    continue;
                }
                if (element.Name.LocalName != "score-part")
                {
                    continue;
                }

                var track = new Track(1)
                {
                    Id = (string)element.Attribute("id"),
                    Name = element.Element("part-name")?.Value,
                    ShortName = element.Element("part-abbreviation")?.Value
                };
                foreach (var xeInstrument in element.Elements("score-instrument"))
                {
                    track.ScoreInstrument.Add(new InstrumentInfo(0, xeInstrument.Element("instrument-name")?.Value)
                    {
                        Id = (string)xeInstrument.Attribute("id"),
                        InstrumentSound = xeInstrument.Element("instrument-sound")?.Value
                    });
                }
                foreach (var xeMidi in element.Elements("midi-instrument"))
                {
                    // Channel and program fall back to 1 when absent, which becomes 0 after the
                    // shift below.
                    track.MidiInstrumentList.Add(new MidiInstrument
                    {
                        Id = (string)xeMidi.Attribute("id"),
                        Channel = ToInt(xeMidi.Element("midi-channel"), 1),
                        Program = ToInt(xeMidi.Element("midi-program"), 1),
                        Unpitched = ToInt(xeMidi.Element("midi-unpitched"), 0),
                        Volume = ToDouble(xeMidi.Element("volume"), 0),
                        Pan = ToDouble(xeMidi.Element("pan"), 0)
                    });
                }
                // Only the first midi-instrument sets the track's playback channel, program and
                // percussion flag.
                var firstMidi = track.MidiInstrumentList.FirstOrDefault();
                if (firstMidi != null)
                {
                    // MusicXML counts channels and programs from 1.
                    track.PlaybackInfo.Channel = firstMidi.Channel - 1;
                    track.PlaybackInfo.Program = firstMidi.Program - 1;
                    // Percussion is judged on the same zero-based channel.
                    track.IsPercussion = firstMidi.Channel - 1 == Utils.Utils.PercussionChannel;
                }
                // A track inside an open group is added to that group as well as to the score.
                _data.CurTrackGroup?.Tracks.Add(track);
                _score.AddTrack(track);
            }
        }

        #endregion

        #region part and measure

        private void ReadPart(XElement part)
        {
            var id = (string)part.Attribute("id");
            // Parts are matched to score-part tracks by id; a part with no matching entry gets a
            // new track.
            var track = _score.Tracks.FirstOrDefault(t => t.Id == id);
            if (track == null)
            {
                track = new Track(1) { Id = id };
                _score.AddTrack(track);
            }

            // Divisions, voice map and previous beat belong to one part, so a chord note never
            // joins a beat of another part.
            _data.StaffIdToVoiceIndexDic.Clear();
            _data.DivisionsPerQuarterNote = 0;
            _data.PreviousBeat = null;
            // Maps a staff number to the bar whose clef was last set for it; new bars copy their
            // clef from that bar.
            var clefs = new Dictionary<int, Bar>();

            var measureIndex = 0;
            // Measures are placed by their order in the part, not by their number attribute.
            foreach (var measure in part.Elements("measure"))
            {
                var masterBar = GetMasterBar(measureIndex);
                var bars = new List<Bar>();
                // One bar per existing staff; a staves attribute in this measure appends bars for
                // new staffs to this list.
                foreach (var staff in track.Staffs)
                {
                    bars.Add(NewBar(staff, clefs));
                }

                var hasNotes = false;
                foreach (var element in measure.Elements())
                {
                    // Elements other than these, such as print or harmony, are skipped.
                    switch (element.Name.LocalName)
                    {
                        case "attributes":
                            ReadAttributes(element, track, masterBar, bars, clefs);
                            break;
                        case "direction":
                            ReadDirection(element, masterBar);
                            break;
                        case "sound":
                            ReadSound(element, masterBar);
                            break;
                        case "barline":
                            ReadBarline(element, masterBar);
                            break;
                        case "forward":
                            // Only a forward or backup ahead of the notes belongs to the master
                            // bar; the backups between voices are the layout of the voices.
                            if (!hasNotes)
                            {
                                // A later forward before the first note replaces an earlier one;
                                // the same holds for backup.
                                masterBar.Forward = new Forward { Duration = ToInt(element.Element("duration"), 0) };
                            }
                            break;
                        case "backup":
                            if (!hasNotes)
                            {
                                masterBar.Backup = new Backup { Duration = ToInt(element.Element("duration"), 0) };
                            }
                            break;
                        case "note":
                            hasNotes = true;
                            ReadNote(element, track, bars);
                            break;
                    }
                }
                measureIndex++;
            }

            // Every staff gets a bar for every master bar, and every bar at least one voice.
            foreach (var staff in track.Staffs)
            {
                // A part with fewer measures than the master bars made so far, or a staff added
                // midway, is filled to the same count.
                while (staff.Bars.Count < _score.MasterBars.Count)
                {
                    NewBar(staff, clefs);
                }
            }
        }

        private MasterBar GetMasterBar(int index)
        {
            // Creates every missing master bar up to index; with 3 master bars and index 3, one is
            // added, copying key and time from the one at index 2.
            while (_score.MasterBars.Count <= index)
            {
                var previous = _score.MasterBars.LastOrDefault();
                var masterBar = new MasterBar();
                if (previous != null)
                {
                    // Key and time are written only where they change, so they carry over.
                    masterBar.TimeSignatureNumerator = previous.TimeSignatureNumerator;
                    masterBar.TimeSignatureDenominator = previous.TimeSignatureDenominator;
                    masterBar.TimeSignatureCommon = previous.TimeSignatureCommon;
                    masterBar.KeySignature = previous.KeySignature;
                    masterBar.KeySignatureType = previous.KeySignatureType;
                }
                _score.AddMasterBar(masterBar);
            }
            return _score.MasterBars[index];
        }

        /// <summary>
        /// Appends a bar with one voice and the staff's current clef.
        /// </summary>
        private static Bar NewBar(Staff staff, Dictionary<int, Bar> clefs)
        {
            // ClefNumber is the staff's 1-based position, the same number a clef's number
            // attribute and the clefs map use.
            var number = staff.ParentTrack.Staffs.IndexOf(staff) + 1;
            var bar = new Bar { ClefNumber = number };
            // Without an earlier clef for this staff the bar keeps Bar's own defaults.
            if (clefs.TryGetValue(number, out var clef))
            {
                bar.Clef = clef.Clef;
                bar.ClefLine = clef.ClefLine;
                bar.ClefOctavia = clef.ClefOctavia;
            }
            // Every new bar starts with one empty voice, which GetVoice extends when more voices
            // appear.
            bar.AddVoice(new Voice());
            staff.AddBar(bar);
            return bar;
        }

        private void ReadAttributes(XElement attributes, Track track, MasterBar masterBar, List<Bar> bars, Dictionary<int, Bar> clefs)
        {
            var divisions = attributes.Element("divisions");
            if (divisions != null)
            {
                // Unreadable divisions count as 1; the track keeps the last divisions value seen
                // in the part.
                _data.DivisionsPerQuarterNote = ToInt(divisions, 1);
                track.Divisions = _data.DivisionsPerQuarterNote;
            }

            var key = attributes.Element("key");
            if (key?.Element("fifths") != null)
            {
                // fifths counts sharps as positive and flats as negative; any mode other than
                // minor, such as dorian, becomes Major.
                masterBar.KeySignature = ToInt(key.Element("fifths"), 0);
                masterBar.KeySignatureType = key.Element("mode")?.Value == "minor" ? KeySignatureType.Minor : KeySignatureType.Major;
            }

            var time = attributes.Element("time");
            if (time?.Element("beats") != null)
            {
                // Composite beats such as "3+2" are added up.
                masterBar.TimeSignatureNumerator = time.Element("beats").Value.Split('+').Sum(InternalCommon.ParseInt);
                // beat-type falls back to 4; only the common symbol sets TimeSignatureCommon.
                masterBar.TimeSignatureDenominator = ToInt(time.Element("beat-type"), 4);
                masterBar.TimeSignatureCommon = (string)time.Attribute("symbol") == "common";
            }

            var staves = attributes.Element("staves");
            if (staves != null)
            {
                var count = ToInt(staves, 1);
                // Each new staff is padded until it reaches this master bar, and its last bar
                // joins this measure's list so notes with its staff number land there.
                while (track.Staffs.Count < count)
                {
                    var staff = new Model.Staff();
                    track.AddStaff(staff);
                    // The new staff catches up with empty bars up to this measure.
                    while (staff.Bars.Count <= masterBar.Index)
                    {
                        NewBar(staff, clefs);
                    }
                    bars.Add(staff.Bars.Last());
                }
            }

            foreach (var xeClef in attributes.Elements("clef"))
            {
                var number = ToInt(xeClef.Attribute("number")?.Value, 1);
                // Clefs for staffs the measure lacks, such as number 3 on a two-staff part, are
                // dropped.
                if (number < 1 || number > bars.Count)
                {
                    continue;
                }
                var bar = bars[number - 1];
                var sign = xeClef.Element("sign")?.Value;
                bar.ClefLine = ToInt(xeClef.Element("line"), sign == "F" ? 4 : sign == "C" ? 3 : 2);
                bar.Clef = sign switch
                {
                    "F" => Clef.F4,
                    "C" => bar.ClefLine == 4 ? Clef.C4 : Clef.C3,
                    "percussion" => Clef.Neutral,
                    _ => Clef.G2
                };
                bar.ClefOctavia = ToInt(xeClef.Element("clef-octave-change"), 0) switch
                {
                    1 => ClefOttavia._8va,
                    -1 => ClefOttavia._8vb,
                    2 => ClefOttavia._15ma,
                    -2 => ClefOttavia._15mb,
                    _ => ClefOttavia.Regular
                };
                // Records this bar as the clef source for the staff's later bars.
                clefs[number] = bar;
            }
        }

        private static void ReadDirection(XElement direction, MasterBar masterBar)
        {
            var placement = (string)direction.Attribute("placement");
            // Only below is stored, so an above placement leaves the master bar's value as it was.
            if (placement == "below")
            {
                masterBar.Placement = Placement.Below;
            }
            foreach (var directionType in direction.Elements("direction-type"))
            {
                var words = directionType.Element("words");
                if (words != null && !string.IsNullOrWhiteSpace(words.Value))
                {
                    // The last non-blank words in the direction wins.
                    masterBar.Section = new Section { Text = words.Value };
                }
                var metronome = directionType.Element("metronome");
                if (metronome?.Element("per-minute") != null)
                {
                    masterBar.BeatUnit = metronome.Element("beat-unit")?.Value;
                    // per-minute is rounded, 92.6 becoming 93; beat-unit is kept as text.
                    masterBar.PerMinute = (int)Math.Round(ToDouble(metronome.Element("per-minute"), 0));
                }
            }
            var sound = direction.Element("sound");
            if (sound != null)
            {
                ReadSound(sound, masterBar);
            }
        }

        private static void ReadSound(XElement sound, MasterBar masterBar)
        {
            var tempo = ToDouble(sound.Attribute("tempo")?.Value, 0);
            // A missing, zero or negative tempo leaves the tempo automation untouched.
            if (tempo > 0)
            {
                masterBar.TempoAutomation = new Automation { IsLinear = false, Type = AutomationType.Tempo, Value = (int)Math.Round(tempo) };
            }
        }

        private static void ReadBarline(XElement barline, MasterBar masterBar)
        {
            // Several barlines in one measure overwrite one another's location and style, so the
            // last wins; repeat and ending are set only where present.
            masterBar.BarlineLocaion = (string)barline.Attribute("location") switch
            {
                "left" => BarLineLocation.Left,
                "right" => BarLineLocation.Right,
                _ => BarLineLocation.None
            };
            masterBar.BarStyle = barline.Element("bar-style")?.Value switch
            {
                "dotted" => BarStyle.Dotted,
                "light-light" => BarStyle.LightLight,
                "light-heavy" => BarStyle.LightHeavy,
                _ => BarStyle.None
            };
            var repeat = barline.Element("repeat");
            if (repeat != null)
            {
                // Direction is kept as raw text; times is 0 when absent.
                masterBar.RepeatDirection = (string)repeat.Attribute("direction");
                masterBar.RepeatTimes = ToInt(repeat.Attribute("times")?.Value, 0);
            }
            var ending = barline.Element("ending");
            if (ending != null)
            {
                masterBar.BarlineEndType = (string)ending.Attribute("type");
                // "1, 2" keeps its first number.
                masterBar.BarlineEndNumber = ToInt(((string)ending.Attribute("number"))?.Split(',')[0], 0);
            }
        }

        #endregion

        #region note

        private void ReadNote(XElement xeNote, Track track, List<Bar> bars)
        {
            var isChord = xeNote.Element("chord") != null;
            Beat beat;
            // A chord note joins the part's previous beat, even across measures, and its own
            // duration, lyrics and staff are not read; a chord note with no previous beat starts a
            // beat.
            if (isChord && _data.PreviousBeat != null)
            {
                beat = _data.PreviousBeat;
            }
            else
            {
                beat = ReadBeat(xeNote);
                // Out-of-range staff numbers are clamped: staff 0 uses staff 1, and staff 3 on a
                // two-staff part uses staff 2.
                var staffNumber = Math.Clamp(beat.StaffIndex, 1, bars.Count);
                var voice = GetVoice(bars[staffNumber - 1], staffNumber, beat.VoiceIndex);
                voice.AddBeat(beat);
                // Only a new beat becomes PreviousBeat, so several chord notes in a row all join
                // the same beat.
                _data.PreviousBeat = beat;
            }

            // A rest beat gets no note, and a chord note following a rest is dropped with it.
            if (beat.IsRest)
            {
                return;
            }

            var note = ReadPitch(xeNote, track);
            // Every note after a beat's first is marked as a chord tone, and each note takes the
            // dynamic read from the note element that started the beat.
            note.IsChordTone = beat.Notes.Count > 0;
            note.Dynamic = beat.Dynamic;
            beat.AddNote(note);
        }

        /// <summary>
        /// Voices keep, for the whole part, the index at which their voice number first appeared
        /// on the staff, so the voices of neighbouring bars line up.
        /// </summary>
        private Voice GetVoice(Bar bar, int staffNumber, int voiceNumber)
        {
            // Keys read "staff-voice"; a new key takes the count of keys its staff already has, so
            // on staff 1 voices 1 and 5 get indexes 0 and 1 wherever they appear later, and the
            // dash keeps staff 1 from counting staff 11's keys.
            var key = $"{staffNumber}-{voiceNumber}";
            if (!_data.StaffIdToVoiceIndexDic.TryGetValue(key, out var index))
            {
                index = _data.StaffIdToVoiceIndexDic.Keys.Count(k => k.StartsWith(staffNumber + "-"));
                _data.StaffIdToVoiceIndexDic[key] = index;
                // MaxVoices is the largest voice count any staff of any part reached in the file.
                _data.MaxVoices = Math.Max(_data.MaxVoices, index + 1);
            }
            // Bars created before a voice first appeared have fewer voices, so empty ones are
            // added until the index exists.
            while (bar.Voices.Count <= index)
            {
                bar.AddVoice(new Voice());
            }
            return bar.Voices[index];
        }

        private Beat ReadBeat(XElement xeNote)
        {
            // Dur stays in the file's divisions; staff and voice fall back to 1.
            var beat = new Beat
            {
                IsRest = xeNote.Element("rest") != null,
                Dur = ToInt(xeNote.Element("duration"), 0),
                Type = xeNote.Element("type")?.Value,
                Dots = xeNote.Elements("dot").Count(),
                StaffIndex = ToInt(xeNote.Element("staff"), 1),
                VoiceIndex = ToInt(xeNote.Element("voice"), 1)
            };

            var grace = xeNote.Element("grace");
            if (grace != null)
            {
                beat.GraceType = GraceType.BeforeBeat;
                // Every grace note is stored as BeforeBeat; slash is set only when the attribute
                // is yes.
                beat.IsGraceSlash = (string)grace.Attribute("slash") == "yes";
            }

            var timeModification = xeNote.Element("time-modification");
            if (timeModification != null)
            {
                // Tuplet parts are -1 when absent, which DurationFromDivisions treats as no
                // tuplet.
                beat.TupletNumerator = ToInt(timeModification.Element("actual-notes"), -1);
                beat.TupletDenominator = ToInt(timeModification.Element("normal-notes"), -1);
            }

            // The written type wins; only notes without one are sized from divisions, using the
            // divisions read so far in this part.
            beat.Duration = beat.Type != null ? DurationFromType(beat.Type) : DurationFromDivisions(beat);

            foreach (var xeLyric in xeNote.Elements("lyric"))
            {
                var lyric = new MusicXmlLyric
                {
                    Number = (string)xeLyric.Attribute("number") ?? "1",
                    Text = string.Concat(xeLyric.Elements("text").Select(t => t.Value)),
                    Syllabic = xeLyric.Element("syllabic")?.Value switch
                    {
                        "begin" => Syllabic.Begin,
                        "single" => Syllabic.Single,
                        "middle" => Syllabic.Middle,
                        "end" => Syllabic.End,
                        _ => Syllabic.None
                    }
                };
                beat.MusicXmlLyrics.Add(lyric);
            }

            foreach (var notations in xeNote.Elements("notations"))
            {
                var dynamic = notations.Element("dynamics")?.Elements().FirstOrDefault();
                // Only the first dynamic mark counts, matched to DynamicValue case-insensitively,
                // so mf gives Mf and marks outside the enum, such as sfz, are ignored.
                if (dynamic != null && Enum.TryParse<DynamicValue>(dynamic.Name.LocalName, true, out var value))
                {
                    beat.Dynamic = value;
                }
                foreach (var xeSlur in notations.Elements("slur"))
                {
                    beat.SlurList.Add(new Slur
                    {
                        Type = (string)xeSlur.Attribute("type") ?? string.Empty,
                        Number = ToInt(xeSlur.Attribute("number")?.Value, -1),
                        Position = (string)xeSlur.Attribute("position") ?? string.Empty,
                        Placement = (string)xeSlur.Attribute("placement") ?? string.Empty,
                        Orientation = (string)xeSlur.Attribute("orientation") ?? string.Empty
                    });
                }
                // Tuplet marks of rests are kept on the beat, since a rest has no note;
                // ReadNotations keeps them on notes.
                if (beat.IsRest && notations.Element("tuplet") != null)
                {
                    beat.RestTuplet = ReadTuplet(notations.Element("tuplet"));
                }
            }
            return beat;
        }

        private static Note ReadPitch(XElement xeNote, Track track)
        {
            var note = new Note();
            var pitch = xeNote.Element("pitch");
            if (pitch != null)
            {
                // Step is the first letter upper-cased, defaulting to C; octave defaults to 4 and
                // alter may be fractional.
                note.Step = char.ToUpperInvariant((pitch.Element("step")?.Value ?? "C")[0]);
                note.Alter = (float)ToDouble(pitch.Element("alter"), 0);
                note.Octave = ToInt(pitch.Element("octave"), 4);
            }

            var unpitched = xeNote.Element("unpitched");
            if (unpitched != null)
            {
                note.Unpitched = new Unpitched
                {
                    Step = unpitched.Element("display-step")?.Value ?? string.Empty,
                    Alter = ToInt(unpitched.Element("display-alter"), -1),
                    Octave = ToInt(unpitched.Element("display-octave"), -1)
                };
                // For an unpitched note with no pitch, the display step and octave are used as the
                // note's step and octave.
                if (pitch == null && note.Unpitched.Step.Length > 0)
                {
                    note.Step = char.ToUpperInvariant(note.Unpitched.Step[0]);
                    note.Octave = note.Unpitched.Octave;
                }
                var instrumentId = (string)xeNote.Element("instrument")?.Attribute("id");
                // A matching midi-instrument with a positive unpitched number sets Element to that
                // number less one, so midi-unpitched 36 gives 35.
                var midi = track.MidiInstrumentList.FirstOrDefault(m => m.Id == instrumentId && m.Unpitched > 0);
                if (midi != null)
                {
                    note.Element = midi.Unpitched - 1;
                    note.Variation = 0;
                }
            }

            // Both tie and tied are read: TieType keeps the last type, while the start and stop
            // flags accumulate, so a note that ends one tie and starts the next has both set.
            foreach (var tie in xeNote.Elements("tie").Concat(xeNote.Elements("notations").Elements("tied")))
            {
                var type = (string)tie.Attribute("type");
                note.TieType = type;
                note.IsTieStart |= type == "start";
                note.IsTieStop |= type == "stop";
            }

            note.AccidentalMode = AccidentalFromText(xeNote.Element("accidental")?.Value);

            note.Stem = xeNote.Element("stem")?.Value switch
            {
                "up" => Stem.Up,
                "down" => Stem.Down,
                "double" => Stem.Double,
                _ => Stem.None
            };

            // Each beam keeps its level number, 1 when absent; unknown text gives None.
            foreach (var xeBeam in xeNote.Elements("beam"))
            {
                var types = xeBeam.Value switch
                {
                    "begin" => BeamTypes.Begin,
                    "continue" => BeamTypes.Continue,
                    "end" => BeamTypes.End,
                    _ => BeamTypes.None
                };
                note.Beams.Add(new Beam { Number = ToInt(xeBeam.Attribute("number")?.Value, 1), Types = types });
            }

            var noteHead = xeNote.Element("notehead");
            if (noteHead != null)
            {
                note.NoteHead = new NoteHead
                {
                    Type = noteHead.Value,
                    Filled = (string)noteHead.Attribute("filled") ?? string.Empty,
                    Parentheses = (string)noteHead.Attribute("parentheses") ?? string.Empty
                };
            }

            // With several notations elements, later ones replace earlier articulation, ornament
            // and technical lists.
            foreach (var notations in xeNote.Elements("notations"))
            {
                ReadNotations(notations, note);
            }
            return note;
        }

        private static void ReadNotations(XElement notations, Note note)
        {
            var articulations = notations.Element("articulations");
            if (articulations != null)
            {
                // Articulations are kept as element names only, such as staccato.
                note.Articulations = articulations.Elements().Select(e => e.Name.LocalName).ToList();
            }
            if (notations.Element("tuplet") != null)
            {
                note.Tuplet = ReadTuplet(notations.Element("tuplet"));
            }
            var slide = notations.Element("slide");
            if (slide != null)
            {
                note.Slide = new Slide { Type = (string)slide.Attribute("type") ?? string.Empty, Number = ToInt(slide.Attribute("number")?.Value, -1) };
            }
            var glissando = notations.Element("glissando");
            if (glissando != null)
            {
                note.Glissando = new Glissando { Type = (string)glissando.Attribute("type") ?? string.Empty, Number = ToInt(glissando.Attribute("number")?.Value, -1) };
            }
            var fermata = notations.Element("fermata");
            if (fermata != null)
            {
                // An empty fermata is stored as normal; otherwise its text, such as angled, is
                // kept.
                note.FermataType = string.IsNullOrWhiteSpace(fermata.Value) ? "normal" : fermata.Value;
            }
            // Or-ed in so a later notations element without arpeggiate does not clear it.
            note.IsArpeggiate |= notations.Element("arpeggiate") != null;

            var ornaments = notations.Element("ornaments");
            if (ornaments != null)
            {
                note.Ornaments = ornaments.Elements().Select(o => new Ornaments
                {
                    OrnamentType = o.Name.LocalName,
                    Text = o.Value,
                    AttType = (string)o.Attribute("type") ?? string.Empty,
                    AttLong = (string)o.Attribute("long") ?? string.Empty,
                    AttApproach = (string)o.Attribute("approach") ?? string.Empty,
                    AttDeparture = (string)o.Attribute("departure") ?? string.Empty,
                    AttSlash = (string)o.Attribute("slash") ?? string.Empty
                }).ToList();
            }

            var technical = notations.Element("technical");
            if (technical != null)
            {
                note.Technicals = technical.Elements().Select(t => new Technical { TechnicalType = t.Name.LocalName, Text = t.Value }).ToList();
            }
        }

        private static Tuplet ReadTuplet(XElement xeTuplet)
        {
            return new Tuplet
            {
                Type = (string)xeTuplet.Attribute("type") ?? string.Empty,
                Number = ToInt(xeTuplet.Attribute("number")?.Value, -1),
                Bracket = (string)xeTuplet.Attribute("bracket") ?? string.Empty,
                Position = (string)xeTuplet.Attribute("position") ?? string.Empty,
                Placement = (string)xeTuplet.Attribute("placement") ?? string.Empty
            };
        }

        /// <summary>
        /// The reverse of Export2MusicXml.GetAccidental; an unknown name is no accidental.
        /// </summary>
        private static NoteAccidentalMode AccidentalFromText(string text)
        {
            // Tries each mode in enum order and returns the first whose exported name equals the
            // text; modes the exporter rejects are skipped, and empty names never match, so a
            // missing accidental gives Default.
            foreach (NoteAccidentalMode mode in Enum.GetValues(typeof(NoteAccidentalMode)))
            {
                string name;
                try
                {
                    name = Export.Export2MusicXml.GetAccidental(mode);
                }
                catch (System.IO.InvalidDataException)
                {
                    continue;
                }
                if (name.Length > 0 && name == text)
                {
                    return mode;
                }
            }
            return NoteAccidentalMode.Default;
        }

        private static Duration DurationFromType(string type)
        {
            // Breve, long and maxima shorten to Whole, and any unlisted type, including 128th,
            // becomes SixtyFourth.
            return type switch
            {
                "breve" or "long" or "maxima" or "whole" => Duration.Whole,
                "half" => Duration.Half,
                "quarter" => Duration.Quarter,
                "eighth" => Duration.Eighth,
                "16th" => Duration.Sixteenth,
                "32nd" => Duration.ThirtySecond,
                _ => Duration.SixtyFourth
            };
        }

        /// <summary>
        /// For a note without &lt;type&gt; (such as a whole-bar rest): the value, with dots when the
        /// file gives none, whose ticks equal its duration, else the longest value that fits.
        /// </summary>
        private Duration DurationFromDivisions(Beat beat)
        {
            // With no divisions read yet, 1 per quarter is assumed.
            var divisions = _data.DivisionsPerQuarterNote > 0 ? _data.DivisionsPerQuarterNote : 1;
            // Duration in ticks: with divisions 2, a Dur of 8 is four quarter lengths of
            // QuarterTimeInTick each.
            var ticks = beat.Dur * Utils.Utils.QuarterTimeInTick / divisions;
            if (beat.TupletNumerator > 0 && beat.TupletDenominator > 0)
            {
                // Scales tuplet time back to the written value: a triplet eighth lasts 2/3 of an
                // eighth, and multiplying by 3/2 recovers a full eighth.
                ticks = ticks * beat.TupletNumerator / beat.TupletDenominator;
            }
            var durations = new[] { Duration.Whole, Duration.Half, Duration.Quarter, Duration.Eighth, Duration.Sixteenth, Duration.ThirtySecond, Duration.SixtyFourth };
            // Dots given in the file are the only count tried; otherwise undotted values are tried
            // before one dot and then two.
            var dotsToTry = beat.Dots > 0 ? new[] { beat.Dots } : new[] { 0, 1, 2 };
            foreach (var dots in dotsToTry)
            {
                foreach (var duration in durations)
                {
                    // ApplyDot's flag is true whenever there are two or more dots.
                    if ((dots > 0 ? Utils.Utils.ApplyDot(duration.ToTicks(), dots > 1) : duration.ToTicks()) == ticks)
                    {
                        // Inferred dots are written back to the beat.
                        beat.Dots = dots;
                        return duration;
                    }
                }
            }
            // With no exact match, the longest value not above the ticks is taken, or SixtyFourth
            // if even that is too long.
            return durations.FirstOrDefault(d => d.ToTicks() <= ticks, Duration.SixtyFourth);
        }

        #endregion

        private Score Complete()
        {
            _score.Tempo = _score.GetTempo();
            return _score.Finish();
        }
    }
}
