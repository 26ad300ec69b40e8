// Part of the Unity engine stand-in: Debug logging to the console, thread-safe, with the recent lines kept for tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public const int MaxLines = 5000;
        static readonly object s_Lock = new object();
        static readonly List<string> s_Lines = new List<string>();

        // false: keep lines in Debug.Lines but do not print them
        public static bool Echo = true;

        // copy of the recent log lines, as printed ("Error: ...", "Warning: ...", or the plain message)
        public static List<string> Lines { get { lock (s_Lock) return new List<string>(s_Lines); } }

        public static List<string> Errors
        {
            get { lock (s_Lock) return s_Lines.FindAll(l => l.StartsWith("Error: ", StringComparison.Ordinal)); }
        }

        public static void ClearLines() { lock (s_Lock) s_Lines.Clear(); }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Error: ", e);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message, Object context) => LogError(message);

        static void Write(string prefix, object message)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            lock (s_Lock)
            {
                s_Lines.Add(text);
                if (s_Lines.Count > MaxLines) s_Lines.RemoveRange(0, s_Lines.Count - MaxLines);
                if (Echo) Console.Out.WriteLine(text);
            }
        }
    }
}
