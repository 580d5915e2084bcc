// Stand-in for SimpleJSON, a JSON library no package registry serves: a small parser with the
// members the project calls. A string value prints without quotes; an array indexed by a string
// gives the entry with that value, whose Index() is its position in the array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        enum Kind { Null, Object, Array, String, Number, Bool }

        Kind kind;
        string value;
        readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();
        readonly List<JSONNode> elements = new List<JSONNode>();
        int index = -1;

        static readonly JSONNode missing = new JSONNode { kind = Kind.Null };

        public static JSONNode Parse(string text)
        {
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length) throw new FormatException("JSON: unexpected text at " + pos);
            return node;
        }

        /// <summary>An object's member, or an array's entry whose value is the key; a node with
        /// no value when there is none.</summary>
        public JSONNode this[string key]
        {
            get
            {
                if (kind == Kind.Object)
                {
                    foreach (KeyValuePair<string, JSONNode> m in members) if (m.Key == key) return m.Value;
                }
                else if (kind == Kind.Array)
                {
                    foreach (JSONNode e in elements) if (e.kind != Kind.Object && e.kind != Kind.Array && e.value == key) return e;
                }
                // A key that is not found gives this one shared node of kind Null rather than a
                // fresh node. In SimpleJSON a missing object member gives a placeholder that
                // compares equal to null, so node[key] == null is true there. Here the same test
                // is false, and the node's Value is null.
                return missing;
            }
        }

        public JSONNode this[int i]
        {
            get
            {
                if (kind == Kind.Array) return i >= 0 && i < elements.Count ? elements[i] : missing;
                if (kind == Kind.Object) return i >= 0 && i < members.Count ? members[i].Value : missing;
                return missing;
            }
        }

        public int Count { get { return kind == Kind.Array ? elements.Count : members.Count; } }

        /// <summary>The position of this node in the array that holds it; -1 elsewhere.</summary>
        public int Index() { return index; }

        public string Value { get { return value; } }

        public override string ToString()
        {
            switch (kind)
            {
                case Kind.String:
                case Kind.Number:
                case Kind.Bool: return value;
                case Kind.Null: return "null";
                default:
                    StringBuilder sb = new StringBuilder();
                    Write(sb);
                    return sb.ToString();
            }
        }

        void Write(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.String: sb.Append('"').Append(value.Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"'); break;
                case Kind.Number:
                case Kind.Bool: sb.Append(value); break;
                case Kind.Null: sb.Append("null"); break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < elements.Count; i++) { if (i > 0) sb.Append(','); elements[i].Write(sb); }
                    sb.Append(']');
                    break;
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        sb.Append('"').Append(members[i].Key).Append("\":");
                        members[i].Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
            }
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[pos];
            JSONNode node = new JSONNode();
            if (c == '{')
            {
                node.kind = Kind.Object;
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return node; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    node.members.Add(new KeyValuePair<string, JSONNode>(key, ParseValue(s, ref pos)));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return node;
                }
            }
            if (c == '[')
            {
                node.kind = Kind.Array;
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return node; }
                while (true)
                {
                    JSONNode element = ParseValue(s, ref pos);
                    element.index = node.elements.Count;
                    node.elements.Add(element);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return node;
                }
            }
            if (c == '"') { node.kind = Kind.String; node.value = ParseString(s, ref pos); return node; }
            int start = pos;
            while (pos < s.Length && ",]} \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "true" || word == "false") { node.kind = Kind.Bool; node.value = word; }
            else if (word == "null") node.kind = Kind.Null;
            else
            {
                double number;
                if (!double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) throw new FormatException("JSON: bad value " + word);
                node.kind = Kind.Number;
                node.value = word;
            }
            return node;
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c) throw new FormatException("JSON: expected '" + c + "' at " + pos);
            pos++;
        }

        static string ParseString(string s, ref int pos)
        {
            Expect(s, ref pos, '"');
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(pos, 4), 16)); pos += 4; break;
                    default: sb.Append(e); break;
                }
            }
            Expect(s, ref pos, '"');
            return sb.ToString();
        }
    }
}
