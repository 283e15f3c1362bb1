/*
 * Carries the outcome of a recording to event handlers: the recorded WAV file name and a success
 * flag that defaults to true.
 */
using System;

namespace Music.Audio2.Controls
{
    public class RecordingEventArgs : EventArgs
    {
        public RecordingEventArgs(string recordedWavFileName, bool success = true)
        {
            this.RecordedWavFileName = recordedWavFileName;
            this.Success = success;
        }

        public string RecordedWavFileName { get; }

        public bool Success { get; }
    }
}
