/*
 * UnauthorizedAccessException subtype for unsaved settings. Main catches it without showing
 * another message.
 */
using System;

namespace AldeMex
{
    class SettingsNotSavedException : UnauthorizedAccessException
    {
        public SettingsNotSavedException()
            : base()
        {
        }
    }
}
