// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): the enums of the Notes COM API,
// with the numeric values of the real type library.
#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    public enum EMBED_TYPE
    {
        EMBED_OBJECTLINK = 1452,
        EMBED_OBJECT = 1453,
        EMBED_ATTACHMENT = 1454,
    }

    public enum IT_TYPE
    {
        UNKNOWN = 0,
        RICHTEXT = 1,
        NOTEREFS = 4,
        MIME_PART = 25,
        NUMBERS = 768,
        DATETIMES = 1024,
        NAMES = 1074,
        READERS = 1075,
        AUTHORS = 1076,
        ATTACHMENT = 1084,
        EMBEDDEDOBJECT = 1090,
        TEXT = 1280,
    }

    public enum DXLIMPORTOPTION
    {
        DXLIMPORTOPTION_IGNORE = 1,
        DXLIMPORTOPTION_CREATE = 2,
        DXLIMPORTOPTION_IGNORE_ELSE_CREATE = 3,
        DXLIMPORTOPTION_REPLACE_ELSE_IGNORE = 5,
        DXLIMPORTOPTION_REPLACE_ELSE_CREATE = 6,
        DXLIMPORTOPTION_UPDATE_ELSE_IGNORE = 9,
        DXLIMPORTOPTION_UPDATE_ELSE_CREATE = 10,
    }

    public enum DBSIGN_TYPES
    {
        DBSIGN_DOC_DATA = 1,
        DBSIGN_DOC_FORM = 4,
        DBSIGN_DOC_VIEW = 8,
        DBSIGN_DOC_AGENT = 512,
        DBSIGN_DOC_ALL = 32767,
    }

    public enum MIME_ENCODING
    {
        ENC_NONE = 1725,
        ENC_QUOTED_PRINTABLE = 1726,
        ENC_BASE64 = 1727,
        ENC_IDENTITY_7BIT = 1728,
        ENC_IDENTITY_8BIT = 1729,
        ENC_IDENTITY_BINARY = 1730,
        ENC_EXTENSION = 1731,
    }

    public enum EOL_TYPE
    {
        EOL_CRLF = 0,
        EOL_LF = 1,
        EOL_CR = 2,
        EOL_PLATFORM = 3,
        EOL_ASIS = 4,
        EOL_NONE = 5,
    }
}
