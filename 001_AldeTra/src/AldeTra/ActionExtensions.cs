/*
 * Null-tolerant delegate calls and one-shot delayed calls. The SafeInvoke overloads call the
 * delegate only when it is not null, so a caller can raise an Action field that has no subscribers
 * without checking it first. InvokeLater starts a System.Timers timer that runs the action once
 * after the delay and then disposes the timer.
 */
using System;
using System.Timers;

namespace AldeTra
{
    public static class ActionExtensions
    {
        /// <summary>
        /// With no subscribers the call does nothing, but the caller has still evaluated the
        /// arguments.
        /// </summary>
        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 args1, T2 args2)
        {
            if (action != null)
                action(args1, args2);
        }

        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 args1, T2 args2, T3 args3)
        {
            if (action != null)
                action(args1, args2, args3);
        }

        public static void SafeInvoke<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 args1, T2 args2, T3 args3, T4 args4)
        {
            if (action != null)
                action(args1, args2, args3, args4);
        }

        public static void SafeInvoke<T>(this Action<T> action, T args)
        {
            if (action != null)
                action(args);
        }

        public static void SafeInvoke(this Action action)
        {
            if (action != null)
                action();
        }

        /// <summary>
        /// System.Timers runs the action on a thread-pool thread, not Unity's main thread, so the
        /// action must not touch Unity objects. delay is in milliseconds. The timer fires once.
        /// </summary>
        public static void InvokeLater(this Action action, int delay)
        {
            Timer timer = new Timer(delay);
            // With AutoReset false, Elapsed fires once; with true, the action would repeat every
            // delay milliseconds.
            timer.AutoReset = false;
            timer.Elapsed += (sender, e) =>
            {
                action();
                timer.Dispose();
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Uses the same one-shot timer as above. args is captured when InvokeLater is called and
        /// passed to action when the timer fires.
        /// </summary>
        public static void InvokeLater<T>(this Action<T> action, int delay, T args)
        {
            Timer timer = new Timer(delay);
            timer.AutoReset = false;
            timer.Elapsed += (sender, e) =>
            {
                action(args);
                timer.Dispose();
            };
            timer.Enabled = true;
        }
    }
}
