/*
 * Keeps the ordered beats of one voice in a bar, where each beat's Index must match its list
 * position and its ParentVoice must point here. The add, insert and remove methods shift the Index
 * of later beats to keep that match. Finish renumbers every beat and links each to its neighbours,
 * crossing into the voice at the same position in the previous and next bar. It then finishes each
 * beat and sets its adjusted start. Copying clones beats into the target's list but sets neither
 * ParentBar nor neighbour links.
 */
using Music.MusicXml.Enums;
using Music.MusicXml.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Music.MusicXml.Model
{
    public class Voice
    {
        public int Index { get; set; }
        public Bar ParentBar { get; set; }
        public List<Beat> Beats { get; } = new List<Beat>();

        /// <summary>
        /// A voice with no beats has TimeLength 0, and IsEmpty is true for it because All over an
        /// empty list is true.
        /// </summary>
        public int TimeLength => Beats.Sum(b => b.TimeLength);
        public bool IsEmpty => Beats.All(beat => beat.IsEmpty);

        public Voice()
        {
        }

        /// <summary>
        /// The target's existing beats are dropped, and each clone is appended through AddBeat, so
        /// indexes restart at 0 and ParentVoice is dst; a null src throws.
        /// </summary>
        public static void CopyTo(Voice src, Voice dst)
        {
            dst.Index = src.Index;
            dst.Beats.Clear();

            if (src.Beats != null)
            {
                foreach (var t in src.Beats)
                {
                    var newBeat = t.Clone();
                    dst.AddBeat(newBeat);
                }
            }
        }

        public Voice Clone()
        {
            var ret = new Voice();
            CopyTo(this, ret);
            return ret;
        }

        /// <summary>
        /// Splices newBeat into the linked chain right after the given beat, then inserts it into
        /// the list at after.Index + 1, so after.Index must be current. For example, with after at
        /// 2, newBeat becomes 3 and the old beat 3 moves to 4.
        /// </summary>
        public void InsertBeat(Beat after, Beat newBeat)
        {
            newBeat.NextBeat = after.NextBeat;

            if (newBeat.NextBeat != null)
            {
                newBeat.NextBeat.PreviousBeat = newBeat;
            }

            newBeat.PreviousBeat = after;
            newBeat.ParentVoice = this;
            after.NextBeat = newBeat;
            InsertBeat(after.Index + 1, newBeat);
        }

        /// <summary>
        /// Index is the count before the add, so it equals the new list position; neighbour links
        /// are left unset.
        /// </summary>
        public void AddBeat(Beat beat)
        {
            beat.ParentVoice = this;
            beat.Index = Beats.Count;
            Beats.Add(beat);
        }

        /// <summary>
        /// Places the beat after position index, not at it: with beats 0 to 3 and index 1, it lands
        /// at 2 and the old beats 2 and 3 become 3 and 4. On an empty list, index is ignored and
        /// the beat is appended.
        /// </summary>
        public void InsertBeatBackward(int index, Beat beat)
        {
            if (Beats.Count == 0)
            {
                AddBeat(beat);
                return;
            }

            for (var i = index + 1; i < Beats.Count; i++)
            {
                Beats[i].Index += 1;
            }

            beat.Index = index + 1;
            beat.ParentVoice = this;
            Beats.Insert(index + 1, beat);
        }

        /// <summary>
        /// Beats from index onward move up by one before the insert; index must lie between 0 and
        /// Count or List.Insert throws.
        /// </summary>
        public void InsertBeat(int index, Beat beat)
        {
            if (beat == null)
            {
                return;
            }

            beat.ParentVoice = this;

            for (var i = index; i < Beats.Count; i++)
            {
                Beats[i].Index += 1;
            }

            beat.Index = index;
            Beats.Insert(index, beat);
        }

        /// <summary>
        /// Removes the last beat, appends the grace beat and re-appends the last beat, so beats A,
        /// B become A, grace, B with indexes 0, 1, 2.
        /// </summary>
        public void AddGraceBeat(Beat beat)
        {
            if (Beats.Count == 0)
            {
                AddBeat(beat);
                return;
            }

            var last = Beats[Beats.Count - 1];
            Beats.RemoveAt(Beats.Count - 1);
            AddBeat(beat);
            AddBeat(last);
        }

        /// <summary>
        /// Relies on the beat's stored Index; the beats after it move down one so that Index still
        /// matches position.
        /// </summary>
        public void RemoveBeat(Beat beat)
        {
            var index = beat.Index;
            Beats.Remove(beat);

            for (var i = index; i < Beats.Count; i++)
            {
                Beats[i].Index -= 1;
            }
        }

        public void Finish()
        {
            // Every beat is linked in this first pass before any beat's Finish runs, so all
            // neighbour links in this voice are set by then.
            for (var i = 0; i < Beats.Count; i++)
            {
                var b = Beats[i];
                b.Index = i;
                Chain(b);
            }

            for (var i = 0; i < Beats.Count; i++)
            {
                var beat = Beats[i];
                beat.Index = i;
                beat.Finish();
                beat.AdjustStart = beat.AbsoluteDisplayStartTime;

                if (beat.GraceType == GraceType.BeforeBeat)
                {
                    // A before-beat grace is moved earlier by its own length; a display start of
                    // 960 with a 240-tick duration gives 720.
                    beat.AdjustStart -= beat.Duration.ToTicks();
                }
            }
        }

        /// <summary>
        /// Does nothing without a ParentBar. Voices in neighbouring bars are matched by list
        /// position, not by any identifier.
        /// </summary>
        private void Chain(Beat beat)
        {
            if (ParentBar == null)
            {
                return;
            }

            // The first beat links back to the last beat of the matching voice in the previous
            // bar, but only if that bar has such a voice and that voice has beats.
            if (beat.Index == 0 &&
                beat.ParentVoice.ParentBar.PreviousBar != null &&
                Index <= ParentBar.PreviousBar.Voices.Count - 1)
            {
                // 无法根据Voice ID找到前一个对应小节的Voice是哪一个
                // 说不定静默的Voice是没有的，导致对应不断开
                // 暂时使用Voice Index解决该问题
                var preVoice = ParentBar.PreviousBar.Voices[Index];

                if (preVoice.Beats.Count > 0)
                {
                    beat.PreviousBeat = preVoice.Beats[preVoice.Beats.Count - 1];
                    beat.PreviousBeat.NextBeat = beat;
                }
            }

            // Inner beats link to the next list entry; this relies on Index matching position,
            // which Finish sets just before the call.
            if (beat.Index < Beats.Count - 1)
            {
                beat.NextBeat = Beats[beat.Index + 1];
                beat.NextBeat.PreviousBeat = beat;
            }
            else if (beat.Index == beat.ParentVoice.Beats.Count - 1 &&
                     beat.ParentVoice.ParentBar.NextBar != null)
            {
                // When the next bar has fewer voices, the last beat's forward link is left as it
                // was.
                if (Index > ParentBar.NextBar.Voices.Count - 1)
                {
                    return;
                }

                var nextVoice = ParentBar.NextBar.Voices[Index];

                if (nextVoice.Beats.Count > 0)
                {
                    beat.NextBeat = nextVoice.Beats[0];
                    beat.NextBeat.PreviousBeat = beat;
                }
                else
                {
                    // An empty matching voice in the next bar clears the forward link.
                    beat.NextBeat = null;
                }
            }
            else if (beat.Index == beat.ParentVoice.Beats.Count - 1 &&
                     beat.ParentVoice.ParentBar.NextBar == null)
            {
                beat.NextBeat = null;
            }
        }

        /// <summary>
        /// For each beat, this clears the legato flags and the tie flags on the partner notes of
        /// every tied note still in the voice, then empties that beat's notes. Beats emptied
        /// earlier in the loop add no notes to later scans.
        /// </summary>
        public void ClearNotesTie()
        {
            foreach (var beat in Beats)
            {
                beat.IsLegatoOrigin = false;
                beat.IsLegatoDestination = false;

                var tempList = Beats.SelectMany(b => b.Notes).Where(note => note.IsTieStop || note.IsTieStart);

                foreach (var note in tempList)
                {
                    if (note.TieEndNote != null)
                    {
                        note.TieEndNote.IsTieStop = false;
                    }

                    if (note.TieStartNote != null)
                    {
                        note.TieStartNote.IsTieStart = false;
                    }
                }

                beat.Notes.Clear();
            }
        }
    }
}
