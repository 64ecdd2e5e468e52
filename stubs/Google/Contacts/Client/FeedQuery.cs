// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: the
// feed query. Its Uri carries the parameters (updated-min, max-results, start-index, q) that the
// in-process server reads back from the URI, as Google's server did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        private string _baseUri;

        public FeedQuery()
        {
        }

        public FeedQuery(string baseUri)
        {
            _baseUri = baseUri;
        }

        /// <summary>Full-text query (q).</summary>
        public string Query { get; set; }

        /// <summary>updated-min: only entries changed at or after this time. MinValue = no limit.
        /// A Local time is converted to UTC; Utc and Unspecified are taken as UTC.</summary>
        public DateTime StartDate { get; set; }

        /// <summary>Sent as If-Modified-Since (not part of the URI). MinValue = not sent.</summary>
        public DateTime ModifiedSince { get; set; }

        /// <summary>max-results. 0 = server default (25), or the request's PageSize.</summary>
        public int NumberToRetrieve { get; set; }

        /// <summary>start-index, 1-based. 0 = from the start.</summary>
        public int StartIndex { get; set; }

        /// <summary>The query as a URI: base address plus parameters. Setting it parses them back.</summary>
        public Uri Uri
        {
            get { return new Uri(CalculateQuery(_baseUri)); }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                string s = value.AbsoluteUri;
                int q = s.IndexOf('?');
                _baseUri = q < 0 ? s : s.Substring(0, q);
                ParseParameters(QueryString.Parse(value.Query));
            }
        }

        protected virtual string CalculateQuery(string basePath)
        {
            if (string.IsNullOrEmpty(basePath))
                throw new InvalidOperationException("The query has no base address.");
            var parameters = new List<KeyValuePair<string, string>>();
            AddParameters(parameters);
            return QueryString.Build(basePath, parameters);
        }

        /// <summary>Adds this query's parameters; subclasses add theirs after calling the base.</summary>
        protected virtual void AddParameters(IList<KeyValuePair<string, string>> parameters)
        {
            if (!string.IsNullOrEmpty(Query))
                parameters.Add(new KeyValuePair<string, string>("q", Query));
            if (StartDate != DateTime.MinValue)
                parameters.Add(new KeyValuePair<string, string>("updated-min", QueryString.FormatTime(StartDate)));
            if (NumberToRetrieve > 0)
                parameters.Add(new KeyValuePair<string, string>("max-results", NumberToRetrieve.ToString(CultureInfo.InvariantCulture)));
            if (StartIndex > 0)
                parameters.Add(new KeyValuePair<string, string>("start-index", StartIndex.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>Reads this query's parameters from a parsed URI query.</summary>
        protected virtual void ParseParameters(IDictionary<string, string> parameters)
        {
            string v;
            Query = parameters.TryGetValue("q", out v) ? v : null;
            StartDate = parameters.TryGetValue("updated-min", out v) ? QueryString.ParseTime(v) : DateTime.MinValue;
            int n;
            NumberToRetrieve = parameters.TryGetValue("max-results", out v) && int.TryParse(v, out n) ? n : 0;
            StartIndex = parameters.TryGetValue("start-index", out v) && int.TryParse(v, out n) ? n : 0;
        }
    }

    /// <summary>URI query helpers shared by the queries and the server.</summary>
    internal static class QueryString
    {
        internal static string Escape(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        internal static string Build(string basePath, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var sb = new StringBuilder(basePath);
            char sep = basePath.IndexOf('?') < 0 ? '?' : '&';
            foreach (var p in parameters)
            {
                sb.Append(sep).Append(Escape(p.Key)).Append('=').Append(Escape(p.Value));
                sep = '&';
            }
            return sb.ToString();
        }

        internal static Dictionary<string, string> Parse(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(query))
                return result;
            if (query.StartsWith("?"))
                query = query.Substring(1);
            foreach (string part in query.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? "" : part.Substring(eq + 1);
                result[Unescape(key)] = Unescape(value);
            }
            return result;
        }

        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>RFC 3339 UTC with milliseconds, e.g. 2024-05-01T10:20:30.123Z.</summary>
        internal static string FormatTime(DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Local)
                dt = dt.ToUniversalTime();
            return dt.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses an RFC 3339 time into a UTC DateTime.</summary>
        internal static DateTime ParseTime(string s)
        {
            return DateTime.Parse(s, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
