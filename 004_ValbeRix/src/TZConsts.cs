namespace ValbeRix
{
    /// <summary>
    /// Time-zone names the synchronizers pass to TimeZoneHelper.
    /// </summary>
    public static class TZConsts
    {
        /// <summary>The zone Google's times are kept in (GMT).</summary>
        public const string GtmTimeZone = "GMT Standard Time";
    }
}
