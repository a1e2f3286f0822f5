/*
 * Awaitable mutual-exclusion lock: LockAsync waits on a one-slot semaphore and yields a disposable
 * whose Dispose frees that slot, meant for using blocks around critical sections.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrameVia.Helpers
{
    public sealed class AsyncLock
    {
        readonly Task<IDisposable> _releaser;
        readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public AsyncLock()
        {
            _releaser = Task.FromResult((IDisposable)new Releaser(this));
        }

        public Task<IDisposable> LockAsync()
        {
            var wait = _semaphore.WaitAsync();
            // An uncontended wait returns the cached completed task; otherwise a continuation
            // hands back the same releaser when the wait finishes.
            return wait.IsCompleted ?
                _releaser :
                wait.ContinueWith((_, state) => (IDisposable)state,
                    _releaser.Result, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        sealed class Releaser : IDisposable
        {
            readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose() { m_toRelease._semaphore.Release(); }
        }
    }
}
