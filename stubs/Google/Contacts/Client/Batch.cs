// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: batch
// data carried by entries of a batch request and of its result.
namespace Google.GData.Client
{
    /// <summary>Batch operation of an entry. Default means "the feed's default" (insert).</summary>
    public enum GDataBatchOperationType
    {
        insert,
        update,
        delete,
        query,
        Default,
    }

    /// <summary>batch:id, batch:operation and, in a result, batch:status / batch:interrupted.</summary>
    public class GDataBatchEntryData
    {
        public GDataBatchEntryData()
        {
            Type = GDataBatchOperationType.Default;
        }

        public GDataBatchEntryData(GDataBatchOperationType type)
        {
            Type = type;
        }

        public GDataBatchEntryData(string id, GDataBatchOperationType type)
        {
            Id = id;
            Type = type;
        }

        /// <summary>The caller's id, echoed in the result entry.</summary>
        public string Id { get; set; }

        public GDataBatchOperationType Type { get; set; }

        /// <summary>Set in result entries: HTTP-like code and reason.</summary>
        public GDataBatchStatus Status { get; set; }

        /// <summary>Set when the server stopped processing the batch (never by this stand-in).</summary>
        public GDataBatchInterrupt Interrupt { get; set; }
    }

    public class GDataBatchStatus
    {
        /// <summary>200 ok, 201 created, 400, 403, 404 not found, 409 conflict, 412 etag mismatch…</summary>
        public int Code { get; set; }

        public string Reason { get; set; }
    }

    public class GDataBatchInterrupt
    {
        public string Reason { get; set; }
    }
}
