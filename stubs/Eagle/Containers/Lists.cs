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

        public ArgumentList(IEnumerable<string> values)
        {
            foreach (string value in values)
                Add(value);
        }

        ///////////////////////////////////////////////////////////////////////

        public override string ToString()
        {
            StringList list = new StringList();

            foreach (Argument argument in this)
                list.Add(argument);

            return list.ToString();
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
}
