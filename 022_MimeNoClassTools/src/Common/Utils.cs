/*
 * Builds two shared catalogs of rhythm patterns for the class tools. Each is a Lazy list that is
 * built on the first read of its Value. The Rhythmics list pairs a PNG from the application's base
 * directory with beats taken from a score file, loaded through GetImage and GetBeats. The
 * RhythmicTypes list holds one image per beat/rest category, loaded from pack resources through
 * GetResImage. All three loaders catch their own exceptions and give back null, an empty list or
 * an incomplete bitmap instead of throwing, so callers must check what each entry actually holds.
 */
using Music.Common.MemoryManage;
using Music.MusicXml.Model;
using MimeNo.ClassTools.Enum;
using MimeNo.ClassTools.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MimeNo.ClassTools.Common
{
    /// <summary>
    /// Stateless helper class; its only shared state is the two static Lazy fields at the bottom.
    /// Those fields call the private loaders while they are being built.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Loads a bitmap from a path relative to the application folder. It returns null when the
        /// path is blank or the file is missing, and otherwise returns a frozen BitmapImage decoded
        /// from an in-memory copy of the file.
        /// </summary>
        private static BitmapImage GetImage(string relativePath)
        {
            // Blank or whitespace input is treated the same as a missing file: the result is null
            // and the disk is never touched.
            if (String.IsNullOrWhiteSpace(relativePath))
            {
                return null;
            }
            // The path is joined by plain string concatenation, so relativePath is appended
            // exactly as given after BaseDirectory. GetBeats uses Path.Combine for the same job.
            string path = AppDomain.CurrentDomain.BaseDirectory + relativePath;
            // A missing file gives null. This is the only case, apart from blank input, in which
            // this method returns null rather than a BitmapImage object.
            if (!File.Exists(path))
            {
                return null;
            }
            // The image is configured between BeginInit and EndInit, so CacheOption and
            // StreamSource must both be set before EndInit runs.
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // With OnLoad, WPF decodes all pixel data during EndInit. That is what lets the stream
            // be disposed when the using block ends without leaving the bitmap unreadable.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            // The absolute path is wrapped in a Uri only to read it back through LocalPath, which
            // yields the same file-system path for File.ReadAllBytes.
            Uri source = new Uri(path, UriKind.RelativeOrAbsolute);
            try
            {
                // The whole file is read into a byte array first, so the file handle is released
                // at once. The bitmap decodes from memory, not from an open file.
                using (Stream stream = new MemoryStream(File.ReadAllBytes(source.LocalPath)))
                {
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    // The decoded bitmap is handed to UnmanagedResource.AddMemoryPressure after
                    // EndInit, so the image is fully loaded by the time that call sees it.
                    UnmanagedResource.AddMemoryPressure(bitmapImage);
                    // Freezing makes the bitmap immutable, and a frozen Freezable can be read from
                    // any thread. This matters because the Lazy factory that calls this method may
                    // run on whichever thread first reads Rhythmics.Value.
                    bitmapImage.Freeze();
                }
            }
            catch { };
            // After a swallowed failure the half-initialised BitmapImage is still returned, so a
            // non-null result does not by itself prove that decoding succeeded.
            return bitmapImage;
        }
        /// <summary>
        /// Loads a bitmap from an application resource addressed by a pack URI such as the ones in
        /// RhythmicTypes. It uses the same OnLoad, pressure and freeze sequence as GetImage, but
        /// has no blank-path or existence check before the try block.
        /// </summary>
        public static BitmapImage GetResImage(string imgPath)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad again lets the resource stream be closed by the using block right after
            // EndInit has decoded it.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            Uri source = new Uri(imgPath, UriKind.RelativeOrAbsolute);
            try
            {
                // Application.GetResourceStream resolves the pack URI to a stream inside the
                // application's resources. Any failure there, including an unknown resource, is
                // caught below.
                using (Stream stream = Application.GetResourceStream(source).Stream)
                {
                    // The resource stream is assigned before EndInit, because decoding happens
                    // inside EndInit.
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    UnmanagedResource.AddMemoryPressure(bitmapImage);
                    // Freezing here, as in GetImage, lets the cached category images be shared
                    // across threads.
                    bitmapImage.Freeze();
                }
            }
            catch { };
            // As in GetImage, the bitmap object is returned even when the try block failed part
            // way, so the result is never null.
            return bitmapImage;
        }

        /// <summary>
        /// Reads a score file relative to the application folder and returns copies of the beats in
        /// its first voice of its first bar of its first staff of its first track. It returns null
        /// for a blank path or a missing file. It returns a possibly empty list for any other
        /// outcome, including a parse failure. Later tracks, staffs, bars and voices are ignored: a
        /// file with two tracks and four bars contributes only track 0, bar 0, voice 0.
        /// </summary>
        public static List<Beat> GetBeats(string relativePath)
        {
            if (String.IsNullOrWhiteSpace(relativePath))
            {
                return null;
            }
            // Path.Combine inserts a separator between the base directory and relativePath when
            // one is needed.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
            if (!File.Exists(path))
            {
                return null;
            }
            // score is declared outside the try block so the finally block can still reach it. It
            // stays null if FromXmlFile throws.
            Score score = null;
            // The list is created before parsing, so every failure after the existence checks
            // yields an empty list rather than null.
            List<Beat> beats = new List<Beat>();
            try
            {
                // The file is parsed with Score.FromXmlFile, passing an empty string and true as
                // given.
                score = Score.FromXmlFile(path, "", true);
                if (score != null)
                {
                    // A null Tracks makes the lifted comparison null > 0 evaluate to false, so a
                    // null track list and an empty track list are both skipped here.
                    if (score.Tracks?.Count > 0)
                    {
                        // The null-conditional operators cover null references only. If Staffs,
                        // Bars or Voices is an empty list, its [0] indexer throws, the catch below
                        // swallows the exception, and an empty list is returned. Bars itself is
                        // indexed without a null check.
                        var v = score?.Tracks?[0]?.Staffs?[0]?.Bars[0]?.Voices?[0];
                        // As above, a null or empty Beats list leaves the result empty.
                        if (v?.Beats?.Count > 0)
                        {
                            foreach (var item in v.Beats)
                            {
                                // Each beat is added as a Clone rather than as the parsed object,
                                // before ClearScore empties the score's lists in the finally
                                // block.
                                beats.Add(item.Clone());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not parsing succeeded. ClearScore returns immediately when score
                // is still null after a failed parse.
                ClearScore(score);
            }

            // The caller receives only the cloned beats. No reference to the parsed score is kept
            // after this method returns.
            return beats;
        }

        /// <summary>
        /// Empties the score's nested lists after GetBeats has copied what it needs. First it
        /// clears the beats of the first voice, then the voices of the first bar, and finally the
        /// whole track list.
        /// </summary>
        private static void ClearScore(Score s)
        {
            // A null score, which is what GetBeats holds after FromXmlFile throws, needs no
            // clearing.
            if (s == null)
            {
                return;
            }
            // The nested [0] indexers throw on any empty level. This try block keeps such a throw
            // from stopping the final Tracks clear below it.
            try
            {
                // The inner beat list is cleared while the voice is still reachable. Clearing the
                // voice list first would leave this beat list unreachable through the score.
                s.Tracks?[0].Staffs?[0].Bars[0].Voices?[0].Beats?.Clear();
                // The bar's voice list is cleared after its first voice has been emptied.
                s.Tracks?[0].Staffs?[0].Bars[0].Voices?.Clear();
            }
            catch
            {
            }
            // This call sits outside the try block and is guarded only by ?. so the track list is
            // cleared even when a deeper level was missing or empty.
            s.Tracks?.Clear();
        }

        /// <summary>
        /// Catalogue of 90 rhythm patterns, built once on the first read of Value. The default Lazy
        /// mode lets only one thread run the factory, and every later caller gets the same list
        /// instance. Each entry loads one PNG through GetImage and one score file through GetBeats.
        /// A missing PNG leaves Img null; a missing score file leaves Beats null; a failed parse
        /// leaves Beats empty. The entry stays in the list in all of these cases.
        /// </summary>
        public static readonly Lazy<List<RhythmicModel>> Rhythmics = new Lazy<List<RhythmicModel>>(
            () =>
            {
                // Entries are grouped by BeatType and RhythmicType with Sort running 1 to 90 in
                // list order. There are 24 quarter normal entries (1-24), 18 quarter rest entries
                // (25-42), 18 eighth normal entries (43-60) and 30 eighth rest entries (61-90).
                // Image and score file numbers differ in most groups; for example, Sort 25 pairs
                // image 5-1 with score 1-1. Name is an empty string in every entry.
                List<RhythmicModel> rhythmicModels = new List<RhythmicModel>()
                {
                    //一
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-1.xml"),Sort=1 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-2.xml"),Sort=2 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-3.xml"),Sort=3 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-4.xml"),Sort=4 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-5.xml"),Sort=5 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/1-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/1-6.xml"),Sort=6 },
                    //二
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-1.xml"),Sort=7 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-2.xml"),Sort=8 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-3.xml"),Sort=9 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-4.xml"),Sort=10 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-5.xml"),Sort=11 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/2-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/2-6.xml"),Sort=12 },
                    //三
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-1.xml"),Sort=13 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-2.xml"),Sort=14 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-3.xml"),Sort=15 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-4.xml"),Sort=16 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-5.xml"),Sort=17 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/3-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/3-6.xml"),Sort=18 },
                    //四
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-1.xml"),Sort=19 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-2.xml"),Sort=20 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-3.xml"),Sort=21 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-4.xml"),Sort=22 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-5.xml"),Sort=23 },
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/四分音符节奏型/4-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符节奏型/4-6.xml"),Sort=24 },
                    //四分音符带休止
                    //一
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-1.xml"),Sort=25 },
                    //二
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-2.xml"),Sort=26 },
                    //三
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-3.xml"),Sort=27 },
                    //四
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-4.xml"),Sort=28 },
                    //五
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-5.xml"),Sort=29 },
                    //六
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/5-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/1-6.xml"),Sort=30 },
                    //七
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-1.xml"),Sort=31 },
                    //八
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-2.xml"),Sort=32 },
                    //九
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-3.xml"),Sort=33 },
                    //十
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-4.xml"),Sort=34 },
                    //十一
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-5.xml"),Sort=35 },
                    //十二
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/6-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/2-6.xml"),Sort=36 },
                    //十三
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-1.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-1.xml"),Sort=37 },
                    //十四
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-2.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-2.xml"),Sort=38 },
                    //十五
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-3.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-3.xml"),Sort=39 },
                    //十六
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-4.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-4.xml"),Sort=40 },
                    //十七
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-5.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-5.xml"),Sort=41 },
                    //十八
                    new RhythmicModel(){Name="",BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/四分音符带休止节奏型/7-6.png"),Beats= GetBeats("Rhythmics/Xml/四分音符带休止节奏型/3-6.xml"),Sort=42 },
                    //八分音符节奏型
                    //一
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-1.xml"),Sort=43 },
                    //二
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-2.xml"),Sort=44 },
                    //三
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-3.xml"),Sort=45 },
                    //四
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-4.xml"),Sort=46 },
                    //五
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-5.xml"),Sort=47 },
                    //六
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/8-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/1-6.xml"),Sort=48 },
                    //七
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-1.xml"),Sort=49 },
                    //八
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-2.xml"),Sort=50 },
                    //九
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-3.xml"),Sort=51 },
                    //十
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-4.xml"),Sort=52 },
                    //十一
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-5.xml"),Sort=53 },
                    //十二
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/9-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/2-6.xml"),Sort=54 },
                    //十三
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-1.xml"),Sort=55 },
                    //十四
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-2.xml"),Sort=56 },
                    //十五
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-3.xml"),Sort=57 },
                    //十六
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-4.xml"),Sort=58 },
                    //十七
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-5.xml"),Sort=59 },
                    //十八
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetImage("Rhythmics/Images/八分音符节奏型/10-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符节奏型/3-6.xml"),Sort=60 },
                    //八分音符带休止节奏型
                    //一
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-1.xml"),Sort=61 },
                    //二
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-2.xml"),Sort=62 },
                    //三
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-3.xml"),Sort=63 },
                    //四
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-4.xml"),Sort=64 },
                    //五
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-5.xml"),Sort=65 },
                    //六
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/11-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/1-6.xml"),Sort=66 },
                    //七
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-1.xml"),Sort=67 },
                    //八
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-2.xml"),Sort=68 },
                    //九
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-3.xml"),Sort=69 },
                    //十
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-4.xml"),Sort=70 },
                    //十一
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-5.xml"),Sort=71 },
                    //十二
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/12-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/2-6.xml"),Sort=72 },
                    //十三
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-1.xml"),Sort=73 },
                    //十四
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-2.xml"),Sort=74 },
                    //十五
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-3.xml"),Sort=75 },
                    //十六
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-4.xml"),Sort=76 },
                    //十七
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-5.xml"),Sort=77 },
                    //十八
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/13-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/3-6.xml"),Sort=78 },
                    //十九
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-1.xml"),Sort=79 },
                    //二十
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-2.xml"),Sort=80 },
                    //二十一
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-3.xml"),Sort=81 },
                    //二十二
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-4.xml"),Sort=82 },
                    //二十三
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-5.xml"),Sort=83 },
                    //二十四
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/14-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/4-6.xml"),Sort=84 },
                    //二十五
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-1.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-1.xml"),Sort=85 },
                    //二十六
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-2.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-2.xml"),Sort=86 },
                    //二十七
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-3.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-3.xml"),Sort=87 },
                    //二十八
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-4.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-4.xml"),Sort=88 },
                    //二十九
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-5.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-5.xml"),Sort=89 },
                    //三十
                    new RhythmicModel(){Name="",BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetImage("Rhythmics/Images/八分音符带休止节奏型/15-6.png"),Beats= GetBeats("Rhythmics/Xml/八分音符带休止节奏型/5-6.xml"),Sort=90 },

                };
                // This same list object is returned to every reader of Rhythmics.Value, so a
                // change made by one caller is seen by all others.
                return rhythmicModels;
            }
            );
        /// <summary>
        /// Catalogue of the four rhythm categories, one for each combination of BeatType Quater or
        /// Eight with RhythmicType Normal or Rest, built once on the first read of Value. These are
        /// the same four combinations that group the Rhythmics entries.
        /// </summary>
        public static readonly Lazy<List<RhythmicTypeModel>> RhythmicTypes = new Lazy<List<RhythmicTypeModel>>(
            () =>
            {
                // Each image comes from a pack URI into the MimeNo.ClassTools assembly's component
                // resources, loaded through GetResImage. Unlike GetImage, this does not depend on
                // files beside the executable.
                List<RhythmicTypeModel> rhythmicTypeModels = new List<RhythmicTypeModel>()
                {
                    new RhythmicTypeModel(){BeatType=BeatType.Quater,RhythmicType=RhythmicType.Normal,Img= GetResImage("pack://application:,,,/MimeNo.ClassTools;component/Images/quater.png")},
                    new RhythmicTypeModel(){BeatType=BeatType.Quater,RhythmicType=RhythmicType.Rest,Img= GetResImage("pack://application:,,,/MimeNo.ClassTools;component/Images/quarter-rest.png")},
                    new RhythmicTypeModel(){BeatType=BeatType.Eight,RhythmicType=RhythmicType.Normal,Img= GetResImage("pack://application:,,,/MimeNo.ClassTools;component/Images/eight-normal.png")},
                    new RhythmicTypeModel(){BeatType=BeatType.Eight,RhythmicType=RhythmicType.Rest,Img= GetResImage("pack://application:,,,/MimeNo.ClassTools;component/Images/eight-rest.png")},
                };
                // As with Rhythmics, one shared list instance is returned to every reader of
                // Value.
                return rhythmicTypeModels;
            });
    }
}
