/*
 * Forwards an exception to a replaceable asynchronous callback, reached through one shared default
 * instance, and reports whether that callback handled it.
 */
using System;
using System.Threading.Tasks;

namespace Music.Exceptions
{
    public class ExceptionHandler
    {
        #region "Static/Singelton"

        public static ExceptionHandler Default { get; } = new ExceptionHandler();
        #endregion

        #region "Properties"
        public Func<Exception, Task<bool>> HandleAction { get; set; }

        #endregion

        #region "Methods"
        public async Task<bool> HandleException(Exception exception)
        {
            var result = false;
            // With no callback assigned, the exception counts as unhandled and false is returned.
            if (HandleAction != null)
            {
                result = await HandleAction(exception);
            }
            return result;
        }
        #endregion
    }
}
