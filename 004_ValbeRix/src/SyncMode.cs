namespace ValbeRix
{
    /// <summary>
    /// Direction of a synchronisation and which side wins a conflict.
    /// </summary>
    public enum SyncMode
    {
        OneWayGoogleToLotus,
        OneWayGoogleToLotusIfOlder,
        OneWayLotusToGoogle,
        OneWayLotusToGoogleIfOlder,
        TwoWayGoogleToLotus,
        TwoWayLotusToGoogle,
        TwoWaySelectNewer,
    }
}
