/*
 * Lists.cs --
 *
 * Stand-in for the script engine's containers (Eagle._Containers.Public), written from the add-on's use of them:
 * plain .NET collections, and string lists that format as script lists. Not the engine itself.
 */

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Eagle._Components.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Containers.Public
{
    /// <summary>
    /// The words of a command; the first one is the command name.
    /// </summary>
    public sealed class ArgumentList : List<Argument>
    {
        public ArgumentList()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public override string ToString()
        {
            StringList list = new StringList();

            foreach (Argument argument in this)
                list.Add(argument);

            return list.ToString();
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The word at an index, or null past the end.
        /// </summary>
        public string GetString(int index)
        {
            return ((index >= 0) && (index < Count)) ? (string)this[index] : null;
        }

        public string GetStringFromIndex(int index) { return GetString(index); }

        public Argument GetOrDefault(int index, bool ofValidEarly)
        {
            return ((index >= 0) && (index < Count)) ? this[index] : null;
        }

        public static string GetStringRepresentation(ArgumentList arguments, int index)
        {
            return (arguments != null) ? arguments.GetString(index) : null;
        }

        public static System.Collections.IList GetRange(ArgumentList arguments, int index, int count)
        {
            ArgumentList list = new ArgumentList();

            list.AddRange(arguments.GetRange(index, count));
            return list;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class StringList : List<string>, IStringList
    {
        public StringList()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public StringList(IEnumerable<string> collection)
            : base(collection)
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Formats each value in the invariant culture and joins them as one list.
        /// </summary>
        public static string MakeList(params object[] values)
        {
            StringList list = new StringList();

            if (values != null)
            {
                foreach (object value in values)
                {
                    IFormattable formattable = value as IFormattable;

                    list.Add((formattable != null) ?
                        formattable.ToString(null, CultureInfo.InvariantCulture) :
                        (value != null) ? value.ToString() : null);
                }
            }

            return list.ToString();
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Quotes one element so that parsing the list gives it back: braces where they balance, else a backslash
        /// before each special character.
        /// </summary>
        internal static string FormatElement(string value)
        {
            if (String.IsNullOrEmpty(value))
                return "{}";

            const string special = "{}[]$\";\\";
            bool plain = (value[0] != '#');
            bool braces = !value.EndsWith("\\", StringComparison.Ordinal);
            int depth = 0;

            foreach (char character in value)
            {
                if (Char.IsWhiteSpace(character) || (special.IndexOf(character) != -1))
                    plain = false;

                if (character == '{')
                    depth++;
                else if ((character == '}') && (--depth < 0))
                    braces = false;
            }

            if (plain)
                return value;

            if (braces && (depth == 0))
                return "{" + value + "}";

            StringBuilder builder = new StringBuilder();

            foreach (char character in value)
            {
                if (character == '\n')
                    builder.Append("\\n");
                else if (character == '\r')
                    builder.Append("\\r");
                else if (character == '\t')
                    builder.Append("\\t");
                else if (Char.IsWhiteSpace(character) || (special.IndexOf(character) != -1))
                    builder.Append('\\').Append(character);
                else
                    builder.Append(character);
            }

            return builder.ToString();
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The platform this runs on.
        /// </summary>
        public static string Platform
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        ///////////////////////////////////////////////////////////////////////

        public static string MaybeFormat(object value)
        {
            return (value != null) ? value.ToString() : null;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ParseBoolean(string text, ValueFlags flags, CultureInfo cultureInfo, ref bool value,
            ref Result error)
        {
            return Value.GetBoolean2(text, flags, cultureInfo, ref value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Splits a list: elements are separated by white space; braces group an element literally, quotes group
        /// it, and a backslash escapes the next character.
        /// </summary>
        public static ReturnCode TryParse(string text, ref StringList list, ref Result error)
        {
            StringList localList = new StringList();
            int index = 0;

            text = text ?? String.Empty;

            while (true)
            {
                while ((index < text.Length) && Char.IsWhiteSpace(text[index]))
                    index++;

                if (index >= text.Length)
                    break;

                StringBuilder element = new StringBuilder();

                if (text[index] == '{')
                {
                    int depth = 0;
                    int start = index + 1;

                    for (; index < text.Length; index++)
                    {
                        if (text[index] == '\\')
                            index++;
                        else if (text[index] == '{')
                            depth++;
                        else if ((text[index] == '}') && (--depth == 0))
                            break;
                    }

                    if (index >= text.Length)
                    {
                        error = "unmatched open brace in list";
                        return ReturnCode.Error;
                    }

                    element.Append(text, start, index - start);
                    index++;
                }
                else
                {
                    bool quoted = (text[index] == '"');

                    if (quoted)
                        index++;

                    while ((index < text.Length) && (quoted ? (text[index] != '"') : !Char.IsWhiteSpace(text[index])))
                    {
                        if ((text[index] == '\\') && (index + 1 < text.Length))
                            index++;

                        element.Append(text[index++]);
                    }

                    if (quoted && (index++ >= text.Length))
                    {
                        error = "unmatched open quote in list";
                        return ReturnCode.Error;
                    }
                }

                localList.Add(element.ToString());
            }

            list = localList;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            foreach (string element in this)
            {
                if (builder.Length > 0)
                    builder.Append(' ');

                builder.Append(FormatElement(element));
            }

            return builder.ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Name and value pairs; as a list, each pair is a list of two elements.
    /// </summary>
    public sealed class StringPairList : List<Pair<string>>, IStringList
    {
        public StringPairList()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public StringPairList(IEnumerable<Pair<string>> collection)
            : base(collection)
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public void Add(string name, string value)
        {
            Add(new Pair<string>(name, value));
        }

        ///////////////////////////////////////////////////////////////////////

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            foreach (Pair<string> pair in this)
            {
                yield return (pair != null) ?
                    new StringList(new string[] { pair.X, pair.Y }).ToString() : null;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public override string ToString()
        {
            return new StringList(this).ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class ResultList : List<Result>
    {
        public override string ToString()
        {
            StringList list = new StringList();

            foreach (Result result in this)
                list.Add(result);

            return list.ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class LongList : List<long>
    {
        public override string ToString()
        {
            StringList list = new StringList();

            foreach (long value in this)
                list.Add(value.ToString(CultureInfo.InvariantCulture));

            return list.ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class ByteList : List<byte>
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class StringDictionary : Dictionary<string, string>
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class ObjectDictionary : Dictionary<string, object>
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class UriDictionary<T> : Dictionary<Uri, T>
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The sub-commands of an ensemble command, by name.
    /// </summary>
    public sealed class EnsembleDictionary : Dictionary<string, ISubCommand>
    {
        public EnsembleDictionary()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public EnsembleDictionary(IEnumerable<string> names)
        {
            if (names != null)
                foreach (string name in names)
                    this[name] = null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class InterpreterObjectDictionary : Dictionary<string, object>
    {
        // do nothing.
    }
}
