// Stand-in for the async-await helper plug-in the game uses without holding: `await new WaitForUpdate()` (one
// frame), `await` on a WaitForSecondsRealtime, and Task.WrapErrors(). Continuations run on the engine's frame loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public class WaitForUpdate { }

public static class IEnumeratorAwaitExtensions
{
    public class YieldAwaiter : INotifyCompletion
    {
        private readonly object _instruction;
        internal YieldAwaiter(object instruction) { _instruction = instruction; }
        public bool IsCompleted => false;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => Engine.WaitThen(_instruction, continuation);
    }

    public static YieldAwaiter GetAwaiter(this WaitForUpdate instruction) => new YieldAwaiter(null);
    public static YieldAwaiter GetAwaiter(this WaitForSecondsRealtime instruction) => new YieldAwaiter(instruction);
}

public static class TaskExtensions
{
    /// <summary>Logs the exception of a task that nobody awaits.</summary>
    public static async Task WrapErrors(this Task task)
    {
        try { await task; }
        catch (Exception e) { Debug.LogException(e); }
    }
}
