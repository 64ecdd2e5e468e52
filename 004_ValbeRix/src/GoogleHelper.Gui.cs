namespace ValbeRix
{
    public static partial class GoogleHelper
    {
        /// <summary>
        /// The account e-mail a typed Google user name stands for (trimmed, lower case), as
        /// Settings.GoogleAccount gives it for the stored one.
        /// </summary>
        public static string GetGoogleAccount(string googleUser)
        {
            return (googleUser ?? "").Trim().ToLowerInvariant();
        }
    }
}
