/*
 * Static logging helpers over Unity's Debug that format messages with a custom formatter and keep
 * Unity's logging calls from throwing to the caller. Log, LogWarning and LogError are compiled out
 * at call sites unless DEBUG or ENABLE_LOGS is defined, while LogWithTrace and LogTrace always
 * run.
 */
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace eltero.core
{
    public static class GameDebug
    {
        private class FormatProvider : System.IFormatProvider, System.ICustomFormatter
        {
            /// <summary>
            /// Returning itself for every type makes string.Format send each argument through
            /// Format below.
            /// </summary>
            public object GetFormat(System.Type formatType)
            {
                return this;
            }

            /// <summary>
            /// The format specifier is not used, so "{0:F2}" prints the same as "{0}". A null
            /// argument prints the text null, and an ICollection such as a List&lt;int&gt; holding
            /// 1 and 2 is written as JSON, [1,2].
            /// </summary>
            public string Format(string format, object arg, System.IFormatProvider formatProvider)
            {
                var output = string.Empty;

                if (arg != null)
                {
                    output = arg.ToString();
                    if (arg is ICollection)
                    {
                        output = JsonConvert.SerializeObject(arg) ?? output;
                    }
                }
                else
                {
                    output = "null";
                }

                return output;
            }
        }

        private static FormatProvider _provider = new FormatProvider();

        public static string Format(object message, params object[] args)
        {
            // Without arguments the message is not passed to string.Format, so braces in it print
            // as they are; with arguments, unmatched braces throw FormatException.
            if (args.Length == 0)
            {
                return message.ToString();
            }
            else
            {
                return string.Format(_provider, message.ToString(), args);
            }
        }
     
        public static void LogIf(bool condition, object message, params object[] args)
        {
            if (condition)
            {
                Log(message, args);
            }
        }

        [Conditional("DEBUG"), Conditional("ENABLE_LOGS")]
        public static void Log(object message, params object[] args)
        {
            try
            {
                Debug.Log(Format(message, args));
            }
            catch
            {
            }
        }

        public static void LogWithTrace(object message, params object[] args)
        {
            var trace = new StackTrace().ToString();
            // Formatting happens outside the try here, so a format error reaches the caller.
            var current = Format(message, args);
            var content = $"{current}\nStackTrace: {trace}";
            try
            {
                Debug.Log(content);
            }
            catch
            {
            }
        }

        [Conditional("DEBUG"), Conditional("ENABLE_LOGS")]
        public static void LogWarning(object message, params object[] args)
        {
            try
            {
                Debug.LogWarning(Format(message, args));
            }
            catch
            {
            }
        }

        [Conditional("DEBUG"), Conditional("ENABLE_LOGS")]
        public static void LogError(object message, params object[] args)
        {
            try
            {
                Debug.LogError(Format(message, args));
            }
            catch
            {
            }
        }

        public static void LogTrace()
        {
            try
            {
                var trace = new StackTrace().ToString();
                Debug.LogError(trace);
            }
            catch
            {
            }
        }
    }
}
