using System;

namespace GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common
{
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class MyUserException : Exception
    {
        public MyUserException(string message)
            : base(message)
        {
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// A "label ...... value" line for the log, the label padded with dots to width.
        /// </summary>
        public static string PairValues(this string name, string value, int width)
        {
            return string.Format("{0} {1}", name.PadRight(width, '.'), value);
        }

        public static string GetExceptionString(Exception ex)
        {
            return ex.ExceptionToString();
        }

        /// <summary>
        /// The message, then each inner exception in turn behind a divider line.
        /// </summary>
        public static string ExceptionToString(this Exception ex)
        {
            string text = ex.Message + Environment.NewLine;
            if (ex.InnerException != null)
                text += "------------------------- Inner Exception: ----------------------------" + Environment.NewLine + ex.InnerException.ExceptionToString() + Environment.NewLine;
            return text;
        }
    }
}
