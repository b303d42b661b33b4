/*
 * Writes trace lines to the console, each prefixed with the calling Type.Method. It finds that
 * name by walking the stack past Tracer's own frames. It also times a method from LogEntrace to
 * LogExit through a static map keyed by that name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace JiJi.Utilities
{
    public static class Tracer
    {
        private static Dictionary<string, DateTime> entryTimes = new Dictionary<string, DateTime>();

        private static string CallerName()
        {
            foreach (var frame in new StackTrace().GetFrames())
            {
                var method = frame.GetMethod();
                if (method.DeclaringType != typeof(Tracer))
                    return method.DeclaringType.Name + "." + method.Name;
            }
            return string.Empty;
        }

        public static void LogEntrace(params object[] args)
        {
            var caller = CallerName();
            // Nested or recursive calls of the same method overwrite the start time, so LogExit
            // measures from the latest entry and shows zero if there was none.
            entryTimes[caller] = DateTime.Now;
            Console.WriteLine(caller + " entered (" + string.Join(", ", args) + ")");
        }

        public static void Log(string format, params object[] args)
        {
            // string.Format rules apply, so literal braces in format must be doubled.
            Console.WriteLine(CallerName() + ": " + string.Format(format, args));
        }

        public static void LogExit(string message = "")
        {
            var caller = CallerName();
            var elapsed = TimeSpan.Zero;
            if (entryTimes.ContainsKey(caller))
                elapsed = DateTime.Now - entryTimes[caller];
            Console.WriteLine(caller + " exited: " + message + " " + elapsed);
        }
    }
}
