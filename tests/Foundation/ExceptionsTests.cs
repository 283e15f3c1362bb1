/*
 * Checks that ExceptionHandler.Default passes an exception to whatever HandleAction holds and
 * returns that action's answer, or false when none is set. Also checks that
 * FriendlyMessageException keeps the text shown to users apart from the text meant for the log.
 */
using System;
using System.Threading.Tasks;
using Music.Exceptions;
using Xunit;

namespace Tests.Foundation
{
    public class ExceptionsTests
    {
        [Fact]
        public async Task HandleException_HandsTheExceptionToTheShellsActionAndReturnsItsAnswer()
        {
            Exception seen = null;
            // Default is shared by every test, so the finally block clears the action again even
            // if an assertion fails.
            ExceptionHandler.Default.HandleAction = e => { seen = e; return Task.FromResult(true); };
            var thrown = new InvalidOperationException("x");
            try
            {
                Assert.True(await ExceptionHandler.Default.HandleException(thrown));
                Assert.Same(thrown, seen);
                ExceptionHandler.Default.HandleAction = null;
                Assert.False(await ExceptionHandler.Default.HandleException(thrown));
            }
            finally
            {
                ExceptionHandler.Default.HandleAction = null;
            }
        }

        [Fact]
        public void FriendlyMessageException_KeepsUserAndLogMessagesApart()
        {
            var e = new FriendlyMessageException("用户名或密码错误", "login failed for u1");
            Assert.Equal("用户名或密码错误", e.Message);
            Assert.Equal("login failed for u1", e.LogMessage);
            // The one-argument constructor leaves LogMessage null.
            Assert.Null(new FriendlyMessageException("only").LogMessage);
        }
    }
}
