/*
 * No explicit values are given, so members number 0 to 4 in declaration order.
 */
using System;
using System.Threading.Tasks;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    public enum AnswerSource
    {
        Exercise,
        Task,
        ChapterTest,
        MiddleTermTest,
        FinalTeamTest
    }
}
