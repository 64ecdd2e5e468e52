/*
 * Wraps another exception as an AldemexException, reusing the inner exception's message.
 */
using System;

namespace ValbeRix.Utils.Exceptions
{
    internal class NotesIdFileLockedException : AldemexException
    {
        public NotesIdFileLockedException(Exception innerException)
            : base(innerException.Message, "", innerException)
        {
        }
    }
}
