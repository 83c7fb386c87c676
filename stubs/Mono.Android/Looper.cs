// Stand-in for Android's main thread: a queue of work and timers that runs while the device
// pumps it, and is the SynchronizationContext of the code it runs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : SynchronizationContext
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<(DateTime Due, Action Action)> timers = new List<(DateTime, Action)>();
        private int operations;
        private Thread thread;

        public static Looper MainLooper { get; private set; } = new Looper();

        /// <summary>Starts a new main thread (one per device start).</summary>
        public static void Prepare() => MainLooper = new Looper();

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>The async void handlers still running.</summary>
        public int OperationsInFlight => Volatile.Read(ref operations);

        public void Post(Action action)
        {
            lock (queue)
                queue.Enqueue(action);
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (queue)
                timers.Add((DateTime.UtcNow + delay, action));
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>The time until the next timer is due, or null when none is set.</summary>
        public TimeSpan? NextTimer()
        {
            lock (queue)
            {
                if (timers.Count == 0)
                    return null;
                var next = DateTime.MaxValue;
                foreach (var timer in timers)
                    next = timer.Due < next ? timer.Due : next;
                return next - DateTime.UtcNow;
            }
        }

        public bool HasWork
        {
            get { lock (queue) return queue.Count > 0; }
        }

        /// <summary>Runs what is queued and the timers that are due, on the calling thread, which becomes the main thread.</summary>
        public void RunPending()
        {
            thread = Thread.CurrentThread;
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                while (true)
                {
                    Action action = null;
                    lock (queue)
                    {
                        var now = DateTime.UtcNow;
                        var due = timers.FindIndex(t => t.Due <= now);
                        if (due >= 0)
                        {
                            queue.Enqueue(timers[due].Action);
                            timers.RemoveAt(due);
                        }
                        if (queue.Count > 0)
                            action = queue.Dequeue();
                    }
                    if (action == null)
                        return;
                    action();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
