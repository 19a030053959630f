// Stands in for the Unity engine: Debug, writing to the console without the rich-text tags.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly Regex richText = new Regex("</?(color|b|i|size)(=[^>]*)?>");
        static readonly object gate = new object();

        static void Write(string prefix, object message)
        {
            lock (gate) Console.WriteLine(prefix + richText.Replace(message == null ? "Null" : message.ToString(), string.Empty));
        }

        public static void Log(object message) { Write(string.Empty, message); }
        /// <summary>
        /// The context is dropped here and in the overloads below, while Unity uses it to point at
        /// that object from the logged message.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
