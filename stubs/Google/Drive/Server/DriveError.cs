// Stands in for the Google Drive v2 servers (and, with the rest of this project, for the client
// library Google.Apis.Drive.v2): errors in the form Google sends them, and the "fields"
// selector of partial responses.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Drive.v2.Server
{
    /// <summary>
    /// An error answer: {"error":{"errors":[{"domain","reason","message",...}],"code","message"}}
    /// with the HTTP status code, which the core turns into GoogleApiException / RequestError.
    /// </summary>
    internal sealed class DriveError : Exception
    {
        public int Code { get; }
        public string Reason { get; }
        public string LocationType { get; }
        public string Location { get; }

        public DriveError(int code, string reason, string message, string locationType = null, string location = null)
            : base(message)
        {
            Code = code;
            Reason = reason;
            LocationType = locationType;
            Location = location;
        }

        public static DriveError FileNotFound(string id) =>
            new DriveError(404, "notFound", "File not found: " + id, "parameter", "fileId");

        public static DriveError InvalidParameter(string name) =>
            new DriveError(400, "invalid", "Invalid Value", "parameter", name);

        public static DriveError NotFound() => new DriveError(404, "notFound", "Not Found");

        public JObject ToJson()
        {
            var item = new JObject { ["domain"] = "global", ["reason"] = Reason, ["message"] = Message };
            if (LocationType != null) item["locationType"] = LocationType;
            if (Location != null) item["location"] = Location;
            return new JObject
            {
                ["error"] = new JObject
                {
                    ["errors"] = new JArray(item),
                    ["code"] = Code,
                    ["message"] = Message,
                }
            };
        }
    }

    /// <summary>
    /// The partial-response selector: "a,b/c,d(e,f)" keeps a, c inside b, and e and f inside d
    /// (inside every element when the value is an array); "*" keeps everything at its level.
    /// </summary>
    internal sealed class FieldSelector
    {
        // name -> selector for the value (null: the whole value)
        private readonly Dictionary<string, FieldSelector> _fields = new Dictionary<string, FieldSelector>();
        private bool _all;

        public static FieldSelector Parse(string fields)
        {
            if (string.IsNullOrWhiteSpace(fields)) return null;
            try
            {
                int pos = 0;
                var selector = ParseList(fields, ref pos);
                if (pos != fields.Length) throw new FormatException();
                return selector;
            }
            catch (FormatException)
            {
                throw new DriveError(400, "invalidParameter", "Invalid field selection " + fields, "parameter", "fields");
            }
        }

        private static FieldSelector ParseList(string s, ref int pos)
        {
            var selector = new FieldSelector();
            while (true)
            {
                ParseItem(s, ref pos, selector);
                if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                return selector;
            }
        }

        private static void ParseItem(string s, ref int pos, FieldSelector into)
        {
            var name = ParseName(s, ref pos);
            if (name == "*") { into._all = true; return; }
            FieldSelector sub;
            if (pos < s.Length && s[pos] == '/')
            {
                pos++;
                into._fields.TryGetValue(name, out sub);
                if (sub == null) sub = new FieldSelector();
                ParseItem(s, ref pos, sub);
                into._fields[name] = sub;
            }
            else if (pos < s.Length && s[pos] == '(')
            {
                pos++;
                sub = ParseList(s, ref pos);
                if (pos >= s.Length || s[pos] != ')') throw new FormatException();
                pos++;
                into._fields[name] = sub;
            }
            else into._fields[name] = null;
        }

        private static string ParseName(string s, ref int pos)
        {
            while (pos < s.Length && s[pos] == ' ') pos++;
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_' || s[pos] == '*')) pos++;
            if (pos == start) throw new FormatException();
            var name = s.Substring(start, pos - start);
            while (pos < s.Length && s[pos] == ' ') pos++;
            return name;
        }

        public JToken Apply(JToken token)
        {
            if (_all || token == null) return token;
            if (token is JArray array)
            {
                var result = new JArray();
                foreach (var item in array) result.Add(Apply(item));
                return result;
            }
            if (!(token is JObject obj)) return token;
            var selected = new JObject();
            foreach (var field in _fields)
            {
                var value = obj[field.Key];
                // Any field name is accepted here, and an unknown one is just left out, while
                // Drive refuses an unknown field with 400 "Invalid field selection".
                if (value == null) continue;
                selected[field.Key] = field.Value == null ? value.DeepClone() : field.Value.Apply(value);
            }
            return selected;
        }
    }
}
