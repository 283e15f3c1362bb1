/*
 * Thin playback facade: it holds a PlayUnit, a PlayNotesHandler and a MidiComponent, and each
 * method passes its arguments on unchanged, with pausing sent to the PlayNotesHandler and every
 * other call to the PlayUnit.
 */
using Music.ImageScore;
using Music.ImageScore.Commands;
using Music.Audio2.Midi;
using Music.Common;
using Music.Common.Utils;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using Bar = Music.MusicXml.Model.Bar;
using BaseExtensions;
using Music.Logger2;

namespace Music.ImageScore.Drawing
{
    public class ScorePlayer
    {
        /// <summary>
        /// Takes the play unit and its notes handler from a PlayUnitControl, then chains to the
        /// main constructor.
        /// </summary>
        public ScorePlayer(PlayUnitControl playUnitControl, MidiComponent midiComponent) : this(playUnitControl.PlayUnit, playUnitControl.PlayNotesHandler, midiComponent)
        {

        }

        /// <summary>
        /// The three collaborators are get-only afterwards, so a player stays bound to one
        /// PlayUnit.
        /// </summary>
        public ScorePlayer(PlayUnit playUnit, PlayNotesHandler playNotesHandler, MidiComponent midiComponent)
        {
            PlayUnit = playUnit;
            PlayNotesHandler = playNotesHandler;
            MidiComponent = midiComponent;
        }


        public PlayNotesHandler PlayNotesHandler { get; }
        public PlayUnit PlayUnit { get; }
        public MidiComponent MidiComponent { get; }

        public void Play(TimeSpan? startTimeSpan, TimeSpan? endTimeSpan)
        {
            PlayUnit.Play(startTimeSpan,endTimeSpan);
        }

        /// <summary>
        /// Start and end are given as bars here, unlike Play, which takes optional time spans.
        /// </summary>
        public void PlayInterValAndSpeed(Bar startBar, Bar endBar, TimeSpan intervalTimeSpan, TimeSpan intervalLeaferTimeSpan, Double speed)
        {
            PlayUnit.PlayInterValAndSpeed(startBar,endBar,intervalTimeSpan,intervalLeaferTimeSpan,speed);
        }

        public void PlayBandAccompany(PlayUnit bandPlayUnit, Bar startBar, Bar endBar)
        {
            PlayUnit.PlayBandAccompany(bandPlayUnit,startBar,endBar);
        }

        public void PlaySpeedAndFastestPlay(PlayUnit bandPlayUnit, Bar startBar, Bar endBar, Double step, TimeSpan? maxSpeedTimeSpan)
        {
            PlayUnit.PlaySpeedAndFastestPlay(bandPlayUnit,startBar,endBar,step,maxSpeedTimeSpan);
        }

        public void PlayStepList(List<double>ordinateValueList, List<double> verticalCoordinateValueList)
        {
            PlayUnit.PlayStepList(ordinateValueList,verticalCoordinateValueList);
        }

        public void PauseByDatetime()
        {
            PlayNotesHandler.PauseByDatetime();
        }

        public void StopByScore()
        {
            PlayUnit.StopByScore();
        }
    }
}
