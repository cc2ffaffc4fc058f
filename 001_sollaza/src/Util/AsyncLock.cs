/*
 * Serializes async callers. LockAsync waits on a one-slot AsyncSemaphore and yields a Releaser,
 * and disposing the Releaser frees the slot, so the lock is held for the span of a using block. An
 * uncontended call reuses one cached completed task.
 */
using System;
using System.Threading.Tasks;

namespace sollaza.Util
{
    public class AsyncLock
    {
        public struct Releaser : IDisposable
        {
            private readonly AsyncLock _toRelease;

            internal Releaser(AsyncLock toRelease) { _toRelease = toRelease; }

            public void Dispose()
            {
                // A default Releaser has no owner, so disposing it releases nothing.
                if (_toRelease != null)
                    _toRelease._semaphore.Release();
            }
        }
        private readonly AsyncSemaphore _semaphore;
        private readonly Task<Releaser> _releaser;

        public AsyncLock()
        {
            _semaphore = new AsyncSemaphore(1);
            _releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = _semaphore.WaitAsync();
            // Otherwise the Releaser is built once the queued wait is granted.
            return wait.IsCompleted ?
                _releaser :
                wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, System.Threading.CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }
}
