/*
 * Counting semaphore for async code. WaitAsync takes a free slot at once or queues a
 * TaskCompletionSource. Release completes the oldest queued waiter or, if none is queued, adds a
 * slot back, all under a lock on the queue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sollaza.Util
{
    public class AsyncSemaphore
    {
        private readonly static Task _completed = Task.FromResult(true);
        private readonly Queue<TaskCompletionSource<bool>> _waiters = new Queue<TaskCompletionSource<bool>>();
        private int _currentCount;

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0)
            {
                throw new ArgumentOutOfRangeException("initialCount");
            }
            _currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (_waiters)
            {
                if (_currentCount > 0)
                {
                    _currentCount--;
                    // One shared, already completed task serves every immediate grant.
                    return _completed;
                }
                else
                {
                    var waiter = new TaskCompletionSource<bool>();
                    _waiters.Enqueue(waiter);
                    return waiter.Task;
                }
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (_waiters)
            {
                // A released slot passes straight to a waiter, so the count stays zero while
                // anyone is queued.
                if (_waiters.Count > 0)
                    toRelease = _waiters.Dequeue();
                else
                    _currentCount++;
            }
            // Completion happens after the lock is left, so continuations that run inline do not
            // run while it is held.
            if (toRelease != null)
                toRelease.SetResult(true);
        }
    }
}
