/*
 * Declares the program's exception types, many with a fixed message. The licence ones form a tree:
 * catching LicenseException also catches activation and trial failures, and ActivationException
 * covers a bad key, a revoked key, a bad user and an expired period.
 */
using System;

namespace ValbeRix
{
    public class AldemexException : Exception
    {
        public AldemexException(string msg)
            : this(msg, null, null)
        {
        }

        public AldemexException(string msg, string helpUrl)
            : this(msg, helpUrl, null)
        {
        }

        /// <summary>
        /// Both shorter constructors end here with null for what they leave out, so HelpLink and
        /// InnerException may be null.
        /// </summary>
        public AldemexException(string msg, string helpUrl, Exception innerException)
            : base(msg, innerException)
        {
            HelpLink = helpUrl;
        }
    }

    /// <summary>
    /// Base of every licence and trial failure; the synchronizers let these through to the caller.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException()
        {
        }

        public LicenseException(string msg)
            : base(msg)
        {
        }
    }

    public class ActivationException : LicenseException
    {
    }

    public class BadKeyException : ActivationException
    {
    }

    public class KeyRevokedException : ActivationException
    {
    }

    public class BadUserException : ActivationException
    {
    }

    public class LicensePeriodExpiredException : ActivationException
    {
        /// <summary>
        /// The fixed text replaces any message, and ToString below returns only this text, leaving
        /// out the type name and stack trace.
        /// </summary>
        public override string Message
        {
            get { return "The licence period has expired."; }
        }

        public override string ToString()
        {
            return Message;
        }
    }

    public class TrialException : LicenseException
    {
        public override string Message
        {
            // Read from the Lang resources on each access, so TrialVoilationException shows the
            // same text.
            get { return Lang.F1_Main_Msg_TrialExpired; }
        }
    }

    public class TrialVoilationException : TrialException
    {
    }

    public class CancelException : Exception
    {
        public CancelException()
            : base("The synchronization was stopped.")
        {
        }
    }

    /// <summary>
    /// Carries a fixed message, unlike NoNetworkException and NotesDatabaseException, which take
    /// theirs from the caller.
    /// </summary>
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException()
            : base("The Google account refused the credentials.")
        {
        }
    }

    public class NoNetworkException : Exception
    {
        public NoNetworkException(string msg)
            : base(msg)
        {
        }
    }

    public class NotesDatabaseException : Exception
    {
        public NotesDatabaseException(string msg)
            : base(msg)
        {
        }
    }

    public class IndexLockedException : Exception
    {
        /// <summary>
        /// The text is taken from Lang once, when the exception is built.
        /// </summary>
        public IndexLockedException()
            : base(Lang.F1_Main_Msg_IndexIsLocked)
        {
        }
    }

    public class ProxyAuthException : Exception
    {
        public ProxyAuthException(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }
    }
}
