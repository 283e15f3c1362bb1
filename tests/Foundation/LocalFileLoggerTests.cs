/*
 * Writes 1000 error entries to LocalFileLogger from eight threads at once, then checks that the
 * single log file holds each entry exactly once and unbroken.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Music.Logger2;
using Xunit;

namespace Tests.Foundation
{
    public class LocalFileLoggerTests
    {
        [Fact]
        public async Task ConcurrentEntriesAreAllWrittenWhole()
        {
            var dir = Path.Combine(Path.GetTempPath(), "log-tests-" + Guid.NewGuid().ToString("N"));
            var logger = new LocalFileLogger { LogDirectory = dir };
            try
            {
                // Eight writers on their own threads, 125 entries each, all into today's file.
                var written = await Task.WhenAll(Enumerable.Range(0, 8).Select(t => Task.Factory.StartNew(
                    () => Enumerable.Range(t * 125, 125).All(i => logger.TryAddErrorLog("type", "title", "content" + i, "MimeNo", i)),
                    TaskCreationOptions.LongRunning)));
                // Every one of the 1000 calls must have reported success.
                Assert.All(written, Assert.True);

                var n = Environment.NewLine;
                var expected = Enumerable.Range(0, 1000)
                    .Select(i => $"threadId:{i}{n}sourceSystem:MimeNo{n}type:type{n}title:title{n}content:content{i}{n}");
                // Splitting on the separator line recovers the entries; both sides are sorted
                // ordinally because the threads finish in any order, so equal sequences mean no
                // entry was lost, repeated or mixed with another.
                var entries = File.ReadAllText(Directory.GetFiles(dir).Single())
                    .Split("===========================" + n, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(expected.OrderBy(e => e, StringComparer.Ordinal), entries.OrderBy(e => e, StringComparer.Ordinal));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
