/*
 * Converts between JSON text and plain .NET values. Deserialize runs a recursive-descent Parser
 * over a StringReader: NextToken classifies the next character, and ParseObject, ParseArray,
 * ParseString and ParseNumber consume the matching text. Malformed parts generally come back as
 * null rather than throwing. Serializer writes a value into a StringBuilder through nested
 * iterators that yield between entries. Serialize passes those yields on only when five
 * milliseconds have passed or an Exception appears, so a coroutine can spread a large value over
 * several frames but must run it to the end before reading builder.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Wellezo.Core.Util;

namespace Legacy.Wellezo.Dravalin.ZMiniJSON {
    public class JsonCoroutine {
        /// <summary>
        /// Parses the string json into a value
        /// </summary>
        /// <param name="json">A JSON string.</param>
        /// <returns>An List&lt;object&gt;, a Dictionary&lt;string, object&gt;, a double, an integer,a string, null, true, or false</returns>
        public static object Deserialize(string json) {
            // Null input gives null without creating a parser.
            if (json == null) {
                return null;
            }

            Parser parser = new Parser(json);
            object value = parser.Parse();
            return value;
        }

        private class Parser {
            /// <summary>
            /// Single forward-only cursor over the input; every parse method advances it, so they
            /// have to be called in the order the text is read.
            /// </summary>
            StringReader json;

            public Parser(string jsonData) {
                json = new StringReader(jsonData);
            }

            public object Parse() {
                return ParseValue();
            }

            /// <summary>
            /// Called with the reader on the '{'. NextToken itself consumes '}' and ',', which is
            /// why those cases need no Read here. A repeated key keeps its last value. Input that
            /// ends before '}', or a missing colon, makes the whole object null.
            /// </summary>
            Dictionary<string, object> ParseObject() {
                Dictionary<string, object> table = new Dictionary<string, object>();

                // ditch opening brace
                json.Read();

                // {
                while (true) {
                    switch (NextToken) {
                        case TOKEN.NONE:
                            return null;
                        case TOKEN.COMMA:
                            continue;
                        case TOKEN.CURLY_CLOSE:
                            return table;
                    }

                    // name
                    string name = ParseString();
                    if (name == null) {
                        return null;
                    }

                    // :
                    TOKEN sep_token;
                    // NextToken only peeks at ':' and does not consume it, so the second call sees
                    // the same colon and the Read below drops it.
                    if (NextToken == TOKEN.COLON) {
                        sep_token = NextToken;
                    } else {
                        return null;
                    }

                    // ditch the colon
                    json.Read();

                    // value
                    table[name] = ParseValue();
                }
            }

            List<object> ParseArray() {
                List<object> array = new List<object>( 0 );

                // ditch opening bracket
                json.Read();

                // [
                while (true) {
                    // For true, false and null, NextToken has already read the whole word, so the
                    // value is added here; handing off to ParseValue would call NextToken again
                    // and read past it. Strings, numbers and nested containers are only peeked, so
                    // ParseValue can start on them. Running out of input or meeting an unknown
                    // word makes the whole array null.
                    TOKEN nexttok = NextToken;
                    if (nexttok == TOKEN.NONE) {
                        return null;
                    } else if (nexttok == TOKEN.COMMA) {
                        continue;
                    } else if (nexttok == TOKEN.SQUARED_CLOSE) {
                        break;
                    }

                    if (nexttok == TOKEN.NULL) {
                        array.Add( null );
                    } else if (nexttok == TOKEN.TRUE) {
                        array.Add( true );
                    } else if (nexttok == TOKEN.FALSE) {
                        array.Add( false );
                    } else {
                        object value = ParseValue();
                        array.Add( value );
                    }
                }

                return array;
            }

            /// <summary>
            /// Each call reads one token. Anything that cannot start a value, including end of
            /// input, yields null, which cannot be told apart from a JSON null.
            /// </summary>
            object ParseValue() {
                switch (NextToken) {
                    case TOKEN.STRING:
                        return ParseString();
                    case TOKEN.NUMBER:
                        return ParseNumber();
                    case TOKEN.CURLY_OPEN:
                        return ParseObject();
                    case TOKEN.SQUARED_OPEN:
                        return ParseArray();
                    case TOKEN.TRUE:
                        return true;
                    case TOKEN.FALSE:
                        return false;
                    case TOKEN.NULL:
                        return null;
                    default:
                        return null;
                }
            }

            string ParseString() {
                StringBuilder s = new StringBuilder();
                char c;

                // ditch opening quote
                json.Read();

                bool parsing = false;
                while (true) {
                    if (json.Peek() == -1) {
                        break;
                    }

                    c = NextChar;
                    if (c == '"') {
                        parsing = true;
                        break;
                    } else if (c == '\\') {
                        if (json.Peek() == -1) {
                            break;
                        }

                        c = NextChar;
                        if (c == '"') {
                            s.Append( '"' );
                        } else if (c == '\\') {
                            s.Append( '\\' );
                        } else if (c == '/') {
                            s.Append( '/' );
                        } else if (c == 'b') {
                            s.Append( '\b' );
                        } else if (c == 'f') {
                            s.Append( '\f' );
                        } else if (c == 'n') {
                            s.Append( '\n' );
                        } else if (c == 'r') {
                            s.Append( '\r' );
                        } else if (c == 't') {
                            s.Append( '\t' );
                        } else if (c == 'u') {
                            StringBuilder hex = new StringBuilder();

                            for (int i = 0; i < 4; i++) {
                                hex.Append( NextChar );
                            }

                            s.Append( (char)Convert.ToInt32(hex.ToStringInvariant(), 16) );
                        }
                    } else {
                        s.Append( c );
                    }
                }

                if(!parsing) {
                    return null;
                }

                return s.ToStringInvariant();
            }

            /// <summary>
            /// Integers without '.' that fit in a long come back as long, others as double: "42"
            /// gives 42L, "-0.5" gives -0.5.
            /// </summary>
            object ParseNumber() {
                // NextWord stops at whitespace, a structural character or a quote. "1e3" has no
                // '.' but fails Int64.TryParse, so it becomes 1000.0. "9223372036854775808"
                // overflows long and also becomes a double. A word such as "-" on its own makes
                // Double.Parse throw FormatException.
                string number = NextWord;

                long parsedInt;
                if (number.IndexOf( '.' ) == -1 && Int64.TryParse( number, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedInt )) {
                    return parsedInt;
                }

                return Double.Parse( number, CultureInfo.InvariantCulture );
            }

            void EatWhitespace() {
                // Skips only space, tab, newline and carriage return.
                while (json.Peek() != -1 && " \t\n\r".IndexOf( PeekChar ) != -1) {
                    json.Read();

                    if (json.Peek() == -1) {
                        break;
                    }
                }
            }

            /// <summary>
            /// StringReader returns -1 at end of input, and Convert.ToChar rejects that with an
            /// OverflowException, so callers check Peek first.
            /// </summary>
            char PeekChar {
                get {
                    return Convert.ToChar( json.Peek() );
                }
            }

            char NextChar {
                get {
                    return Convert.ToChar( json.Read() );
                }
            }

            string NextWord {
                get {
                    StringBuilder word = new StringBuilder();

                    // Stops before the delimiter and leaves it for NextToken; the end check after
                    // each append keeps PeekChar from seeing -1.
                    while (" \t\n\r{}[],:\"".IndexOf( PeekChar ) == -1) {
                        word.Append( NextChar );

                        if (json.Peek() == -1) {
                            break;
                        }
                    }

                    return word.ToStringInvariant();
                }
            }

            /// <summary>
            /// Skips whitespace and classifies by the next character. Only '}', ']' and ',' are
            /// consumed; openers, the quote, the colon and number starts stay for the parse method.
            /// Any other character starts a word that is read in full. Only false, true and null
            /// are recognized, so "tru" is consumed and returns NONE.
            /// </summary>
            TOKEN NextToken {
                get {
                    EatWhitespace();

                    if (json.Peek() == -1) {
                        return TOKEN.NONE;
                    }

                    switch (PeekChar) {
                        case '{':
                            return TOKEN.CURLY_OPEN;
                        case '}':
                            json.Read();
                            return TOKEN.CURLY_CLOSE;
                        case '[':
                            return TOKEN.SQUARED_OPEN;
                        case ']':
                            json.Read();
                            return TOKEN.SQUARED_CLOSE;
                        case ',':
                            json.Read();
                            return TOKEN.COMMA;
                        case '"':
                            return TOKEN.STRING;
                        case ':':
                            return TOKEN.COLON;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                        case '-':
                            return TOKEN.NUMBER;
                    }

                    switch (NextWord) {
                        case "false":
                            return TOKEN.FALSE;
                        case "true":
                            return TOKEN.TRUE;
                        case "null":
                            return TOKEN.NULL;
                    }

                    return TOKEN.NONE;
                }
            }

            enum TOKEN {
                NONE,
                CURLY_OPEN,
                CURLY_CLOSE,
                SQUARED_OPEN,
                SQUARED_CLOSE,
                COLON,
                COMMA,
                STRING,
                NUMBER,
                TRUE,
                FALSE,
                NULL
            }
        }


        public class Serializer {
            /// <summary>
            /// May be a builder passed in by the caller, in which case output is appended after its
            /// existing text.
            /// </summary>
            public StringBuilder builder;
            object obj;
            /// <summary>
            /// Puts each object entry on its own line, indented by depth tabs; arrays stay on one
            /// line.
            /// </summary>
            public bool makeHumanReadable = false;

            int depth = 0;

            public Serializer( object obj, StringBuilder sbuilder = null ) {
                this.obj = obj;

                if(sbuilder == null) {
                    builder = new StringBuilder();
                }
                else {
                    builder = sbuilder;
                }
            }

            /// <summary>
            /// Most elements from the nested iterators are nulls that mark progress. An Exception
            /// element reports a failed enumeration, after which that container writes nothing
            /// more.
            /// </summary>
            public IEnumerable<object> Serialize() {
                DateTime nextYield = SVDateTime.Now.AddMilliseconds( 5 );

                foreach (var o in SerializeValue( obj )) {
                    if (SVDateTime.Now > nextYield || o is Exception) {
                        yield return o;
                        nextYield = SVDateTime.Now.AddMilliseconds( 5 );
                    }
                }
            }

            /// <summary>
            /// IDictionary is tested before IList, so a type implementing both is written as an
            /// object. Numbers and every other type go to SerializeOther.
            /// </summary>
            IEnumerable<object> SerializeValue( object value ) {
                if (value == null) {
                    builder.Append( "null" );
                } else if (value is IDictionary) {
                    foreach (var o in SerializeObject( (IDictionary)value, builder )) {
                        yield return o;
                    }
                } else if (value is IList) {
                    foreach (var o in SerializeArray( value, builder )) {
                        yield return o;
                    }
                } else if (value is string) {
                    SerializeString( (string)value );
                } else if (value is char) {
                    SerializeString( Convert.ToChar( value ).ToStringInvariant() );
                } else if (value is bool) {
                    builder.Append( (bool)value ? "true" : "false" );
                } else {
                    SerializeOther( value );
                }
            }

            // serializes a dictionary
            IEnumerable<object> SerializeObject( IDictionary obj, StringBuilder builder ) {
                bool first = true;

                builder.Append( makeHumanReadable ? "{\n" : "{" );
                depth++;

                IDictionaryEnumerator enumerator = obj.GetEnumerator();

                Exception exception = null;

                // C# does not allow yield return inside a try block that has a catch clause. An
                // exception from MoveNext, such as one from a collection modified during
                // enumeration, is therefore stored and yielded after the try.
                while(true) {
                    exception = null;
                    try {
                        if(!enumerator.MoveNext()) {
                            break;
                        }
                    }
                    catch( Exception ex ) {
                        exception = ex;
                    }

                    if(exception != null) {
                        yield return exception;
                        yield break;
                    }

                    if(!first) {
                        builder.Append( makeHumanReadable ? ",\n" : "," );
                    }

                    if(makeHumanReadable) {
                        Tabs();
                    }

                    // Keys of any type are written as JSON strings of their ToStringInvariant
                    // text.
                    SerializeString( enumerator.Key.ToStringInvariant() );
                    builder.Append( makeHumanReadable ? " : " : ":" );

                    foreach (var o in SerializeValue( enumerator.Value )) {
                        yield return o;
                    }

                    first = false;

                    // Marks one finished entry so Serialize can check its five-millisecond budget.
                    yield return null;
                }

                depth--;
                if (makeHumanReadable) {
                    builder.Append( '\n' );
                    Tabs();
                }

                builder.Append( '}' );
            }

            //for the list types.
            private static Dictionary<Type, MethodInfo> enumeratorDelegates = new Dictionary<Type, MethodInfo>();
            private static object enumeratorDelegatesLock = new object();

            IEnumerable<object> SerializeArray( object anArray, StringBuilder builder ) {
                builder.Append( '[' );

                bool first = true;
                // The per-type MethodInfo cache is static and shared by every Serializer, hence
                // the lock object passed along with it.
                IEnumerator enumerator = Json.GetSafeListEnumerator( anArray, enumeratorDelegates, enumeratorDelegatesLock );

                Exception exception = null;

                while (true) {
                    exception = null;
                    try {
                        if (!enumerator.MoveNext()) {
                            break;
                        }
                    } catch( Exception ex ) {
                        exception = ex;
                    }

                    if (exception != null) {
                        yield return exception;
                        yield break;
                    }

                    if (!first) {
                        builder.Append( ',' );
                    }

                    foreach (var o in SerializeValue( enumerator.Current )) {
                        yield return o;
                    }

                    first = false;

                    yield return null;
                }

                builder.Append( ']' );
            }

            void SerializeString( string str ) {
                builder.Append( '\"' );

                char[] charArray = str.ToCharArray();
                foreach (var c in charArray) {
                    if (c == '"') {
                        builder.Append( "\\\"" );
                    } else if (c == '\\') {
                        builder.Append( "\\\\" );
                    } else if (c == '\b') {
                        builder.Append( "\\b" );
                    } else if (c == '\f') {
                        builder.Append( "\\f" );
                    } else if (c == '\n') {
                        builder.Append( "\\n" );
                    } else if (c == '\r') {
                        builder.Append( "\\r" );
                    } else if (c == '\t') {
                        builder.Append( "\\t" );
                    } else {
                        int codepoint = Convert.ToInt32( c );
                        if ((codepoint >= 32) && (codepoint <= 126)) {
                            builder.Append( c );
                        } else {
                            builder.Append( "\\u" + codepoint.ToString("X").PadLeft(4, '0') );
                        }
                    }
                }

                builder.Append( '\"' );
            }

            /// <summary>
            /// Numeric types are written bare through ToStringInvariant; any other type, such as an
            /// enum, is written as a quoted string of that text.
            /// </summary>
            void SerializeOther( object value ) {
                if (value is float ||
                    value is int ||
                    value is uint ||
                    value is long ||
                    value is double ||
                    value is sbyte ||
                    value is byte ||
                    value is short ||
                    value is ushort ||
                    value is ulong ||
                    value is decimal) {
                    builder.Append( value.ToStringInvariant() );
                } else {
                    SerializeString( value.ToStringInvariant() );
                }
            }

            /// <summary>
            /// Writes one tab per open object level.
            /// </summary>
            private void Tabs() {
                for (int i = 0; i < depth; i++) {
                    builder.Append( '\t' );
                }
            }
        }
    }
}
