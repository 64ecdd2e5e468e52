// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): a small evaluator for the Notes
// selection formulas the program passes to Search and NotesNoteCollection: item names (an absent
// item is ""), string literals, = and != (<>), !, & and | (one precedence level, left to right, as
// in Notes), parentheses and @IsAvailable / @IsNotAvailable. Anything else is refused with a
// COMException.
using System;
using System.Collections.Generic;
using System.Text;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    internal sealed class Formula
    {
        private enum Tok { Str, Name, At, Eq, Ne, Not, And, Or, LParen, RParen, Semi, End }

        private struct Token
        {
            public Tok Kind;
            public string Text;
            public int Pos;
        }

        private abstract class Node { }
        private sealed class StrNode : Node { public string Value; }
        private sealed class ItemNode : Node { public string Name; }
        private sealed class AvailNode : Node { public string Name; public bool Negate; }
        private sealed class CmpNode : Node { public Node Left, Right; public bool NotEqual; }
        private sealed class NotNode : Node { public Node Operand; }
        private sealed class LogicNode : Node { public Node Left, Right; public bool IsAnd; }

        private readonly string _text;
        private readonly Node _root;
        private List<Token> _toks;
        private int _pos;

        private Formula(string text)
        {
            _text = text;
            _toks = Tokenize(text);
            _pos = 0;
            if (Peek.Kind == Tok.Name && string.Equals(Peek.Text, "SELECT", StringComparison.OrdinalIgnoreCase)
                && _toks.Count > 1 && _toks[1].Kind != Tok.Eq && _toks[1].Kind != Tok.Ne)
                _pos++;
            _root = ParseLogic();
            if (Peek.Kind != Tok.End) throw Unsupported("unexpected '" + Peek.Text + "' at position " + (Peek.Pos + 1));
            CheckCondition(_root);
        }

        /// <summary>Refuses, at parse time, text used as a condition or a condition compared as text.</summary>
        private void CheckCondition(Node n)
        {
            var logic = n as LogicNode;
            if (logic != null) { CheckCondition(logic.Left); CheckCondition(logic.Right); return; }
            var not = n as NotNode;
            if (not != null) { CheckCondition(not.Operand); return; }
            var cmp = n as CmpNode;
            if (cmp != null)
            {
                if (!(cmp.Left is StrNode || cmp.Left is ItemNode) || !(cmp.Right is StrNode || cmp.Right is ItemNode))
                    throw Unsupported("a condition is compared as text");
                return;
            }
            if (!(n is AvailNode)) throw Unsupported("a text value is used as a condition");
        }

        public static Formula Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw NotesError.Make("Formula error: the formula is empty");
            return new Formula(text);
        }

        private Exception Unsupported(string what)
        {
            return NotesError.Make("Formula error: " + what + " in \"" + _text + "\" (the Notes stand-in evaluates item names, \"strings\", = != ! & | ( ) and @IsAvailable only)");
        }

        // ---- tokenizer ----

        private List<Token> Tokenize(string s)
        {
            var list = new List<Token>();
            int i = 0;
            while (true)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i >= s.Length) { list.Add(new Token { Kind = Tok.End, Text = "end", Pos = i }); return list; }
                char c = s[i];
                int start = i;
                if (c == '"' || c == '{')
                {
                    char close = c == '"' ? '"' : '}';
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= s.Length) throw Unsupported("unterminated string at position " + (start + 1));
                        if (close == '"' && s[i] == '\\' && i + 1 < s.Length) { sb.Append(s[i + 1]); i += 2; continue; }
                        if (s[i] == close) { i++; break; }
                        sb.Append(s[i++]);
                    }
                    list.Add(new Token { Kind = Tok.Str, Text = sb.ToString(), Pos = start });
                }
                else if (c == '@' || char.IsLetter(c) || c == '$' || c == '_')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '$' || s[i] == '_' || s[i] == '.')) i++;
                    string word = s.Substring(start, i - start);
                    list.Add(new Token { Kind = c == '@' ? Tok.At : Tok.Name, Text = word, Pos = start });
                }
                else if (c == '!' && i + 1 < s.Length && s[i + 1] == '=') { list.Add(new Token { Kind = Tok.Ne, Text = "!=", Pos = start }); i += 2; }
                else if (c == '<' && i + 1 < s.Length && s[i + 1] == '>') { list.Add(new Token { Kind = Tok.Ne, Text = "<>", Pos = start }); i += 2; }
                else if (c == '=') { list.Add(new Token { Kind = Tok.Eq, Text = "=", Pos = start }); i++; }
                else if (c == '!') { list.Add(new Token { Kind = Tok.Not, Text = "!", Pos = start }); i++; }
                else if (c == '&') { list.Add(new Token { Kind = Tok.And, Text = "&", Pos = start }); i++; }
                else if (c == '|') { list.Add(new Token { Kind = Tok.Or, Text = "|", Pos = start }); i++; }
                else if (c == '(') { list.Add(new Token { Kind = Tok.LParen, Text = "(", Pos = start }); i++; }
                else if (c == ')') { list.Add(new Token { Kind = Tok.RParen, Text = ")", Pos = start }); i++; }
                else if (c == ';') { list.Add(new Token { Kind = Tok.Semi, Text = ";", Pos = start }); i++; }
                else throw Unsupported("unsupported character '" + c + "' at position " + (start + 1));
            }
        }

        // ---- parser: logic := unary (('&'|'|') unary)* ; unary := '!' unary | cmp ; cmp := primary (('='|'!=') primary)? ----

        private Token Peek { get { return _toks[_pos]; } }

        private Token Next() { return _toks[_pos++]; }

        private void Expect(Tok kind, string what)
        {
            if (Peek.Kind != kind) throw Unsupported("expected " + what + " at position " + (Peek.Pos + 1));
            _pos++;
        }

        private Node ParseLogic()
        {
            var left = ParseUnary();
            while (Peek.Kind == Tok.And || Peek.Kind == Tok.Or)
            {
                bool isAnd = Next().Kind == Tok.And;
                left = new LogicNode { Left = left, Right = ParseUnary(), IsAnd = isAnd };
            }
            return left;
        }

        private Node ParseUnary()
        {
            if (Peek.Kind == Tok.Not)
            {
                Next();
                return new NotNode { Operand = ParseUnary() };
            }
            return ParseCompare();
        }

        private Node ParseCompare()
        {
            var left = ParsePrimary();
            if (Peek.Kind == Tok.Eq || Peek.Kind == Tok.Ne)
            {
                bool ne = Next().Kind == Tok.Ne;
                return new CmpNode { Left = left, Right = ParsePrimary(), NotEqual = ne };
            }
            return left;
        }

        private Node ParsePrimary()
        {
            var t = Next();
            switch (t.Kind)
            {
                case Tok.Str: return new StrNode { Value = t.Text };
                case Tok.Name: return new ItemNode { Name = t.Text };
                case Tok.LParen:
                    var inner = ParseLogic();
                    Expect(Tok.RParen, "')'");
                    return inner;
                case Tok.At:
                    bool isAvail = string.Equals(t.Text, "@IsAvailable", StringComparison.OrdinalIgnoreCase);
                    bool isNotAvail = string.Equals(t.Text, "@IsNotAvailable", StringComparison.OrdinalIgnoreCase);
                    if (!isAvail && !isNotAvail) throw Unsupported("unsupported function " + t.Text);
                    Expect(Tok.LParen, "'(' after " + t.Text);
                    if (Peek.Kind != Tok.Name) throw Unsupported(t.Text + " needs an item name");
                    string name = Next().Text;
                    Expect(Tok.RParen, "')'");
                    return new AvailNode { Name = name, Negate = isNotAvail };
                default:
                    throw Unsupported("unexpected '" + t.Text + "' at position " + (t.Pos + 1));
            }
        }

        // ---- evaluation ----

        /// <summary>True when the document whose item values <paramref name="items"/> gives (null = absent) is selected.</summary>
        public bool Matches(Func<string, List<string>> items)
        {
            return Truth(_root, items);
        }

        private bool Truth(Node n, Func<string, List<string>> items)
        {
            var logic = n as LogicNode;
            if (logic != null)
                return logic.IsAnd ? Truth(logic.Left, items) && Truth(logic.Right, items)
                                   : Truth(logic.Left, items) || Truth(logic.Right, items);
            var not = n as NotNode;
            if (not != null) return !Truth(not.Operand, items);
            var avail = n as AvailNode;
            if (avail != null) return (items(avail.Name) != null) != avail.Negate;
            var cmp = n as CmpNode;
            if (cmp != null)
            {
                var l = Values(cmp.Left, items);
                var r = Values(cmp.Right, items);
                // Notes compares lists pairwise: = is true when any pair is equal, != when any pair differs.
                foreach (var a in l)
                    foreach (var b in r)
                        if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase) != cmp.NotEqual)
                            return true;
                return false;
            }
            throw Unsupported("a text value is used as a condition");
        }

        private List<string> Values(Node n, Func<string, List<string>> items)
        {
            var s = n as StrNode;
            if (s != null) return new List<string> { s.Value };
            var it = n as ItemNode;
            if (it != null)
            {
                var v = items(it.Name);
                return v == null || v.Count == 0 ? new List<string> { string.Empty } : v;
            }
            throw Unsupported("a condition is compared as text");
        }
    }
}
