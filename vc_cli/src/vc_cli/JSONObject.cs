using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace vc_cli
{
    /// <summary>
    /// <para>English:A JSON object, the body of a message.</para>
    /// <para>Japanese:メッセージ本文のJSONオブジェクト。</para>
    /// </summary>
    public class JSONObject
    {
        /// <summary>
        /// Values are string, bool, double, null or a nested JSONObject, in insertion order.
        /// </summary>
        private List<KeyValuePair<string, object>> m_members = new List<KeyValuePair<string, object>>();

        public JSONObject() { }

        /// <summary>
        /// Parses the text of one JSON object; anything else throws FormatException.
        /// </summary>
        public JSONObject(string json)
        {
            int pos = 0;
            // Any value other than an object, such as a bare string or number, yields null here
            // and is rejected below.
            JSONObject parsed = parseValue(json, ref pos) as JSONObject;
            // Trailing whitespace is allowed. Any other text after the object, e.g. "{} x", leaves
            // pos short of json.Length and throws.
            skipSpace(json, ref pos);
            if (parsed == null || pos != json.Length) throw new FormatException("not a JSON object");
            m_members = parsed.m_members;
        }

        public JSONObject put(string key, object value)
        {
            // An existing key is replaced in place and keeps its position. When parsed input
            // repeats a key, the last value sits at the first occurrence's position.
            int i = m_members.FindIndex(m => m.Key == key);
            if (i < 0) m_members.Add(new KeyValuePair<string, object>(key, value));
            else m_members[i] = new KeyValuePair<string, object>(key, value);
            return this;
        }

        public bool hasString(string key) => get(key) is string;

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent or its value is not a string.
        /// </summary>
        public string getString(string key)
        {
            // A key that is present but holds null, a bool, a number or an object throws just like
            // a missing key.
            string s = get(key) as string;
            if (s == null) throw new KeyNotFoundException(key);
            return s;
        }

        private object get(string key)
        {
            int i = m_members.FindIndex(m => m.Key == key);
            return i < 0 ? null : m_members[i].Value;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < m_members.Count; i++)
            {
                if (i > 0) sb.Append(',');
                write(sb, m_members[i].Key);
                sb.Append(':');
                write(sb, m_members[i].Value);
            }
            return sb.Append('}').ToString();
        }

        private static void write(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is bool) sb.Append((bool)value ? "true" : "false");
            else if (value is JSONObject) sb.Append(value.ToString());
            else if (value is string)
            {
                sb.Append('"');
                foreach (char c in (string)value)
                {
                    if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                    else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                    else sb.Append(c);
                }
                sb.Append('"');
            }
            else sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
        }

        private static void skipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        private static object parseValue(string s, ref int pos)
        {
            skipSpace(s, ref pos);
            if (pos >= s.Length) throw new FormatException("unexpected end of JSON");
            char c = s[pos];
            if (c == '{')
            {
                JSONObject obj = new JSONObject();
                pos++;
                skipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (true)
                {
                    skipSpace(s, ref pos);
                    // Only a quoted string can be a key. A bare word such as true yields a
                    // non-string and fails the member check.
                    string key = parseValue(s, ref pos) as string;
                    skipSpace(s, ref pos);
                    if (key == null || pos >= s.Length || s[pos++] != ':') throw new FormatException("bad JSON member");
                    obj.put(key, parseValue(s, ref pos));
                    skipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                    throw new FormatException("bad JSON object");
                }
            }
            if (c == '"')
            {
                StringBuilder sb = new StringBuilder();
                pos++;
                while (pos < s.Length && s[pos] != '"')
                {
                    char ch = s[pos++];
                    if (ch == '\\' && pos < s.Length)
                    {
                        char e = s[pos++];
                        switch (e)
                        {
                            case 'n': sb.Append('\n'); break;
                            case 't': sb.Append('\t'); break;
                            case 'r': sb.Append('\r'); break;
                            case 'b': sb.Append('\b'); break;
                            case 'f': sb.Append('\f'); break;
                            case 'u': sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber)); pos += 4; break;
                            // Any other escape, including \", \\ and \/, yields the escaped
                            // character itself.
                            default: sb.Append(e); break;
                        }
                    }
                    else sb.Append(ch);
                }
                // This steps over the closing quote. Reaching the end first means the string is
                // unterminated, and that includes a lone trailing backslash.
                if (pos++ >= s.Length) throw new FormatException("unterminated JSON string");
                return sb.ToString();
            }
            // Anything else is a bare word that ends at a comma, a closing brace or bracket, a
            // space, tab, CR or LF. Numbers always come back as double. Arrays are not parsed, so
            // "[1]" throws FormatException in double.Parse.
            int start = pos;
            while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "true") return true;
            if (word == "false") return false;
            if (word == "null") return null;
            return double.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
