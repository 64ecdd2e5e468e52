/*
 * Forwards each log4net event to subscribers of MessageLoggedEvent, passing the Layout-rendered
 * text when a Layout is set, otherwise the event's own rendered message. The static Instance lets
 * other code subscribe without holding a reference to the appender that log4net created.
 */
using log4net.Appender;
using log4net.Core;

namespace AldeMex
{
    public class FireEventAppender : AppenderSkeleton
    {
        private static FireEventAppender m_instance;
        public event MessageLoggedEventHandler MessageLoggedEvent;

        #region Constructor
        public static FireEventAppender Instance
        {
            get { return m_instance; }
        }

        private FixFlags m_fixFlags = FixFlags.All;

        public FireEventAppender()
        {
            // Each new appender replaces the static instance, so Instance returns the most
            // recently constructed one, or null before any exists.
            m_instance = this;
        }

        public virtual FixFlags Fix
        {
            get { return m_fixFlags; }
            set { m_fixFlags = value; }
        }
        #endregion

        protected override void Append( LoggingEvent loggingEvent )
        {
            // Fixing freezes the event's volatile data now, so handlers that keep the event still
            // see values from logging time.
            loggingEvent.Fix = this.Fix;
            // Avoid a possible race condition

            MessageLoggedEventHandler handler = MessageLoggedEvent;
            // With no subscribers, the event is dropped.
            if( handler != null )
            {
                // log message renderer specified?
                if( Layout != null )
                    handler( this, new MessageLoggedEventArgs( loggingEvent, RenderLoggingEvent( loggingEvent ) ) );
                else
                    handler( this, new MessageLoggedEventArgs( loggingEvent, loggingEvent.RenderedMessage ) );
            }
        }
    }
}
