/*
 * Pairs a MidiPlayer with a list of track volumes and with per-track output switches keyed by
 * track index. GetIsTrackOutput reads a switch, and IsOutputAllTracks overrides every switch. The
 * two Responsible methods rebuild the switches from a score, one turning on only piano tracks and
 * the other the exact complement, so two instances set up with one method each split a score's
 * tracks between them.
 */
using System;
using System.Collections.Generic;

using Music.AudioBase;
using Music.Audio2.SoundPlay;
using Music.MusicXml.Model;

namespace Music.Audio2.Controls
{
    public class MidiPlayerRelatedDataSets
    {
        private readonly Dictionary<int, bool> _trackSwitches = new Dictionary<int, bool>();

        public MidiPlayerRelatedDataSets(MidiPlayer midiPlayer, bool isOutputAllTracks = false)
        {
            MidiPlayer = midiPlayer ?? throw new ArgumentNullException(nameof(midiPlayer));

            IsOutputAllTracks = isOutputAllTracks;
        }

        public MidiPlayer MidiPlayer { get; }

        public List<TrackVolume> TrackVolumes { get; set; }

        public bool IsOutputAllTracks { get; set; }

        public void SetIsTrackOutput(int trackId, bool value)
        {
            _trackSwitches[trackId] = value;
        }

        public bool GetIsTrackOutput(int trackId)
        {
            if (IsOutputAllTracks)
                return true;

            // A track with no switch, such as an index beyond the last rebuild, is not output.
            if (!_trackSwitches.TryGetValue(trackId, out bool o))
                return false;

            return o;
        }

        public void ResponsibleForPlayingPianoOnly(Score score)
        {
            // Clearing first lets Add succeed, since Add throws on a key already present; keys
            // then run from 0 to Tracks.Count - 1.
            _trackSwitches.Clear();
            for (int i = 0; i < score.Tracks.Count; i++)
                _trackSwitches.Add(i, score.Tracks[i].PlaybackInfo.IsPiano);
        }

        public void ResponsibleForPlayingAllInstrumentExceptPiano(Score score)
        {
            _trackSwitches.Clear();
            for (int i = 0; i < score.Tracks.Count; i++)
                _trackSwitches.Add(i, !score.Tracks[i].PlaybackInfo.IsPiano);
        }
    }
}
