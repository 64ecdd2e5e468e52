// Stands in for the Google Drive v2 servers (and, with the rest of this project, for the client
// library Google.Apis.Drive.v2): the search query ("q") of files.list and children.list.
//
// Grammar (Drive v2 search syntax, the part a notebook sync uses and a little more):
//   query  := or
//   or     := and ("or" and)*
//   and    := not ("and" not)*
//   not    := "not" not | "(" query ")" | term
//   term   := 'string' "in" parents
//           | field op value          op: = != < <= > >= contains
// Fields: title, mimeType (= != contains); trashed, starred, hidden (= != true|false);
// createdDate, modifiedDate, lastViewedByMeDate (= != < <= > >= 'RFC 3339 date').
// Anything else is refused as Google does: 400 "Invalid Value" on the parameter q.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Google.Apis.Drive.v2.Server
{
    internal sealed class DriveQuery
    {
        private readonly Func<StoredFile, bool> _predicate;

        private DriveQuery(Func<StoredFile, bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Matches(StoredFile file) => _predicate(file);

        /// <summary>Parses q; an empty q matches everything. Throws DriveError 400 when invalid.</summary>
        public static DriveQuery Parse(string q, Func<string, string> resolveId)
        {
            if (string.IsNullOrWhiteSpace(q)) return new DriveQuery(_ => true);
            try
            {
                var parser = new Parser(Tokenize(q), resolveId);
                var predicate = parser.ParseOr();
                if (!parser.AtEnd) throw new FormatException("trailing input");
                return new DriveQuery(predicate);
            }
            catch (FormatException)
            {
                throw DriveError.InvalidParameter("q");
            }
        }

        private enum Kind { Word, String, Op, Open, Close }

        private struct Token
        {
            public Kind Kind;
            public string Text;
            public override string ToString() => Kind + ":" + Text;
        }

        private static List<Token> Tokenize(string q)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < q.Length)
            {
                char c = q[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(') { tokens.Add(new Token { Kind = Kind.Open, Text = "(" }); i++; continue; }
                if (c == ')') { tokens.Add(new Token { Kind = Kind.Close, Text = ")" }); i++; continue; }
                if (c == '\'' || c == '"')
                {
                    var quote = c;
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= q.Length) throw new FormatException("unterminated string");
                        if (q[i] == '\\' && i + 1 < q.Length) { sb.Append(q[i + 1]); i += 2; continue; }
                        if (q[i] == quote) { i++; break; }
                        sb.Append(q[i++]);
                    }
                    tokens.Add(new Token { Kind = Kind.String, Text = sb.ToString() });
                    continue;
                }
                if (c == '=' ) { tokens.Add(new Token { Kind = Kind.Op, Text = "=" }); i++; continue; }
                if (c == '!' || c == '<' || c == '>')
                {
                    if (i + 1 < q.Length && q[i + 1] == '=') { tokens.Add(new Token { Kind = Kind.Op, Text = c + "=" }); i += 2; continue; }
                    if (c == '!') throw new FormatException("lone !");
                    tokens.Add(new Token { Kind = Kind.Op, Text = c.ToString() }); i++; continue;
                }
                if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-' || c == ':')
                {
                    int start = i;
                    while (i < q.Length && (char.IsLetterOrDigit(q[i]) || q[i] == '_' || q[i] == '.' || q[i] == '-' || q[i] == ':')) i++;
                    tokens.Add(new Token { Kind = Kind.Word, Text = q.Substring(start, i - start) });
                    continue;
                }
                throw new FormatException("unexpected character " + c);
            }
            return tokens;
        }

        private sealed class Parser
        {
            private readonly List<Token> _tokens;
            private readonly Func<string, string> _resolveId;
            private int _pos;

            public Parser(List<Token> tokens, Func<string, string> resolveId)
            {
                _tokens = tokens;
                _resolveId = resolveId;
            }

            public bool AtEnd => _pos >= _tokens.Count;

            private Token Next()
            {
                if (AtEnd) throw new FormatException("unexpected end");
                return _tokens[_pos++];
            }

            private bool IsKeyword(string word) =>
                !AtEnd && _tokens[_pos].Kind == Kind.Word && string.Equals(_tokens[_pos].Text, word, StringComparison.OrdinalIgnoreCase);

            public Func<StoredFile, bool> ParseOr()
            {
                var left = ParseAnd();
                while (IsKeyword("or"))
                {
                    _pos++;
                    var l = left; var r = ParseAnd();
                    left = f => l(f) || r(f);
                }
                return left;
            }

            private Func<StoredFile, bool> ParseAnd()
            {
                var left = ParseNot();
                while (IsKeyword("and"))
                {
                    _pos++;
                    var l = left; var r = ParseNot();
                    left = f => l(f) && r(f);
                }
                return left;
            }

            private Func<StoredFile, bool> ParseNot()
            {
                if (IsKeyword("not"))
                {
                    _pos++;
                    var inner = ParseNot();
                    return f => !inner(f);
                }
                if (!AtEnd && _tokens[_pos].Kind == Kind.Open)
                {
                    _pos++;
                    var inner = ParseOr();
                    if (Next().Kind != Kind.Close) throw new FormatException(") expected");
                    return inner;
                }
                return ParseTerm();
            }

            private Func<StoredFile, bool> ParseTerm()
            {
                var first = Next();
                if (first.Kind == Kind.String)
                {
                    // 'id' in parents
                    if (!IsKeyword("in")) throw new FormatException("in expected");
                    _pos++;
                    var collection = Next();
                    // Only 'id' in parents is accepted here. Drive v2 also accepts the in operator
                    // with owners, writers and readers.
                    if (collection.Kind != Kind.Word || collection.Text != "parents") throw new FormatException("parents expected");
                    var id = _resolveId(first.Text);
                    return f => f.HasParent(id);
                }
                if (first.Kind != Kind.Word) throw new FormatException("field expected");
                var field = first.Text;
                var opToken = Next();
                string op;
                if (opToken.Kind == Kind.Op) op = opToken.Text;
                else if (opToken.Kind == Kind.Word && opToken.Text == "contains") op = "contains";
                else throw new FormatException("operator expected");
                var value = Next();

                switch (field)
                {
                    case "title":
                        return StringTerm(f => f.Title, op, value);
                    case "mimeType":
                        return StringTerm(f => f.MimeType, op, value);
                    case "trashed":
                        return BoolTerm(f => f.Labels.Trashed, op, value);
                    case "starred":
                        return BoolTerm(f => f.Labels.Starred, op, value);
                    case "hidden":
                        return BoolTerm(f => f.Labels.Hidden, op, value);
                    case "createdDate":
                        return DateTerm(f => f.CreatedDate, op, value);
                    case "modifiedDate":
                        return DateTerm(f => f.ModifiedDate, op, value);
                    case "lastViewedByMeDate":
                        return DateTerm(f => f.LastViewedByMeDate, op, value);
                    default:
                        // Fields outside this list are refused here with 400. Drive v2 also
                        // accepts other query terms, such as fullText, sharedWithMe and
                        // properties.
                        throw new FormatException("unknown field " + field);
                }
            }

            private static Func<StoredFile, bool> StringTerm(Func<StoredFile, string> get, string op, Token value)
            {
                if (value.Kind != Kind.String) throw new FormatException("string expected");
                var v = value.Text;
                switch (op)
                {
                    case "=": return f => string.Equals(get(f) ?? "", v, StringComparison.Ordinal);
                    case "!=": return f => !string.Equals(get(f) ?? "", v, StringComparison.Ordinal);
                    case "contains":
                        return f => (get(f) ?? "").IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0;
                    default: throw new FormatException("operator not allowed");
                }
            }

            private static Func<StoredFile, bool> BoolTerm(Func<StoredFile, bool> get, string op, Token value)
            {
                if (value.Kind != Kind.Word) throw new FormatException("true or false expected");
                bool v;
                if (string.Equals(value.Text, "true", StringComparison.OrdinalIgnoreCase)) v = true;
                else if (string.Equals(value.Text, "false", StringComparison.OrdinalIgnoreCase)) v = false;
                else throw new FormatException("true or false expected");
                switch (op)
                {
                    case "=": return f => get(f) == v;
                    case "!=": return f => get(f) != v;
                    default: throw new FormatException("operator not allowed");
                }
            }

            private static Func<StoredFile, bool> DateTerm(Func<StoredFile, string> get, string op, Token value)
            {
                if (value.Kind != Kind.String) throw new FormatException("date expected");
                var v = DriveStore.ParseDate(value.Text);
                if (v == null) throw new FormatException("date expected");
                Func<StoredFile, int?> cmp = f =>
                {
                    var d = DriveStore.ParseDate(get(f));
                    return d == null ? (int?)null : d.Value.CompareTo(v.Value);
                };
                switch (op)
                {
                    case "=": return f => cmp(f) == 0;
                    case "!=": return f => cmp(f) != 0;
                    case "<": return f => cmp(f) < 0;
                    case "<=": return f => cmp(f) <= 0;
                    case ">": return f => cmp(f) > 0;
                    case ">=": return f => cmp(f) >= 0;
                    default: throw new FormatException("operator not allowed");
                }
            }
        }
    }
}
