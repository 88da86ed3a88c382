/*
 * Lets code await a UnityWebRequestAsyncOperation. GetAwaiter wraps the operation, and the awaiter
 * resumes the stored continuation when the operation's completed event fires. The await yields no
 * value; results are read from the request itself.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;
using UnityEngine;

namespace Zensator
{
    public class UnityWebRequestAwaiter : INotifyCompletion
    {
        private UnityWebRequestAsyncOperation asyncOp;
        private Action continuation;

        public UnityWebRequestAwaiter(UnityWebRequestAsyncOperation asyncOp)
        {
            this.asyncOp = asyncOp;
            asyncOp.completed += OnRequestCompleted;
        }

        /// <summary>
        /// When the operation is already done, the await proceeds without OnCompleted being called.
        /// </summary>
        public bool IsCompleted { get { return asyncOp.isDone; } }
        public void GetResult() { }

        public void OnCompleted(Action continuation)
        {
            this.continuation = continuation;
        }

        private void OnRequestCompleted(AsyncOperation obj)
        {
            continuation?.Invoke();
        }
    }

    public static class ExtensionMethods
    {
        public static UnityWebRequestAwaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOp)
        {
            return new UnityWebRequestAwaiter(asyncOp);
        }
    }
}
