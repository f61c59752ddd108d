/*
 * Converts between JSON text and CommandData with a hand-written recursive-descent reader and a
 * recursive writer. Reading goes from Parse to a private Reader, which walks the text with one
 * cursor and returns a CommandData, ArrayList, string, boxed number, bool or null; the public
 * entry points then check the top-level shape. Every parse failure, from the Reader or from a
 * shape check, passes through Fail, so it is logged once and surfaces as a FormatException.
 * Writing appends into one StringBuilder, with WriteValue dispatching on the runtime type and
 * recursing into objects, dictionaries and sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Astrolords.Datatypes;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// JSON text to CommandData and back. A JSON object becomes a CommandData, an array an
    /// ArrayList; a whole number becomes an int when it fits in 32 bits and a long otherwise, a
    /// number with a fraction or an exponent a double. Written text is compact, keys in the order
    /// they were set; a double is always written with a fraction or an exponent, so it reads back
    /// as a double.
    /// </summary>
    public static class CommandDataConverter
    {
        /// <summary>
        /// The text must hold one JSON object. On bad text the error message is logged with the
        /// reason and a FormatException is thrown.
        /// </summary>
        public static CommandData FromJsonStringToCommandData(string json, string errorMessage)
        {
            // A top-level JSON null also fails the check below, since the as-cast yields null just
            // as it does for an array or a string.
            var value = Parse(json, errorMessage);
            var data = value as CommandData;
            if (data == null)
                throw Fail(errorMessage, "the text is not a JSON object");
            return data;
        }

        /// <summary>
        /// The text must hold one JSON array of objects.
        /// </summary>
        public static List<CommandData> FromJsonListStringToCommandDataArray(string json, string errorMessage)
        {
            var array = Parse(json, errorMessage) as ArrayList;
            if (array == null)
                throw Fail(errorMessage, "the text is not a JSON array");

            var result = new List<CommandData>(array.Count);
            foreach (var item in array)
            {
                // A null element, as in [{},null], is rejected here too, because the as-cast gives
                // null for it.
                var data = item as CommandData;
                if (data == null)
                    throw Fail(errorMessage, "an element of the array is not a JSON object");
                result.Add(data);
            }
            return result;
        }

        public static string FromCommandDataToJsonString(CommandData data)
        {
            return ValueToJsonString(data);
        }

        public static string ValueToJsonString(object value)
        {
            var sb = new StringBuilder();
            WriteValue(sb, value);
            return sb.ToString();
        }

        /// <summary>
        /// Returns rather than throws, so callers write "throw Fail(...)" and the compiler sees the
        /// path end; the message is logged as soon as the exception is built, once per failure.
        /// </summary>
        static Exception Fail(string errorMessage, string reason)
        {
            var message = errorMessage + ": " + reason;
            Debug.LogError(message);
            return new FormatException(message);
        }

        static object Parse(string json, string errorMessage)
        {
            if (json == null)
                throw Fail(errorMessage, "no text");
            try
            {
                var reader = new Reader(json);
                return reader.ReadDocument();
            }
            catch (FormatException ex)
            {
                // The Reader's exception is replaced, not rethrown, so both the logged and the
                // thrown message carry the caller's context ahead of the reader's reason and
                // position.
                throw Fail(errorMessage, ex.Message);
            }
        }

        #region Writing

        /// <summary>
        /// The checks run in a set order: string comes before the IEnumerable case, because a
        /// string is a sequence of chars and would otherwise be written as an array; CommandData
        /// comes before the dictionary and sequence cases so that its keys and raw values are read
        /// through its own accessors.
        /// </summary>
        static void WriteValue(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
                return;
            }

            var s = value as string;
            if (s != null)
            {
                WriteString(sb, s);
                return;
            }

            var data = value as CommandData;
            if (data != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (var key in data.GetKeys())
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    WriteString(sb, key);
                    sb.Append(':');
                    WriteValue(sb, data.GetRawValue(key));
                }
                sb.Append('}');
                return;
            }

            if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
                return;
            }

            if (value is double || value is float)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // JSON has no NaN or infinity, so these values are written as null and read back
                // as null, not as a number.
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    sb.Append("null");
                    return;
                }
                // A float is formatted as a float so that 0.1f stays "0.1" instead of the widened
                // "0.10000000149011612" the double would give.
                string text = value is float
                    ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                    : d.ToString("R", CultureInfo.InvariantCulture);
                // "R" drops the fraction of whole values: 3.0 gives "3", which becomes "3.0" here;
                // 1E+20 already holds an 'E' and is left as it is.
                if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                    text += ".0";
                sb.Append(text);
                return;
            }

            // Without this case an enum would reach the final fallback and be written as its name
            // in quotes; here a member whose value is 3 is written as 3 and reads back as an int.
            if (value is Enum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                return;
            }

            // A ulong above long.MaxValue is written as digits that fit neither int nor long, so
            // ReadNumber returns it as a double. A decimal keeps its written form: 2.50m gives
            // 2.50 and reads back as a double, while 2m gives 2 and reads back as an int.
            if (value is int || value is long || value is short || value is byte || value is sbyte ||
                value is ushort || value is uint || value is ulong || value is decimal)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    // Keys of any type are written as their invariant-culture string, so a
                    // dictionary keyed by the number 7 gets the key "7".
                    WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    WriteValue(sb, entry.Value);
                }
                sb.Append('}');
                return;
            }

            var sequence = value as IEnumerable;
            if (sequence != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in sequence)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    WriteValue(sb, item);
                }
                sb.Append(']');
                return;
            }

            // Anything not matched above is written as a quoted string of its invariant-culture
            // form.
            WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        #endregion

        #region Reading

        /// <summary>
        /// Holds the whole text and one cursor; every Read method starts at _pos and leaves it just
        /// past what it consumed, so the calls must follow the grammar's order. One Reader serves
        /// one parse.
        /// </summary>
        class Reader
        {
            readonly string _text;
            /// <summary>
            /// Index of the next unread character; it may equal the text length at the end but
            /// never passes it, because Peek and ReadString check before reading.
            /// </summary>
            int _pos;

            public Reader(string text)
            {
                _text = text;
            }

            public object ReadDocument()
            {
                // A byte order mark left at the start of a downloaded file is skipped.
                if (_text.Length > 0 && _text[0] == '\uFEFF')
                    _pos = 1;
                var value = ReadValue();
                SkipWhitespace();
                // Only whitespace may follow the value: "{}x" fails here while "{} " passes.
                if (_pos < _text.Length)
                    throw Error("text after the end of the value");
                return value;
            }

            FormatException Error(string reason)
            {
                // The position is the cursor when the error is built; for the separator checks in
                // ReadObject and ReadArray that is one past the offending character, because they
                // consume it before checking.
                return new FormatException(reason + " at position " + _pos);
            }

            void SkipWhitespace()
            {
                // char.IsWhiteSpace accepts more than the four JSON whitespace characters, so for
                // example a non-breaking space between tokens is skipped as well.
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                    _pos++;
            }

            /// <summary>
            /// Skips whitespace first, so every token check ignores the blanks before it. It throws
            /// instead of returning a sentinel when the text ends, which lets callers index
            /// _text[_pos] afterwards.
            /// </summary>
            char Peek()
            {
                SkipWhitespace();
                if (_pos >= _text.Length)
                    throw Error("unexpected end of text");
                return _text[_pos];
            }

            void Expect(char c)
            {
                if (Peek() != c)
                    throw Error("'" + c + "' expected");
                _pos++;
            }

            object ReadValue()
            {
                char c = Peek();
                switch (c)
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': ReadWord("true"); return true;
                    case 'f': ReadWord("false"); return false;
                    case 'n': ReadWord("null"); return null;
                    default:
                        // A number may start only with a minus or a digit, so "+1" and ".5" fail
                        // here as unexpected characters.
                        if (c == '-' || (c >= '0' && c <= '9'))
                            return ReadNumber();
                        throw Error("unexpected character '" + c + "'");
                }
            }

            void ReadWord(string word)
            {
                // If fewer characters remain than the word has, the ordinal compare still differs,
                // so "tru" at the end of the text fails here. A word directly followed by letters,
                // as in "truex", passes here and fails at the next separator or end-of-text check.
                if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                    throw Error("'" + word + "' expected");
                _pos += word.Length;
            }

            CommandData ReadObject()
            {
                var data = new CommandData();
                Expect('{');
                if (Peek() == '}')
                {
                    _pos++;
                    return data;
                }
                while (true)
                {
                    // Keys must be strings; a trailing comma, as in {"a":1,}, lands here and fails
                    // with "key expected".
                    if (Peek() != '"')
                        throw Error("key expected");
                    var key = ReadString();
                    Expect(':');
                    // Each value goes straight to SetObject; what a repeated key does is decided
                    // by CommandData.
                    data.SetObject(key, ReadValue());
                    char c = Peek();
                    _pos++;
                    if (c == '}')
                        return data;
                    if (c != ',')
                        throw Error("',' or '}' expected");
                }
            }

            ArrayList ReadArray()
            {
                var array = new ArrayList();
                Expect('[');
                if (Peek() == ']')
                {
                    _pos++;
                    return array;
                }
                while (true)
                {
                    // A trailing comma, as in [1,], makes ReadValue meet ']' and fail as an
                    // unexpected character.
                    array.Add(ReadValue());
                    char c = Peek();
                    _pos++;
                    if (c == ']')
                        return array;
                    if (c != ',')
                        throw Error("',' or ']' expected");
                }
            }

            string ReadString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (_pos >= _text.Length)
                        throw Error("unterminated string");
                    // Characters are read from _text directly, not through Peek, so whitespace
                    // inside the string is kept and raw control characters are accepted as they
                    // stand.
                    char c = _text[_pos++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (_pos >= _text.Length)
                        throw Error("unterminated string");
                    char e = _text[_pos++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code;
                            if (_pos + 4 > _text.Length ||
                                !int.TryParse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                throw Error("bad \\u escape");
                            sb.Append((char)code);
                            _pos += 4;
                            break;
                        default:
                            throw Error("bad escape '\\" + e + "'");
                    }
                }
            }

            object ReadNumber()
            {
                // Entered only after Peek has found '-' or a digit at _pos, so this first index is
                // valid.
                int start = _pos;
                bool fraction = false;
                if (_text[_pos] == '-')
                    _pos++;
                // The scan collects digits, '.', 'e', 'E', and a sign once one of those has been
                // seen, without checking their order; "1.2.3" is collected whole and then rejected
                // by double.TryParse below.
                while (_pos < _text.Length)
                {
                    char c = _text[_pos];
                    if (c >= '0' && c <= '9')
                        _pos++;
                    else if (c == '.' || c == 'e' || c == 'E' || ((c == '+' || c == '-') && fraction))
                    {
                        fraction = true;
                        _pos++;
                    }
                    else
                        break;
                }
                var text = _text.Substring(start, _pos - start);
                // Without '.', 'e' or 'E', the digits try int and then long: "2147483648" is too
                // big for int and comes back as a long. Digits too big for a long, and a lone "-",
                // fall through to the double parse, which accepts the former and rejects the
                // latter.
                if (!fraction)
                {
                    int i;
                    if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                        return i;
                    long l;
                    if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                        return l;
                }
                double d;
                // With a fraction or an exponent the result is always a double: "1e5" gives
                // 100000.0 and "1.5e+3" gives 1500.0.
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Error("bad number '" + text + "'");
                return d;
            }
        }

        #endregion
    }
}
