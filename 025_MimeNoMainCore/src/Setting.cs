/*
 * Keeps process-wide feature settings as static members of an internal class, read directly by
 * views in this assembly such as LoginView. Most members are get-only with initializers, so they
 * are fixed for the whole run.
 */
using System.Collections.Generic;
using MimeNo.Utilities.Enum;

namespace MimeNo.MainCore
{
    internal static class Setting
    {
        // ReSharper disable once MemberCanBePrivate.Global
        public static string SpecialVersion { get; } = "";

        /// <summary>
        /// The property cannot be reassigned, but any caller can still change the List it returns,
        /// and every reader sees the change.
        /// </summary>
        public static List<TeachForm> AvailableTeachForm { get; } = new() { TeachForm.Auto, TeachForm.MultiMedia, TeachForm.Numbered, TeachForm.Staff };

        /// <summary>
        /// The only settable member; it stays null until some code assigns it.
        /// </summary>
        public static IReadOnlyCollection<string> MusicKnowledgeFileTypes { get; set; }

        public static bool MelodyCreatingCanBeat { get; } = true;

        public static bool MelodyCreatingCanChangeSpeed { get; } = true;

        public static bool MelodyCreatingCanSave { get; } = true;

        public static bool ListenMusicAppreciationCanPlayVideo { get; } = true;

        public static bool ListenAppreciationBySegmentsCanPlayVideo { get; } = true;

        public static bool RhythmCreatingCanChangeSpeed { get; } = true;

        public static bool RhythmCreatingCanBeat { get; } = true;

        public static bool ToneCreatingCanChangeSpeed { get; } = true;

        public static bool ToneCreatingCanSave { get; } = true;

        public static bool ToneCreatingCanChangeKeySig { get; } = true;

        public static bool ToneCreatingCanChangeInstrument { get; } = true;

        public static bool ToneCreatingCanUseWhiteboard { get; } = true;

        public static bool ToneCreatingCanDragNote { get; } = true;
    }
}
