using System;

namespace PelvatraCommon
{
    /// <summary>
    /// An error caused by the user's input or environment. Its message is shown as it stands,
    /// without type name or stack trace.
    /// </summary>
    public class MyUserException : Exception
    {
        public MyUserException(string message)
            : base(message)
        {
        }

        public MyUserException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }
    }
}
