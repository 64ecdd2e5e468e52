/*
 * Read-only pair of the original log4net LoggingEvent and the message text the appender chose for
 * it, either the Layout output or the rendered message.
 */
using System;
using log4net.Core;

namespace AldeMex
{
    public class MessageLoggedEventArgs : EventArgs
    {
        private LoggingEvent m_loggingEvent;
        private string m_message;

        public MessageLoggedEventArgs( LoggingEvent loggingEvent, string message )
        {
            m_loggingEvent = loggingEvent;
            m_message = message;
        }

        public LoggingEvent LoggingEvent
        {
            get { return m_loggingEvent; }
        }

        public string Message
        {
            get { return m_message; }
        }
    }
}
