/*
 * Serializes an in-memory Score into a MusicXML 3.0 partwise document, which is either saved to a
 * file or returned as text. ExportToXDocument builds the declaration and doctype, then appends the
 * work, movement title, identification, defaults, part list and one part per track, in that order.
 * Each part is filled measure by measure: the bar at the same index on every staff of a track is
 * paired with the score's master bar at that index. Each measure then receives attributes,
 * direction, barline, forward/backup and finally the notes of every staff and voice. The note
 * content comes from a chain of small Create helpers, each of which appends one optional child and
 * skips it when the model value is null, blank or not positive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Music.AudioBase;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;

namespace Music.MusicXml.Export
{
    /// <summary>
    /// The public surface is ToXmlFile, ToXmlText and GetAccidental; every other member is a
    /// builder that appends its output to the element passed in as root.
    /// </summary>
    public static class Export2MusicXml
    {
        /// <summary>
        /// Extension entry point for writing a file. With the default flag the score first goes
        /// through CompatibilityFixer, and the score it returns is the one exported instead of the
        /// argument.
        /// </summary>
        public static void ToXmlFile(this Score score, string xmlFile, bool compatibleWithJava = true)
        {
            // The fixed score is exported in place of the given one, so any changes the fixer
            // makes show up in the file.
            if (compatibleWithJava)
            {
                // compatible with java.

                var fixedScore = CompatibilityFixer.FixCompatibility(score);
                fixedScore.ExportToXmlFile(xmlFile);

                // Returning here keeps the unfixed score from being exported a second time below.
                return;
            }

            // Reached only when compatibleWithJava is false; the score is exported exactly as
            // passed in.
            score.ExportToXmlFile(xmlFile);
        }

        /// <summary>
        /// Returns the document as a string. XDocument.ToString leaves out the XML declaration, so
        /// a matching declaration and a CRLF are added to the front by hand. A null score throws
        /// ArgumentNullException from ExportToXDocument.
        /// </summary>
        public static string ToXmlText(this Score score)
        {
            var xDoc = ExportToXDocument(score);
            return "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?>\r\n" + xDoc;
        }

        #region Export for xml

        /// <summary>
        /// Checks the target path, creates its folder when needed, then builds and saves the
        /// document. A blank path throws ArgumentException before any work is done.
        /// </summary>
        private static void ExportToXmlFile(this Score score, string strXmlPath)
        {
            if (string.IsNullOrWhiteSpace(strXmlPath))
            {
                throw new ArgumentException("保存文件名不能为空.");
            }

            // Path.GetDirectoryName returns an empty string for a bare file name such as
            // "score.xml", so that case is rejected below. A relative path that names a folder,
            // such as "out\score.xml", passes, and the folder is resolved against the current
            // directory.
            var strFolder = Path.GetDirectoryName(strXmlPath);
            if (string.IsNullOrWhiteSpace(strFolder))
            {
                throw new ArgumentException("无法识别的保存路径.");
            }

            // Directory.CreateDirectory also creates any missing parent folders, so a deep target
            // path works on the first export.
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }

            // The document is built only after the path checks pass, so a bad path fails quickly
            // and a null score fails here, before any file is touched.
            XDocument xDoc = ExportToXDocument(score);
            // XDocument.Save creates the file or overwrites an existing one, using the utf-8
            // declaration set in ExportToXDocument.
            xDoc.Save(strXmlPath);
        }

        /// <summary>
        /// Builds the whole MusicXML tree in memory. It is shared by the file and text exports, so
        /// both produce the same structure.
        /// </summary>
        private static XDocument ExportToXDocument(Score score)
        {
            if (score == null)
            {
                throw new ArgumentNullException(nameof(score));
            }

            XDocument xDoc = new XDocument();

            var xDec = new XDeclaration("1.0", "utf-8", "no");
            // The public and system identifiers name the MusicXML 3.0 partwise DTD, which matches
            // the version attribute written on the root element below.
            var xDocType = new XDocumentType("score-partwise", "-//Recordare//DTD MusicXML 3.0 Partwise//EN", "http://www.musicxml.org/dtds/partwise.dtd", null);

            xDoc.Declaration = xDec;
            xDoc.Add(xDocType);

            XElement xeScorePartwise = new XElement("score-partwise", new XAttribute("version", "3.0"));

            // The call order fixes the child order of score-partwise. The header elements come
            // first, then part-list, then one part element per track.
            CreateWorkTitle(xeScorePartwise, score.Title);
            CreateMovementTitle(xeScorePartwise, score.SubTitle);
            CreateIdentification(xeScorePartwise, score);
            CreateDefaults(xeScorePartwise, score);
            CreateScorePart(xeScorePartwise, score);
            CreatePart(xeScorePartwise, score);

            xDoc.Add(xeScorePartwise);

            return xDoc;
        }

        private static void CreateWorkTitle(XElement root, string strTitle)
        {
            // An empty work-title element is still written when the title is null, because
            // XElement treats null content as no content.
            XElement xeWork = new XElement("work", new XElement("work-title", strTitle));
            root.Add(xeWork);
        }

        private static void CreateMovementTitle(XElement root, string strSubTitle)
        {
            // As with the work title, a null subtitle produces an empty movement-title element
            // rather than no element at all.
            XElement xeMovementTitle = new XElement("movement-title", strSubTitle);
            root.Add(xeMovementTitle);
        }

        private static void CreateIdentification(XElement root, Score score)
        {
            XElement xeIdentification = new XElement("identification", new XElement("creator", new XAttribute("type", "composer"), score.Words), new XElement("creator", new XAttribute("type", "poet"), score.Poet), new XElement("rights", score.Copyright));

            root.Add(xeIdentification);
        }

        private static void CreateDefaults(XElement root, Score score)
        {
            // Scaling, page layout and lyric font are appended in that order, so they keep that
            // order inside defaults.
            XElement xeDefaults = new XElement("defaults");
            CreateScaling(xeDefaults, score);
            CreatePageLayout(xeDefaults, score);
            CreateLyricFont(xeDefaults, score);

            root.Add(xeDefaults);
        }

        private static void CreateScaling(XElement root, Score score)
        {
            XElement xeScaling = new XElement("scaling");
            // The millimeters and tenths values are copied as they are; this code does no unit
            // conversion.
            xeScaling.Add(new XElement("millimeters", score.Millimeters));
            xeScaling.Add(new XElement("tenths", score.Tenths));

            root.Add(xeScaling);
        }

        private static void CreatePageLayout(XElement root, Score score)
        {
            XElement xePageLayout = new XElement("page-layout");
            xePageLayout.Add(new XElement("page-height", score.PageHeight));
            xePageLayout.Add(new XElement("page-width", score.PageWidth));

            // Each margins block is optional and is written only when its object is set. Even
            // margins always come before odd margins when both are present.
            if (score.EvenPageMargins != null)
            {
                CreatePageMargins(xePageLayout, "even", score.EvenPageMargins);
            }

            if (score.OddPageMargins != null)
            {
                CreatePageMargins(xePageLayout, "odd", score.OddPageMargins);
            }

            root.Add(xePageLayout);
        }

        private static void CreatePageMargins(XElement root, string marginsType, PageMargins pageMargins)
        {
            // The type attribute is the literal passed in by CreatePageMargins, either "even" or
            // "odd", followed by the four margin values in left, right, top, bottom order.
            XElement xePageMargins = new XElement("page-margins", new XAttribute("type", marginsType));
            xePageMargins.Add(new XElement("left-margin", pageMargins.LeftMargin));
            xePageMargins.Add(new XElement("right-margin", pageMargins.RightMargin));
            xePageMargins.Add(new XElement("top-margin", pageMargins.TopMargin));
            xePageMargins.Add(new XElement("bottom-margin", pageMargins.BottomMargin));

            root.Add(xePageMargins);
        }

        private static void CreateLyricFont(XElement root, Score score)
        {
            // The font family and size both come from the score's lyric font style and are written
            // as attributes of a single empty lyric-font element.
            XElement xeLyricFont = new XElement("lyric-font", new XAttribute("font-family", score.LyricFontStyle.FontFamily), new XAttribute("font-size", score.LyricFontStyle.FontSize));

            root.Add(xeLyricFont);
        }

        private static void CreateScorePart(XElement root, Score score)
        {
            // Without tracks no part-list is written at all. CreatePart makes the same check, so
            // the output then has no parts either.
            if (score?.Tracks == null)
            {
                return;
            }

            var partList = new XElement("part-list");
            var lstScorePart = new List<XElement>();

            foreach (var track in score.Tracks)
            {
                // The id is P followed by the one-based track index, so index 0 gives "P1".
                // CreatePart uses the same formula so each part can refer back to its score-part.
                var xeScorePart = new XElement("score-part", new XAttribute("id", $"P{track.Index + 1}"));

                var xPartName = new XElement("part-name", track.Name);
                xeScorePart.Add(xPartName);

                var xPartShortName = new XElement("part-abbreviation", track.ShortName);
                xeScorePart.Add(xPartShortName);

                // Instrument and MIDI entries are written only when PlaybackInfo is set. The lists
                // actually walked are ScoreInstrument and MidiInstrumentList.
                if (track.PlaybackInfo != null)
                {
                    foreach (InstrumentInfo info in track.ScoreInstrument)
                    {
                        var xeInstrument = new XElement("score-instrument", new XAttribute("id", info.Id));
                        xeInstrument.Add(new XElement("instrument-name", info.InstrumentName));
                        // instrument-sound is optional and is left out when it is blank.
                        if (!string.IsNullOrWhiteSpace(info.InstrumentSound))
                        {
                            xeInstrument.Add(new XElement("instrument-sound", info.InstrumentSound));
                        }

                        xeScorePart.Add(xeInstrument);
                    }

                    foreach (MidiInstrument midi in track.MidiInstrumentList)
                    {
                        var xeMidiInstrument = new XElement("midi-instrument", new XAttribute("id", midi.Id));
                        xeMidiInstrument.Add(new XElement("midi-channel", midi.Channel));
                        xeMidiInstrument.Add(new XElement("midi-program", midi.Program));
                        // midi-unpitched is written only for positive values, so a zero means no
                        // unpitched entry.
                        if (midi.Unpitched > 0)
                        {
                            xeMidiInstrument.Add(new XElement("midi-unpitched", midi.Unpitched));
                        }

                        xeMidiInstrument.Add(new XElement("volume", midi.Volume));
                        xeMidiInstrument.Add(new XElement("pan", midi.Pan));

                        xeScorePart.Add(xeMidiInstrument);
                    }
                }

                lstScorePart.Add(xeScorePart);
            }

            // Adding the list puts each score-part in as a direct child, in track order.
            partList.Add(lstScorePart);
            root.Add(partList);
        }

        private static void CreatePart(XElement root, Score score)
        {
            if (score?.Tracks == null)
            {
                return;
            }

            foreach (var track in score.Tracks)
            {
                // Uses the same "P" + (Index + 1) id as CreateScorePart, so track index 2 becomes
                // part "P3" in both places.
                var xePart = new XElement("part", new XAttribute("id", $"P{track.Index + 1}"));
                CreateMeasure(xePart, score, track);

                root.Add(xePart);
            }
        }

        /// <summary>
        /// 创建小节.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="score"></param>
        /// <param name="track"></param>
        private static void CreateMeasure(XElement root, Score score, Track track)
        {
            // Emits one measure element per bar index into the track's part. A track with no staff
            // list, or with zero staves, gets an empty part.
            if (track?.Staffs == null)
            {
                return;
            }

            var staffsCount = track.Staffs.Count;
            if (staffsCount == 0)
            {
                return;
            }

            // Divisions are set per track and only reach the output through the first measure's
            // attributes.
            var divisions = track.Divisions;

            // The first staff decides the measure count. Every other staff of the track, and
            // score.MasterBars, must have at least that many entries for the indexing below to
            // work.
            var barCount = track.Staffs[0].Bars.Count;

            for (var i = 0; i < barCount; i++)
            {
                // Only index 0 counts as the first measure; it alone gets the full attributes and
                // every clef.
                var isFirstMeasure = i <= 0;

                // Master bars are shared across tracks, so measure i of every part reads the same
                // key, time, tempo and barline data.
                var masterBar = score.MasterBars[i];

                var bars = new Bar[staffsCount];

                // Gathers the column of bars at index i across all staves; their order sets the
                // staff order of the clefs and notes.
                for (var j = 0; j < staffsCount; j++)
                {
                    bars[j] = track.Staffs[j].Bars[i];
                }

                var xeMeasure = CreateMeasure(bars, masterBar, divisions, staffsCount, isFirstMeasure);
                root.Add(xeMeasure);
            }
        }

        private static XElement CreateMeasure(Bar[] bars, MasterBar masterBar, int divisions, int staffsCount, bool isFirstMeasure)
        {
            // The measure number is the master bar's zero-based Index plus one, so Index 0 becomes
            // measure 1.
            XElement xeMeasure = new XElement("measure", new XAttribute("number", masterBar.Index + 1));

            // attributes.
            var xeAttributes = CreateAttributes(masterBar, divisions, staffsCount, isFirstMeasure);
            // CreateAttributes always returns an element, so an attributes element is added to
            // every measure. It is empty when nothing changed and no clef changed.
            if (xeAttributes != null)
            {
                // clef && clef-octave-change.
                var xeClefs = CreateClefs(bars, isFirstMeasure);
                // Clefs are placed inside attributes after any key and time. Clearing the list
                // afterwards does not remove them, because Add has already attached them to the
                // tree.
                if (xeClefs != null && xeClefs.Count > 0)
                {
                    xeAttributes.Add(xeClefs);
                    xeClefs.Clear();
                }

                xeMeasure.Add(xeAttributes);
            }

            // direction.(Words,Tempo,Sound,metronome).
            if (masterBar.CanExportDirection)
            {
                // Direction output is gated by the master bar's own CanExportDirection flag before
                // any of its parts are checked.
                CreateDirection(xeMeasure, masterBar);
            }

            // barline.
            CreateBarline(xeMeasure, masterBar);

            // forward & backup.
            CreateForwardAndBackup(xeMeasure, masterBar);

            // notes.
            CreateNotes(xeMeasure, bars);

            // The finished measure holds children in call order: attributes, optional direction,
            // optional barline, optional forward and backup, then the notes of every staff with a
            // backup after each voice.
            return xeMeasure;
        }

        /// <summary>
        /// 创建 Attributes.
        /// </summary>
        /// <param name="masterBar"></param>
        /// <param name="divisions"></param>
        /// <param name="staffsCount"></param>
        /// <param name="isFirstMeasure"></param>
        /// <returns></returns>
        private static XElement CreateAttributes(MasterBar masterBar, int divisions, int staffsCount, bool isFirstMeasure)
        {
            // Builds the attributes for one measure. The first measure gets a complete set, and
            // later measures get only the key or time that changed.
            XElement xeAttributes;

            // Every value other than KeySignatureType.Minor is written as "major".
            var mode = masterBar.KeySignatureType == KeySignatureType.Minor ? "minor" : "major";

            XAttribute timeSymbol = null;
            // The common-time symbol is passed as an attribute that may be null, and XElement
            // simply ignores null content when it is built.
            if (masterBar.TimeSignatureCommon)
            {
                timeSymbol = new XAttribute("symbol", "common");
            }

            if (isFirstMeasure)
            {
                // For example, KeySignature 2, Minor, 3/4 and two staves give divisions, then key
                // with fifths 2 and mode minor, then time with beats 3 and beat-type 4, then
                // staves 2.
                xeAttributes = new XElement("attributes", new XElement("divisions", divisions), new XElement("key", new XElement("fifths", masterBar.KeySignature), new XElement("mode", mode)), new XElement("time", timeSymbol, new XElement("beats", masterBar.TimeSignatureNumerator), new XElement("beat-type", masterBar.TimeSignatureDenominator)), new XElement("staves", staffsCount));
            }
            else
            {
                // Later measures start with an empty element, so an unchanged measure still gets
                // an empty attributes element.
                xeAttributes = new XElement("attributes");

                // key changed.
                if (masterBar.IsKeyChanged())
                {
                    // The key is re-emitted only when the master bar reports a change, and it
                    // reuses the mode worked out above.
                    var xeKey = new XElement("key", new XElement("fifths", masterBar.KeySignature), new XElement("mode", mode));

                    xeAttributes.Add(xeKey);
                }

                // time changed.
                if (masterBar.IsTimeChanged())
                {
                    // The time signature is re-emitted only when it changed, and it carries the
                    // common symbol again when that flag is set.
                    var xeTime = new XElement("time", timeSymbol, new XElement("beats", masterBar.TimeSignatureNumerator), new XElement("beat-type", masterBar.TimeSignatureDenominator));

                    xeAttributes.Add(xeTime);
                }
            }

            return xeAttributes;
        }

        /// <summary>
        /// 创建 Clef & ClefOctave.
        /// </summary>
        /// <param name="bars"></param>
        /// <param name="isFirstMeasure"></param>
        /// <returns></returns>
        private static List<XElement> CreateClefs(Bar[] bars, bool isFirstMeasure)
        {
            // Returns null for a missing or empty bar array; the caller treats null and empty the
            // same way.
            if (bars == null || bars.Length == 0)
            {
                return null;
            }

            var lstClef = new List<XElement>();

            // The first measure selects every bar; later measures select only the bars whose clef
            // changed.
            var lstBars = isFirstMeasure ? bars.ToList() : bars.Where(b => b.IsClefChanged()).ToList();
            if (lstBars.Count > 0)
            {
                // The loop runs over all bars, not only the selected ones. So if any staff changes
                // clef, every staff's clef is written; with two staves and only staff 2 changing,
                // both clefs appear.
                foreach (Bar bar in bars)
                {
                    // The clef number attribute ties each clef to its staff. The sign text comes
                    // from Utils.GetClef and the line number from the bar.
                    var xeClef = new XElement("clef", new XAttribute("number", bar.ClefNumber), new XElement("sign", Utils.Utils.GetClef(bar.Clef)), new XElement("line", bar.ClefLine));

                    // clef-octave-change.
                    var ottavia = Utils.Utils.GetClefOttavia(bar.ClefOctavia);
                    // clef-octave-change is added only for a non-zero octave shift from
                    // Utils.GetClefOttavia.
                    if (ottavia != 0)
                    {
                        var xeClefOctaveChange = new XElement("clef-octave-change", ottavia);
                        xeClef.Add(xeClefOctaveChange);
                    }

                    lstClef.Add(xeClef);
                }

                lstBars.Clear();
            }

            // When no bar qualifies, this is an empty list, and the caller skips adding it.
            return lstClef;
        }

        /// <summary>
        /// 创建 Direction.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="masterBar"></param>
        private static void CreateDirection(XElement root, MasterBar masterBar)
        {
            // Builds an optional direction out of words and metronome, wrapped in direction-type,
            // plus a sound element. Nothing is written unless at least one of these is present.
            XElement xeDirectionType = null;

            XElement xeWords = null;
            XElement xeMetronome = null;

            XElement xeSound = null;

            if (masterBar.IsCanCreateWords())
            {
                // The words text is taken from the master bar's Section.
                xeWords = new XElement("words", masterBar.Section.Text);
            }

            if (masterBar.IsCanCreateMetronome())
            {
                // The metronome is left out when the previous master bar has the same beat unit
                // and per-minute. For example, a quarter at 120 followed by a quarter at 120
                // writes only the first one, and a change to 100 writes it again.
                if (masterBar.PreviousMasterBar == null || masterBar.PreviousMasterBar.BeatUnit != masterBar.BeatUnit || masterBar.PreviousMasterBar.PerMinute != masterBar.PerMinute)
                {
                    xeMetronome = new XElement("metronome", new XElement("beat-unit", masterBar.BeatUnit), new XElement("per-minute", masterBar.PerMinute));
                }
            }

            if (xeWords != null || xeMetronome != null)
            {
                // direction-type is created only when words or a metronome exist; whichever is
                // null is skipped.
                xeDirectionType = new XElement("direction-type", xeWords, xeMetronome);
            }

            // sound.
            if (masterBar.IsCanCreateSound())
            {
                // The tempo attribute comes from the TempoAutomation value, which the
                // IsCanCreateSound check is expected to guarantee.
                xeSound = new XElement("sound", new XAttribute("tempo", masterBar.TempoAutomation.Value));
            }

            if (xeDirectionType != null || xeSound != null)
            {
                // Placement is the enum name in lower case, for example a value named Above
                // becomes "above". It is added to every direction written.
                var xeDirection = new XElement("direction", xeDirectionType, xeSound, new XAttribute("placement", masterBar.Placement.ToString()
                                                                                                                                     .ToLower()));
                root.Add(xeDirection);
            }
        }

        /// <summary>
        /// 创建 Barline.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="masterBar"></param>
        private static void CreateBarline(XElement root, MasterBar masterBar)
        {
            // Collects up to four optional parts of a barline and writes a barline only if at
            // least one of them exists.
            XAttribute xaBarlineLocation = null;

            var xeBarStyle = (XElement) null;
            var xeBarRepeat = (XElement) null;
            var xeBarlineEnding = (XElement) null;

            // The location attribute is added only when Utils.GetBarlineLocation returns a
            // non-blank string.
            var barlineLocation = Utils.Utils.GetBarlineLocation(masterBar.BarlineLocaion);
            if (!string.IsNullOrWhiteSpace(barlineLocation))
            {
                xaBarlineLocation = new XAttribute("location", barlineLocation);
            }

            if (masterBar.IsCanCreateBarStyle())
            {
                xeBarStyle = new XElement("bar-style", Utils.Utils.GetBarlineStyle(masterBar.BarStyle));
            }

            if (masterBar.IsCanCreateRepeat())
            {
                XAttribute xaRepeatDirection = null;
                XAttribute xaRepeatTimes = null;

                var repeatDirection = masterBar.RepeatDirection;
                var repeatTimes = masterBar.RepeatTimes;

                // A repeat element may carry a direction, a times count, both or neither,
                // depending on which values are set.
                if (!string.IsNullOrWhiteSpace(repeatDirection))
                {
                    xaRepeatDirection = new XAttribute("direction", repeatDirection);
                }

                // times is written only for positive counts, so a zero leaves the attribute off.
                if (repeatTimes > 0)
                {
                    xaRepeatTimes = new XAttribute("times", repeatTimes);
                }

                xeBarRepeat = new XElement("repeat", xaRepeatDirection, xaRepeatTimes);
            }

            // barline ending.
            if (masterBar.IsCanCreateBarlineEnding())
            {
                XAttribute xaEndingType = null;
                XAttribute xaEndingNumber = null;

                var type = masterBar.BarlineEndType;
                var num = masterBar.BarlineEndNumber;
                // Inside the ending element, the type is written only when it is non-blank and the
                // number only when it is positive.
                if (!string.IsNullOrWhiteSpace(type))
                {
                    xaEndingType = new XAttribute("type", type);
                }

                if (num > 0)
                {
                    xaEndingNumber = new XAttribute("number", num);
                }

                xeBarlineEnding = new XElement("ending", xaEndingType, xaEndingNumber);
            }

            // A location attribute on its own is enough to produce a barline element with no
            // children.
            if (xaBarlineLocation != null || xeBarStyle != null || xeBarRepeat != null || xeBarlineEnding != null)
            {
                var xeBarline = new XElement("barline", xaBarlineLocation, xeBarStyle, xeBarRepeat, xeBarlineEnding);
                root.Add(xeBarline);
            }
        }

        /// <summary>
        /// 创建 Forward & Backup.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="masterBar"></param>
        private static void CreateForwardAndBackup(XElement root, MasterBar masterBar)
        {
            // Forward is written before backup, and each is written only when present with a
            // positive duration.
            if (masterBar.Forward != null && masterBar.Forward.Duration > 0)
            {
                var xeForward = new XElement("forward", new XElement("duration", masterBar.Forward.Duration));
                root.Add(xeForward);
            }

            if (masterBar.Backup != null && masterBar.Backup.Duration > 0)
            {
                var xeBackup = new XElement("backup", new XElement("duration", masterBar.Backup.Duration));
                root.Add(xeBackup);
            }
        }

        /// <summary>
        /// 创建 Note( Chord & Rest ).
        /// </summary>
        /// <param name="root"></param>
        /// <param name="bars"></param>
        private static void CreateNotes(XElement root, Bar[] bars)
        {
            // Writes every staff's notes in staff order. Within each staff it writes each voice's
            // beats and then a backup equal to that voice's total duration.
            if (bars == null || bars.Length == 0)
            {
                return;
            }

            foreach (var bar in bars)
            {
                for (var i = 0; i < bar.Voices.Count; i++)
                {
                    // The accumulator is reset for each voice, so each backup covers only that
                    // voice.
                    var backupDuration = 0;
                    foreach (var beat in bar.Voices[i].Beats)
                    {
                        // The duration is added before the rest and empty checks, so rests and
                        // beats without notes still count. For example, beats of 4, 2 and 2 give a
                        // backup of 8.
                        backupDuration += beat.Dur;
                        if (beat.IsRest)
                        {
                            var xeRest = CreateNote(beat, null, true);
                            if (xeRest != null)
                            {
                                root.Add(xeRest);
                            }

                            continue;
                        }

                        // A non-rest beat without notes adds nothing to the output, but its
                        // duration is still part of the backup.
                        if (beat.Notes == null || beat.Notes.Count <= 0)
                        {
                            continue;
                        }

                        foreach (var note in beat.Notes)
                        {
                            // Each note of a chord becomes its own note element; IsChordTone
                            // decides whether a chord marker comes before the pitch.
                            var xeNote = CreateNote(beat, note, false, note.IsChordTone);
                            if (xeNote != null)
                            {
                                root.Add(xeNote);
                            }
                        }
                    }

                    // The check holds for every index the loop reaches, so a backup follows each
                    // voice, the last one included.
                    if (i < bar.Voices.Count)
                    {
                        var xeBackup = new XElement("backup");
                        xeBackup.Add(new XElement("duration", backupDuration));
                        root.Add(xeBackup);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one note element. For a rest, note is null and isRest is true; otherwise note
        /// holds the pitch and the note-level markings.
        /// </summary>
        private static XElement CreateNote(Beat beat, Note note, bool isRest, bool isChord = false)
        {
            var xeNote = new XElement("note");

            // A rest gets an empty rest child in place of chord and pitch.
            if (isRest)
            {
                var xeRest = new XElement("rest");
                xeNote.Add(xeRest);
            }
            else
            {
                CreatePitch(xeNote, note, isChord);
            }

            // Duration is the beat's Dur in the track's division units, the same value CreateNotes
            // adds up for the backup.
            CreateDuration(xeNote, beat.Dur);

            var xeVoice = new XElement("voice", beat.VoiceIndex);
            xeNote.Add(xeVoice);

            // A staff index of zero or less is corrected to 1 on the beat itself, so the model
            // keeps this change after the export.
            if (beat.StaffIndex <= 0)
            {
                beat.StaffIndex = 1;
            }

            // Type and dots come after voice, and staff comes after them. The order of the
            // children follows the order of these calls.
            CreateType(xeNote, beat.Type);
            CreateDots(xeNote, beat.Dots);
            var xeStaff = new XElement("staff", beat.StaffIndex);
            xeNote.Add(xeStaff);

            if (!isRest)
            {
                // Grace notes are marked only on non-rest beats whose GraceType is not NONE;
                // slash="yes" is added only when IsGraceSlash is set.
                if (beat.GraceType != GraceType.NONE)
                {
                    XAttribute xaSlash = null;

                    if (beat.IsGraceSlash)
                    {
                        xaSlash = new XAttribute("slash", "yes");
                    }

                    var xeGrace = new XElement("grace", xaSlash);
                    xeNote.Add(xeGrace);
                }

                // Note 相关节点创建.
                CreateTie(xeNote, note);
                // These helpers run in a fixed order, and each may add nothing. Together they set
                // the order of the remaining children of a pitched note.
                CreateAccidental(xeNote, note);
                CreateTimeModification(xeNote, beat);
                CreateStem(xeNote, note);
                CreateBeam(xeNote, note);
                CreateNoteHead(xeNote, note);
                CreateNotations(xeNote, beat, note);
                CreateLyrics(xeNote, beat.MusicXmlLyrics);
                CreateUnpitched(xeNote, note);
            }
            else
            {
                // Rests get only their tuplet ratio and a notations element built by
                // CreateRestNotations.
                CreateTimeModification(xeNote, beat);
                CreateRestNotations(xeNote, beat);
            }

            return xeNote;
        }

        /// <summary>
        /// 创建 Pitch 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        /// <param name="isChord"></param>
        private static void CreatePitch(XElement root, Note note, bool isChord)
        {
            // Without a note there is nothing to write, so neither a chord marker nor a pitch is
            // added.
            if (note == null)
            {
                return;
            }

            // The chord marker is added before pitch, which tells readers that this note sounds
            // together with the note before it.
            if (isChord)
            {
                var xeChord = new XElement("chord");
                root.Add(xeChord);
            }

            // alter is left out when it is 0. A natural C in octave 4 gives step C and octave 4;
            // an Alter of -1 on B adds alter -1 between them.
            var xeAlter = note.Alter != 0 ? new XElement("alter", note.Alter) : null;
            var xePitch = new XElement("pitch", new XElement("step", note.Step), xeAlter, new XElement("octave", note.Octave));

            root.Add(xePitch);
        }

        /// <summary>
        /// 创建 Duration 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="duration"></param>
        private static void CreateDuration(XElement root, int duration)
        {
            var xeDuration = new XElement("duration", duration);
            root.Add(xeDuration);
        }

        /// <summary>
        /// 创建 Type 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="strType"></param>
        private static void CreateType(XElement root, string strType)
        {
            // Blank type strings are skipped, so a note may have no type element.
            if (!string.IsNullOrWhiteSpace(strType))
            {
                var xeType = new XElement("type", strType);
                root.Add(xeType);
            }
        }

        /// <summary>
        /// 创建 Dot 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="dots"></param>
        private static void CreateDots(XElement root, int dots)
        {
            // One empty dot element is written per dot, so a value of 2 gives two dot elements;
            // zero or negative values give none.
            if (dots <= 0)
            {
                return;
            }

            for (var i = 0; i < dots; i++)
            {
                var xeDot = new XElement("dot");
                root.Add(xeDot);
            }
        }

        /// <summary>
        /// 创建 Tie 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        /// <param name="nodeName"></param>
        private static void CreateTie(XElement root, Note note, string nodeName = "tie")
        {
            // The element name is a parameter so the same logic writes "tie" directly under the
            // note and "tied" inside notations.
            if (note == null)
            {
                return;
            }

            // Start and stop are checked separately, so a note in the middle of a tied chain gets
            // both, start first.
            if (note.IsTieStart)
            {
                var xeTie = new XElement(nodeName, new XAttribute("type", "start"));
                root.Add(xeTie);
            }

            if (note.IsTieStop)
            {
                var xeTieStop = new XElement(nodeName, new XAttribute("type", "stop"));
                root.Add(xeTieStop);
            }
        }

        /// <summary>
        /// 创建 Accidental 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        private static void CreateAccidental(XElement root, Note note)
        {
            if (note == null)
            {
                return;
            }

            // Default maps to an empty string, so an unforced accidental writes no element.
            var strAcc = GetAccidental(note.AccidentalMode);
            if (!string.IsNullOrWhiteSpace(strAcc))
            {
                var xeAccidental = new XElement("accidental", strAcc);
                root.Add(xeAccidental);
            }
        }

        /// <summary>
        /// 获取 Accidental 的字符串表示.
        /// </summary>
        /// <param name="noteAccidentalMode"></param>
        /// <returns></returns>
        public static string GetAccidental(NoteAccidentalMode noteAccidentalMode)
        {
            // Maps each listed NoteAccidentalMode to its MusicXML accidental text; for example,
            // ForceSharp becomes "sharp".
            string strAcc;
            switch (noteAccidentalMode)
            {
                case NoteAccidentalMode.ForceSharp:
                    strAcc = "sharp";
                    break;

                case NoteAccidentalMode.ForceFlat:
                    strAcc = "flat";
                    break;

                case NoteAccidentalMode.ForceNatural:
                    strAcc = "natural";
                    break;

                case NoteAccidentalMode.DoubleSharp:
                    strAcc = "double-sharp";
                    break;

                case NoteAccidentalMode.SharpSharp:
                    strAcc = "sharp-sharp";
                    break;

                case NoteAccidentalMode.FlatFlat:
                    strAcc = "flat-flat";
                    break;

                case NoteAccidentalMode.NaturalSharp:
                    strAcc = "natural-sharp";
                    break;

                case NoteAccidentalMode.NaturalFlat:
                    strAcc = "natural-flat";
                    break;

                case NoteAccidentalMode.QuarterFlat:
                    strAcc = "quarter-flat";
                    break;

                case NoteAccidentalMode.QuarterSharp:
                    strAcc = "quarter-sharp";
                    break;

                case NoteAccidentalMode.ThreeQuartersFlat:
                    strAcc = "three-quarters-flat";
                    break;

                case NoteAccidentalMode.ThreeQuartersSharp:
                    strAcc = "three-quarters-sharp";
                    break;

                // The empty result here is the signal that tells CreateAccidental to write no
                // accidental element.
                case NoteAccidentalMode.Default:
                    strAcc = "";
                    break;

                default:
                    // Any enum value not listed above throws InvalidDataException, which stops the
                    // whole export.
                    throw new InvalidDataException("无效的 AccidentalMode 值.");
            }

            return strAcc;
        }

        /// <summary>
        /// 创建 Time-Modification 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="beat"></param>
        private static void CreateTimeModification(XElement root, Beat beat)
        {
            // Both parts of the ratio must be positive. A triplet stored as 3 over 2 gives
            // actual-notes 3 and normal-notes 2.
            if (beat.TupletNumerator > 0 && beat.TupletDenominator > 0)
            {
                var xeTimeModification = new XElement("time-modification", new XElement("actual-notes", beat.TupletNumerator), new XElement("normal-notes", beat.TupletDenominator));
                root.Add(xeTimeModification);
            }
        }

        /// <summary>
        /// 创建 Stem 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        private static void CreateStem(XElement root, Note note)
        {
            if (note == null)
            {
                return;
            }

            // Stem text comes from Utils.GetStem, and a blank result means no stem element.
            var strStem = Utils.Utils.GetStem(note.Stem);
            if (!string.IsNullOrWhiteSpace(strStem))
            {
                var xeStem = new XElement("stem", strStem);
                root.Add(xeStem);
            }
        }

        /// <summary>
        /// 创建 Beam 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        private static void CreateBeam(XElement root, Note note)
        {
            if (!note.Beams.Any())
            {
                return;
            }

            // 类型为空的 beam( type == BeamType.None ) 不导出.
            var lstBeam = note.Beams.FindAll(b => b.Types != BeamTypes.None);
            if (lstBeam.Count > 0)
            {
                foreach (Beam beam in lstBeam)
                {
                    // Beams whose type Utils.GetBeamType maps to a blank string are skipped as
                    // well.
                    var strType = Utils.Utils.GetBeamType(beam.Types);
                    if (!string.IsNullOrWhiteSpace(strType))
                    {
                        var number = beam.Number;
                        // A missing or non-positive beam number falls back to 1, the primary beam
                        // level.
                        if (number <= 0)
                        {
                            number = 1;
                        }

                        var xaNumber = new XAttribute("number", number);

                        var xeBeam = new XElement("beam", strType, xaNumber);
                        root.Add(xeBeam);
                    }
                }

                // Only the filtered copy is cleared; the elements built from it are already in the
                // tree.
                lstBeam.Clear();
            }
        }

        /// <summary>
        /// 创建 Notehead 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        private static void CreateNoteHead(XElement root, Note note)
        {
            if (note?.NoteHead == null)
            {
                return;
            }

            // A notehead is written only when its type text is non-blank. The filled and
            // parentheses attributes are then each added only when non-blank.
            var type = note.NoteHead.Type;
            if (string.IsNullOrWhiteSpace(type))
            {
                return;
            }

            var xeNoteHead = new XElement("notehead", type);

            var filled = note.NoteHead.Filled;
            if (!string.IsNullOrWhiteSpace(filled))
            {
                var xaFilled = new XAttribute("filled", filled);
                xeNoteHead.Add(xaFilled);
            }

            var parentheses = note.NoteHead.Parentheses;
            if (!string.IsNullOrWhiteSpace(parentheses))
            {
                var xaParentheses = new XAttribute("parentheses", parentheses);
                xeNoteHead.Add(xaParentheses);
            }

            root.Add(xeNoteHead);
        }

        /// <summary>
        /// 创建 Notations 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="beat"></param>
        /// <param name="note"></param>
        private static void CreateNotations(XElement root, Beat beat, Note note)
        {
            if (note == null)
            {
                return;
            }

            // The notations element is added even when no helper puts anything in it. Children
            // appear in this order: articulations, tied, slurs, tuplet, slide, glissando,
            // dynamics, fermata, arpeggiate, ornaments, technical.
            var xeNotations = new XElement("notations");

            // Articulations.
            CreateArticulations(xeNotations, note.Articulations);

            // Tie.
            CreateTie(xeNotations, note, "tied");

            // Slur.
            beat.SlurList.ForEach(slur => CreateSlur(xeNotations, slur));

            // Tuplet.
            CreateTuplet(xeNotations, note.Tuplet);

            // Slide.
            CreateSlide(xeNotations, note.Slide);

            // Glissando.
            CreateGlissando(xeNotations, note.Glissando);

            // Dynamics.
            CreateDynamics(xeNotations, beat);

            // Fermata.
            if (!string.IsNullOrWhiteSpace(note.FermataType))
            {
                // The fermata's text content is the FermataType string itself.
                var xeFermata = new XElement("fermata", note.FermataType);
                xeNotations.Add(xeFermata);
            }

            // Arpeggiate.
            if (note.IsArpeggiate)
            {
                // Arpeggiate is an empty marker element, written only when the flag is set.
                var xeArpeggiate = new XElement("arpeggiate");
                xeNotations.Add(xeArpeggiate);
            }

            // Ornaments.
            CreateOrnaments(xeNotations, note.Ornaments);

            // Technical.
            CreateTechnical(xeNotations, note.Technicals);

            root.Add(xeNotations);
        }

        /// <summary>
        /// 创建休止符的 Notations 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="beat"></param>
        private static void CreateRestNotations(XElement root, Beat beat)
        {
            if (beat == null)
            {
                return;
            }

            // Rests always get a notations element; it holds only a tuplet when the beat has one.
            var xeNotations = new XElement("notations");

            // The tuplet of a rest is stored on the beat as RestTuplet rather than on a note.
            if (beat.IsRest && beat.RestTuplet != null)
            {
                // Tuplet.
                CreateTuplet(xeNotations, beat.RestTuplet);
            }

            root.Add(xeNotations);
        }

        /// <summary>
        /// 创建 Articulate 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="lstArticulations"></param>
        private static void CreateArticulations(XElement root, List<string> lstArticulations)
        {
            if (lstArticulations == null || lstArticulations.Count == 0)
            {
                return;
            }

            // Blank entries are dropped first, so a list made only of blanks writes no
            // articulations element.
            var lstArticulate = lstArticulations.FindAll(t => !string.IsNullOrWhiteSpace(t));
            if (lstArticulate.Count == 0)
            {
                return;
            }

            var xeArticulations = new XElement("articulations");

            // Each string becomes an element name and must therefore be a valid XML name. The
            // Select is lazy, but Add enumerates it right away.
            var lstXeArticulate = lstArticulate.Select(t => new XElement(t));
            xeArticulations.Add(lstXeArticulate);

            // Clearing the filtered copy after Add has no effect on the elements already built or
            // on the note's list.
            lstArticulate.Clear();

            root.Add(xeArticulations);
        }

        /// <summary>
        /// 创建 Slur 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="slur"></param>
        private static void CreateSlur(XElement root, Slur slur)
        {
            // A slur needs a type; any slur without one is skipped completely.
            if (slur == null || string.IsNullOrWhiteSpace(slur.Type))
            {
                return;
            }

            XAttribute xaNumber = null;
            XAttribute xaPosition = null;
            XAttribute xaPlacement = null;
            XAttribute xaOrientation = null;

            // A number is written only when positive; position, placement and orientation are
            // written only when non-blank.
            if (slur.Number > 0)
            {
                xaNumber = new XAttribute("number", slur.Number);
            }

            if (!string.IsNullOrWhiteSpace(slur.Position))
            {
                xaPosition = new XAttribute("position", slur.Position);
            }

            if (!string.IsNullOrWhiteSpace(slur.Placement))
            {
                xaPlacement = new XAttribute("placement", slur.Placement);
            }

            if (!string.IsNullOrWhiteSpace(slur.Orientation))
            {
                xaOrientation = new XAttribute("orientation", slur.Orientation);
            }

            // Null attributes passed to the constructor are ignored, so only the attributes that
            // were set appear.
            var xeSlur = new XElement("slur", new XAttribute("type", slur.Type), xaNumber, xaPosition, xaPlacement, xaOrientation);

            root.Add(xeSlur);
        }

        /// <summary>
        /// 创建 Tuplet 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="tuplet"></param>
        private static void CreateTuplet(XElement root, Tuplet tuplet)
        {
            // A tuplet needs a type. CreateNotations and CreateRestNotations both rely on this
            // check.
            if (tuplet == null || string.IsNullOrWhiteSpace(tuplet.Type))
            {
                return;
            }

            XAttribute xaNumber = null;
            XAttribute xaBracket = null;
            XAttribute xaPosition = null;
            XAttribute xaPlacement = null;

            if (tuplet.Number > 0)
            {
                xaNumber = new XAttribute("number", tuplet.Number);
            }

            if (!string.IsNullOrWhiteSpace(tuplet.Bracket))
            {
                xaBracket = new XAttribute("bracket", tuplet.Bracket);
            }

            if (!string.IsNullOrWhiteSpace(tuplet.Position))
            {
                xaPosition = new XAttribute("position", tuplet.Position);
            }

            if (!string.IsNullOrWhiteSpace(tuplet.Placement))
            {
                xaPlacement = new XAttribute("placement", tuplet.Placement);
            }

            // As with slurs, only the optional attributes that were set are written.
            var xeTuplet = new XElement("tuplet", new XAttribute("type", tuplet.Type), xaNumber, xaBracket, xaPosition, xaPlacement);

            root.Add(xeTuplet);
        }

        /// <summary>
        /// 创建 Slide 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="s"></param>
        private static void CreateSlide(XElement root, Slide s)
        {
            if (s == null)
            {
                return;
            }

            // Slides and glissandos share one builder, which differs only in the element name.
            CreateSlideOrGlissando(root, s.Type, s.Number, true);
        }

        /// <summary>
        /// 创建 Glissando 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="g"></param>
        private static void CreateGlissando(XElement root, Glissando g)
        {
            if (g == null)
            {
                return;
            }

            // A glissando goes through the same builder with isSlide false.
            CreateSlideOrGlissando(root, g.Type, g.Number, false);
        }

        private static void CreateSlideOrGlissando(XElement root, string strType, int number, bool isSlide)
        {
            // A missing type means no element, whether it is a slide or a glissando.
            if (string.IsNullOrWhiteSpace(strType))
            {
                return;
            }

            XAttribute xaNumber = null;
            var elementName = isSlide ? "slide" : "glissando";

            // The number attribute is written only for positive values.
            if (number > 0)
            {
                xaNumber = new XAttribute("number", number);
            }

            var xeNode = new XElement(elementName, new XAttribute("type", strType), xaNumber);

            root.Add(xeNode);
        }

        /// <summary>
        /// 创建 Dynamics 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="beat"></param>
        private static void CreateDynamics(XElement root, Beat beat)
        {
            if (beat == null)
            {
                return;
            }

            // The beat's dynamic is turned into text by Utils.GetDynamics, and a blank result
            // means no dynamics element.
            var dynamic = Utils.Utils.GetDynamics(beat.Dynamic);
            if (string.IsNullOrWhiteSpace(dynamic))
            {
                return;
            }

            // The returned text becomes the name of the single child inside dynamics, so it must
            // be a valid XML name.
            var xeDynamics = new XElement("dynamics", new XElement(dynamic));

            root.Add(xeDynamics);
        }

        /// <summary>
        /// 创建 Ornaments 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="lstOrnaments"></param>
        private static void CreateOrnaments(XElement root, List<Ornaments> lstOrnaments)
        {
            if (lstOrnaments == null || lstOrnaments.Count == 0)
            {
                return;
            }

            // Ornaments without a type are dropped before the container is made, so an all-empty
            // list writes nothing.
            var lstOrnames = lstOrnaments.FindAll(o => !string.IsNullOrWhiteSpace(o.OrnamentType));
            if (lstOrnames.Count == 0)
            {
                return;
            }

            var xeOrnaments = new XElement("ornaments");

            foreach (Ornaments ornaments in lstOrnames)
            {
                // The element name keeps the case of OrnamentType as given, and the text becomes
                // its content.
                var xeOrnament = new XElement(ornaments.OrnamentType, ornaments.Text);

                // Matching is done on the lower-case type only to choose which attributes apply;
                // the element name itself is not changed.
                switch (ornaments.OrnamentType.ToLower())
                {
                    // Tremolo and wavy-line may carry a type attribute, added only when non-blank.
                    case "tremolo":
                    case "wavy-line":
                        if (!string.IsNullOrWhiteSpace(ornaments.AttType))
                        {
                            var xaType = new XAttribute("type", ornaments.AttType);
                            xeOrnament.Add(xaType);
                        }

                        break;

                    // The four turn variants may carry a slash attribute.
                    case "turn":
                    case "delayed-turn":
                    case "inverted-turn":
                    case "delayed-inverted-turn":
                        if (!string.IsNullOrWhiteSpace(ornaments.AttSlash))
                        {
                            var xaSlash = new XAttribute("slash", ornaments.AttSlash);
                            xeOrnament.Add(xaSlash);
                        }

                        break;

                    // Mordents may carry long, approach and departure attributes, each added only
                    // when set. Other ornament types get no attributes.
                    case "mordent":
                    case "inverted-mordent":
                        if (!string.IsNullOrWhiteSpace(ornaments.AttLong))
                        {
                            var xaLong = new XAttribute("long", ornaments.AttLong);
                            xeOrnament.Add(xaLong);
                        }

                        if (!string.IsNullOrWhiteSpace(ornaments.AttApproach))
                        {
                            var xaApproach = new XAttribute("approach", ornaments.AttApproach);
                            xeOrnament.Add(xaApproach);
                        }

                        if (!string.IsNullOrWhiteSpace(ornaments.AttDeparture))
                        {
                            var xaDeparture = new XAttribute("departure", ornaments.AttDeparture);
                            xeOrnament.Add(xaDeparture);
                        }

                        break;
                }

                xeOrnaments.Add(xeOrnament);
            }

            // Only the filtered copy is cleared; the ornament elements are already attached.
            lstOrnames.Clear();

            root.Add(xeOrnaments);
        }

        /// <summary>
        /// 创建 Technical 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="lstTechnicals"></param>
        private static void CreateTechnical(XElement root, List<Technical> lstTechnicals)
        {
            if (lstTechnicals == null || lstTechnicals.Count == 0)
            {
                return;
            }

            // Blank technical types are dropped, so nothing is written unless at least one entry
            // has a type.
            var lstTechnical = lstTechnicals.FindAll(o => !string.IsNullOrWhiteSpace(o.TechnicalType));
            if (lstTechnical.Count == 0)
            {
                return;
            }

            var xeTechnical = new XElement("technical");
            // Each entry becomes an element named by its type, with its text as content. Add
            // enumerates the lazy Select before the Clear below runs.
            var lstXeTech = lstTechnical.Select(t => new XElement(t.TechnicalType, t.Text));
            xeTechnical.Add(lstXeTech);

            lstTechnical.Clear();

            root.Add(xeTechnical);
        }

        /// <summary>
        /// 创建 Lyrics 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="lstLyrics"></param>
        private static void CreateLyrics(XElement root, List<MusicXmlLyric> lstLyrics)
        {
            if (lstLyrics == null || lstLyrics.Count == 0)
            {
                return;
            }

            // Lyrics with blank text are skipped, and each remaining lyric becomes a separate
            // lyric element on the note.
            var lstLyr = lstLyrics.FindAll(l => !string.IsNullOrWhiteSpace(l.Text));
            if (lstLyr.Count > 0)
            {
                foreach (MusicXmlLyric musicXmlLyric in lstLyr)
                {
                    XElement xeSyllabic = null;

                    // A Syllabic of 0 writes no syllabic element; other values are turned into
                    // text by Utils.GetSyllabic.
                    if (musicXmlLyric.Syllabic != 0)
                    {
                        var strSyllabic = Utils.Utils.GetSyllabic(musicXmlLyric.Syllabic);
                        xeSyllabic = new XElement("syllabic", strSyllabic);
                    }

                    // The number attribute keeps separate lyric lines apart, and syllabic comes
                    // before text when it is present.
                    var xeLyric = new XElement("lyric", new XAttribute("number", musicXmlLyric.Number), xeSyllabic, new XElement("text", musicXmlLyric.Text));

                    root.Add(xeLyric);
                }

                lstLyr.Clear();
            }
        }

        /// <summary>
        /// 创建 Unpitched 节点.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="note"></param>
        private static void CreateUnpitched(XElement root, Note note)
        {
            if (root == null || note is {Unpitched: null})
            {
                return;
            }

            // An unpitched element is written only when the display step is non-blank.
            var step = note.Unpitched.Step;
            if (string.IsNullOrWhiteSpace(step))
            {
                return;
            }

            var alter = note.Unpitched.Alter;

            XElement xeDisplayAlter = null;
            // display-alter is written only for positive alter values; zero and negative values
            // leave it out.
            if (alter > 0)
            {
                xeDisplayAlter = new XElement("display-alter", alter);
            }

            // Children go in step, optional alter, octave order: display-step, then display-alter
            // when present, then display-octave.
            var xeUnpitched = new XElement("unpitched", new XElement("display-step", step), xeDisplayAlter, new XElement("display-octave", note.Unpitched.Octave));

            root.Add(xeUnpitched);
        }

        #endregion Export for xml
    }
}
