using System;

namespace Music.Exceptions
{
    /// <summary>
    /// An exception with a messag friendly for the tool tip or thread block
    /// </summary>
    public class FriendlyMessageException : ApplicationException
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public string LogMessage { get; set; }

        public FriendlyMessageException()
        {
        }

        /// <summary>
        /// message becomes Message, the text shown to users; logMessage keeps the more detailed
        /// text meant for logging.
        /// </summary>
        public FriendlyMessageException(string message, string logMessage) : base(message)
        {
            LogMessage = logMessage;
        }

        /// <summary>
        /// This constructor, the parameterless one and the message-plus-inner one leave LogMessage
        /// null.
        /// </summary>
        public FriendlyMessageException(string message) : base(message)
        {
        }

        public FriendlyMessageException(string message, string logMessage, Exception innerException) : base(message, innerException)
        {
            LogMessage = logMessage;
        }
        public FriendlyMessageException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
