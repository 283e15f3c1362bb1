/*
 * Mutable state shared between import steps, carrying values such as the current track group and
 * previous-beat details from one element to the next.
 */
using Music.MusicXml.Model;
using System.Collections.Generic;

namespace Music.MusicXml.Import
{
    class ImportTemporaryData
    {
        public TrackGroup CurTrackGroup;
        public int TrackFirstMeasureNumber = 0; //내보내기에서 구한 개념이며 마디 번호는 0부터 시작해야 한다.
        /// <summary>
        /// Readonly fixes only the reference; entries can still be added.
        /// </summary>
        public readonly Dictionary<string, int> StaffIdToVoiceIndexDic = new Dictionary<string, int>();
        public int MaxVoices = 0;
        public string StrCurrentChord = null;
        public int DivisionsPerQuarterNote = 0;

        public bool IsBeamContinue = false;
        public bool IsPreviousBeatWasPulled = false;
        public Beat PreviousBeat = null;
    }
}
