/*
 * Bundles one log record: a list of message strings, an argument array, the scoring parameters and
 * the old-format result.
 */
using System.Collections.Generic;
using SightSingingInterface;

namespace SightSingingInterface;

public class LogItem
{
    public List<string> MessageList { get; } = [];

    public string[] Args { get; set; }

    public ScoreParameters ScoreParameters { get; set; }

    public ScoreResultOldVersion ScoreResultOldVersion { get; set; }
}
