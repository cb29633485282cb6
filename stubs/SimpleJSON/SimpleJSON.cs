// Replacement of the SimpleJSON library: JSON.Parse builds a JSONNode tree; nodes are read by key
// and index and convert implicitly to and from string, int, float, double and bool. Only the
// members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public sealed class JSONNode
    {
        private enum Kind { Null, Object, Array, String, Number, Bool }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // JSON null, and what a missing key or index gives; never changed, so shared.
        private static readonly JSONNode Missing = new JSONNode(Kind.Null);

        private readonly Kind kind;
        private string text;
        private double number;
        private bool flag;
        private OrderedDictionary<string, JSONNode> fields;
        private List<JSONNode> items;

        private JSONNode(Kind kind) { this.kind = kind; }

        private bool IsNull => kind == Kind.Null;

        // ---- reading ----

        public JSONNode this[string key] =>
            kind == Kind.Object && key != null && fields.TryGetValue(key, out var node) ? node : Missing;

        // The i-th element of an array, or the i-th value of an object.
        public JSONNode this[int index]
        {
            // These indexers only read; in SimpleJSON, assigning through an indexer stores a
            // value, and a missing key gives a placeholder that creates the key when assigned to,
            // while here every miss gives the one shared null node.
            get
            {
                if (kind == Kind.Array && index >= 0 && index < items.Count) return items[index];
                if (kind == Kind.Object && index >= 0 && index < fields.Count) return fields.GetAt(index).Value;
                return Missing;
            }
        }

        public int Count => kind == Kind.Array ? items.Count : kind == Kind.Object ? fields.Count : 0;

        // Unquoted text of a scalar; null for null, "" for objects and arrays.
        public string Value => kind switch
        {
            Kind.String => text,
            Kind.Number => FormatNumber(number),
            Kind.Bool => flag ? "true" : "false",
            Kind.Null => null,
            _ => "",
        };

        public double AsDouble => TryNumber(out double d) ? d : flag && kind == Kind.Bool ? 1 : 0;
        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;

        // A bool is itself, a number is != 0, a string is "true"/"false" or a number; else false.
        public bool AsBool
        {
            // In SimpleJSON, a string that is not "true" or "false" counts as true whenever it is
            // non-empty, so "yes" is true there but false here.
            get
            {
                if (kind == Kind.Bool) return flag;
                if (kind == Kind.String && bool.TryParse(text.Trim(), out bool b)) return b;
                return TryNumber(out double d) && d != 0;
            }
        }

        // The numeric value of a number, or of a string holding a number.
        private bool TryNumber(out double d)
        {
            d = kind == Kind.Number ? number : 0;
            return kind == Kind.Number ||
                   kind == Kind.String && double.TryParse(text, NumberStyles.Float, Inv, out d);
        }

        // ---- conversions ----

        public static implicit operator string(JSONNode n) => n?.Value;
        public static implicit operator int(JSONNode n) => n?.AsInt ?? 0;
        public static implicit operator float(JSONNode n) => n?.AsFloat ?? 0f;
        public static implicit operator double(JSONNode n) => n?.AsDouble ?? 0d;
        public static implicit operator bool(JSONNode n) => n?.AsBool ?? false;

        public static implicit operator JSONNode(string s) => s == null ? Missing : new JSONNode(Kind.String) { text = s };
        public static implicit operator JSONNode(int i) => new JSONNode(Kind.Number) { number = i };
        // Through the float's shortest text, so 0.1f stays 0.1 and not 0.100000001490116.
        public static implicit operator JSONNode(float f) =>
            new JSONNode(Kind.Number) { number = double.Parse(f.ToString("R", Inv), Inv) };
        public static implicit operator JSONNode(double d) => new JSONNode(Kind.Number) { number = d };
        public static implicit operator JSONNode(bool b) => new JSONNode(Kind.Bool) { flag = b };

        // ---- comparison ----

        // Null, missing and JSON null are all equal to null; numbers compare by value, strings by text.
        public static bool operator ==(JSONNode a, object b) =>
            a is null ? b is null || b is JSONNode n && n.IsNull : a.Equals(b);

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj)
        {
            if (obj is null) return IsNull;
            // Two objects or arrays are equal here when their JSON text matches, so two separate
            // parses of {"a":1} compare equal; SimpleJSON compares objects and arrays by
            // reference, so they would not.
            if (obj is JSONNode other) return IsNull ? other.IsNull : !other.IsNull && ToString() == other.ToString();
            if (IsNull) return false;
            switch (obj)
            {
                case string s: return Value == s;
                case bool b: return (kind == Kind.Bool || kind == Kind.String) && AsBool == b;
                case int or long or short or byte or sbyte or uint or ulong or ushort or float or double or decimal:
                    return TryNumber(out double d) && d == Convert.ToDouble(obj, Inv);
                default: return false;
            }
        }

        public override int GetHashCode() => IsNull ? 0 : ToString().GetHashCode();

        // ---- writing ----

        // The node as JSON text: strings quoted and escaped.
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < fields.Count; i++)
                    {
                        var pair = fields.GetAt(i);
                        if (i > 0) sb.Append(',');
                        WriteString(sb, pair.Key);
                        sb.Append(':');
                        pair.Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case Kind.String: WriteString(sb, text); break;
                case Kind.Null: sb.Append("null"); break;
                default: sb.Append(Value); break;
            }
        }

        private static string FormatNumber(double d) => d.ToString("R", Inv);

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- parsing ----

        // Blank text gives a null node; text that is not JSON throws FormatException.
        public static JSONNode Parse(string text)
        {
            // SimpleJSON's own parser reads an unquoted token as true, false, null, a number or,
            // failing those, a string; this one throws FormatException for any token outside the
            // JSON grammar, such as {a:b}.
            if (string.IsNullOrWhiteSpace(text)) return Missing;
            var parser = new Parser(text);
            JSONNode node = parser.ParseValue();
            parser.SkipSpace();
            if (!parser.AtEnd) throw parser.Error("unexpected text after the value");
            return node;
        }

        // Recursive descent over the JSON grammar (RFC 8259).
        private sealed class Parser
        {
            private readonly string s;
            private int pos;

            public Parser(string s) { this.s = s; }

            public bool AtEnd => pos >= s.Length;

            public FormatException Error(string what) =>
                new FormatException($"JSON: {what} at position {pos}");

            public void SkipSpace()
            {
                while (!AtEnd && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r')) pos++;
            }

            private char Peek() => AtEnd ? '\0' : s[pos];

            private void Expect(char c)
            {
                if (Peek() != c) throw Error($"expected '{c}'");
                pos++;
            }

            public JSONNode ParseValue()
            {
                SkipSpace();
                char c = Peek();
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return new JSONNode(Kind.String) { text = ParseString() };
                    case 't': Word("true"); return new JSONNode(Kind.Bool) { flag = true };
                    case 'f': Word("false"); return new JSONNode(Kind.Bool) { flag = false };
                    case 'n': Word("null"); return Missing;
                }
                if (c == '-' || c >= '0' && c <= '9') return ParseNumber();
                throw Error(AtEnd ? "unexpected end" : $"unexpected '{c}'");
            }

            private void Word(string word)
            {
                if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) throw Error($"expected {word}");
                pos += word.Length;
            }

            private JSONNode ParseObject()
            {
                var node = new JSONNode(Kind.Object) { fields = new OrderedDictionary<string, JSONNode>() };
                Expect('{');
                SkipSpace();
                if (Peek() == '}') { pos++; return node; }
                while (true)
                {
                    SkipSpace();
                    if (Peek() != '"') throw Error("expected a key");
                    string key = ParseString();
                    SkipSpace();
                    Expect(':');
                    node.fields[key] = ParseValue(); // a repeated key keeps its last value
                    SkipSpace();
                    if (Peek() == ',') { pos++; continue; }
                    Expect('}');
                    return node;
                }
            }

            private JSONNode ParseArray()
            {
                var node = new JSONNode(Kind.Array) { items = new List<JSONNode>() };
                Expect('[');
                SkipSpace();
                if (Peek() == ']') { pos++; return node; }
                while (true)
                {
                    node.items.Add(ParseValue());
                    SkipSpace();
                    if (Peek() == ',') { pos++; continue; }
                    Expect(']');
                    return node;
                }
            }

            private string ParseString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (AtEnd) throw Error("unterminated string");
                    char c = s[pos++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (AtEnd) throw Error("unterminated string");
                    char e = s[pos++];
                    switch (e)
                    {
                        case '"': case '\\': case '/': sb.Append(e); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Surrogate pairs arrive as two escapes and join in the string.
                            if (pos + 4 > s.Length ||
                                !int.TryParse(s.AsSpan(pos, 4), NumberStyles.AllowHexSpecifier, Inv, out int code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        default: pos--; throw Error($"bad escape '\\{e}'");
                    }
                }
            }

            private JSONNode ParseNumber()
            {
                int start = pos;
                if (Peek() == '-') pos++;
                if (Peek() == '0') pos++;
                else if (!Digits()) throw Error("bad number");
                if (Peek() == '.') { pos++; if (!Digits()) throw Error("bad number"); }
                if (Peek() == 'e' || Peek() == 'E')
                {
                    pos++;
                    if (Peek() == '+' || Peek() == '-') pos++;
                    if (!Digits()) throw Error("bad number");
                }
                double d = double.Parse(s.AsSpan(start, pos - start), NumberStyles.Float, Inv);
                return new JSONNode(Kind.Number) { number = d };
            }

            private bool Digits()
            {
                int start = pos;
                while (Peek() >= '0' && Peek() <= '9') pos++;
                return pos > start;
            }
        }
    }
}
