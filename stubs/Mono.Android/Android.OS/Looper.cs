// Stand-in for Android.OS.Looper (Mono.Android): the main thread's message queue, run by Loop() until Quit().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        static readonly Stopwatch Clock = Stopwatch.StartNew();
        readonly List<(long Due, Action Action)> queue = new List<(long, Action)>();
        Thread thread;
        bool quit;

        public bool IsCurrentThread => thread == Thread.CurrentThread;

        public static void PrepareMainLooper() => MainLooper.thread = Thread.CurrentThread;

        /// <summary>
        /// Always runs the main looper, whichever thread calls it, while Android's Loop runs the
        /// calling thread's own looper.
        /// </summary>
        public static void Loop()
        {
            var looper = MainLooper;
            while (true)
            {
                Action next;
                lock (looper.queue)
                {
                    while (looper.queue.Count == 0 || looper.queue[0].Due > Clock.ElapsedMilliseconds)
                    {
                        if (looper.quit) { looper.quit = false; return; }
                        Monitor.Wait(looper.queue, looper.queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, looper.queue[0].Due - Clock.ElapsedMilliseconds));
                    }
                    next = looper.queue[0].Action;
                    looper.queue.RemoveAt(0);
                }
                // An uncaught exception would end the app on a device; here it is printed and the loop goes on.
                try { next(); } catch (Exception e) { Console.Error.WriteLine("Unhandled exception on the main thread: " + e); }
            }
        }

        /// <summary>
        /// Unlike Android, the main looper may quit here, actions still queued stay for the next
        /// Loop, and Loop can run again.
        /// </summary>
        public void Quit()
        {
            lock (queue) { quit = true; Monitor.PulseAll(queue); }
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            long due = Clock.ElapsedMilliseconds + Math.Max(0, delayMillis);
            lock (queue)
            {
                int i = queue.FindLastIndex(m => m.Due <= due) + 1;
                queue.Insert(i, (due, action));
                Monitor.PulseAll(queue);
            }
        }
    }

    public class Handler
    {
        readonly Looper looper;

        public Handler(Looper looper) { this.looper = looper; }

        public bool Post(Action action) { looper.Enqueue(action, 0); return true; }

        public bool PostDelayed(Action action, long delayMillis) { looper.Enqueue(action, delayMillis); return true; }
    }
}
