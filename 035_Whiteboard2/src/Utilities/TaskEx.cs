/*
 * Returns a task that completes after the given milliseconds, using a one-shot System.Timers.Timer
 * whose Elapsed handler sets the result.
 */
using System.Threading.Tasks;
using System.Timers;

namespace Whiteboard2.Utilities;

public class TaskEx
{
    public static Task Delay(int milliseconds)
    {
        var tcs = new TaskCompletionSource<bool>();
        var timer = new System.Timers.Timer();
        timer.Elapsed += (obj, args) => { tcs.TrySetResult(true); };
        timer.Interval = milliseconds;
        timer.AutoReset = false;
        timer.Start();
        return tcs.Task;
    }
}
