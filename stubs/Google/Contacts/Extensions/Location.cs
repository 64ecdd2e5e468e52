// Stand-in for the GData contacts client (Google.GData.Extensions.Location) and Google's contacts
// server. The program only names this namespace in `using` directives; nothing in it is called.
namespace Google.GData.Extensions.Location
{
    /// <summary>XML namespaces of the GeoRSS extensions.</summary>
    public static class GeoNametable
    {
        public const string NSGeoRss = "http://www.georss.org/georss";
        public const string NSGml = "http://www.opengis.net/gml";
        public const string NSW3CGeo = "http://www.w3.org/2003/01/geo/wgs84_pos#";
    }
}
