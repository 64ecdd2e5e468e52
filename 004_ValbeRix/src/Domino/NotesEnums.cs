namespace ValbeRix.Domino
{
    /// <summary>
    /// Item types as the callers name them (mixed spellings: Authors, Names, Text next to RICHTEXT
    /// and MIME_PART). The values are the Notes item type constants, so the interop's IT_TYPE of
    /// either version converts by a cast.
    /// </summary>
    internal enum IT_TYPE
    {
        Unknown = 0,
        RICHTEXT = 1,
        NoteRefs = 4,
        MIME_PART = 25,
        Numbers = 768,
        DateTimes = 1024,
        Names = 1074,
        Readers = 1075,
        Authors = 1076,
        Attachment = 1084,
        EmbeddedObject = 1090,
        Text = 1280,
    }

    /// <summary>
    /// DXL import options, with the interop's names and values.
    /// </summary>
    internal enum DXLIMPORTOPTION
    {
        DXLIMPORTOPTION_IGNORE = 1,
        DXLIMPORTOPTION_CREATE = 2,
        DXLIMPORTOPTION_IGNORE_ELSE_CREATE = 3,
        DXLIMPORTOPTION_REPLACE_ELSE_IGNORE = 5,
        DXLIMPORTOPTION_REPLACE_ELSE_CREATE = 6,
        DXLIMPORTOPTION_UPDATE_ELSE_IGNORE = 9,
        DXLIMPORTOPTION_UPDATE_ELSE_CREATE = 10,
    }

    /// <summary>
    /// What NotesDatabase.Sign signs, with the interop's names and values.
    /// </summary>
    internal enum DBSIGN_TYPES
    {
        DBSIGN_DOC_DATA = 1,
        DBSIGN_DOC_FORM = 4,
        DBSIGN_DOC_VIEW = 8,
        DBSIGN_DOC_AGENT = 512,
        DBSIGN_DOC_ALL = 32767,
    }

    /// <summary>
    /// MIME content encodings, with the interop's names and values.
    /// </summary>
    internal enum MIME_ENCODING
    {
        ENC_NONE = 1725,
        ENC_QUOTED_PRINTABLE = 1726,
        ENC_BASE64 = 1727,
        ENC_IDENTITY_7BIT = 1728,
        ENC_IDENTITY_8BIT = 1729,
        ENC_IDENTITY_BINARY = 1730,
        ENC_EXTENSION = 1731,
    }

    /// <summary>
    /// Line ends written by NotesStream.WriteText, with the interop's names and values.
    /// </summary>
    internal enum EOL_TYPE
    {
        EOL_CRLF = 0,
        EOL_LF = 1,
        EOL_CR = 2,
        EOL_PLATFORM = 3,
        EOL_ASIS = 4,
        EOL_NONE = 5,
    }
}
