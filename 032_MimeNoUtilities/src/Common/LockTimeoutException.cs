/*
 * Exception with a fixed timeout message; its only constructor takes no arguments.
 */
using System;

namespace MimeNo.Utilities.Common
{
    public class LockTimeoutException : ApplicationException
    {
        public LockTimeoutException()
            : base("Timeout waiting for lock")
        {
        }
    }
}
