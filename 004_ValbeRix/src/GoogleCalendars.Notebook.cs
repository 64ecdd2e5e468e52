using System;
using log4net;

namespace ValbeRix
{
    public partial class GoogleCalendars
    {
        private static readonly ILog _logRequests = LogManager.GetLogger("GoogleCalendars.Requests");

        /// <summary>
        /// Notes a failed attempt of a request that the caller repeats: logs it with the attempt
        /// number (format takes it as {0}, counted from 1) and keeps the error as the one to throw
        /// when every attempt fails (the error itself, not the task's wrapper).
        /// </summary>
        internal static void ProcessException(Exception ex, string format, int attempt, ref Exception lastEx)
        {
            var aggregate = ex as AggregateException;
            if (aggregate != null && aggregate.InnerExceptions.Count == 1)
                ex = aggregate.InnerException;
            lastEx = ex;
            _logRequests.WarnFormat(format, attempt + 1);
            _logRequests.Warn(StringUtils.GetExceptionMessage(ex));
        }
    }
}
