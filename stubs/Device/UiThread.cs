// Device stand-in: the phone's one UI thread, with its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Device
{
    /// <summary>
    /// The phone's one UI thread: it runs BeginInvokeOnMainThread, timers and await continuations in order.
    /// </summary>
    sealed class UiThread : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly Thread thread;
        readonly Action<Exception> crashed;
        bool busy, stopped;
        long lastWork;

        public UiThread(Action<Exception> crashed)
        {
            this.crashed = crashed;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>Ends the thread once the work queued so far has run.</summary>
        public void Stop() => Enqueue(() => stopped = true);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Run(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        /// <summary>Waits until the UI thread has had nothing to do for quietMs, or maxMs have passed.</summary>
        public void Settle(int quietMs, int maxMs)
        {
            var end = Environment.TickCount64 + maxMs;
            lock (queue)
                while (Environment.TickCount64 < end && (busy || queue.Count > 0 || Environment.TickCount64 - lastWork < quietMs))
                    Monitor.Wait(queue, 20);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (!stopped)
            {
                Action action;
                lock (queue)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(queue);
                    action = queue.Dequeue();
                    busy = true;
                }
                try { action(); }
                catch (Exception e) { crashed(e); }
                lock (queue)
                {
                    busy = false;
                    lastWork = Environment.TickCount64;
                }
            }
        }
    }
}
