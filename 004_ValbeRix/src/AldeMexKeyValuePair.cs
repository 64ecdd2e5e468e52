namespace ValbeRix
{
    /// <summary>
    /// A key/value pair that XmlSerializer can write and read (KeyValuePair cannot be
    /// deserialised, its properties are read-only). Used for the list-shaped settings.
    /// </summary>
    public class AldeMexKeyValuePair<TKey, TValue>
    {
        public AldeMexKeyValuePair()
        {
        }

        public AldeMexKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", Key, Value);
        }
    }
}
