/*
 * Values.cs --
 *
 * Stand-in for the script engine's value, list, flag and text helpers (Eagle._Components.Public), written from
 * the add-on's command handlers: only the members they call, each doing the plain work its name and callers
 * show. Not the engine itself.
 */

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Eagle._Attributes;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class Value
    {
        /// <summary>
        /// Only these eight words count as booleans in this stub. A Tcl boolean also takes any
        /// integer, where nonzero is true, and unique prefixes such as "y" or "fa".
        /// </summary>
        private static readonly string[] TrueValues = { "true", "yes", "on", "1" };
        private static readonly string[] FalseValues = { "false", "no", "off", "0" };

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode GetNullableBoolean2(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref bool? value, ref Result error)
        {
            string lower = (text != null) ? text.Trim().ToLowerInvariant() : null;

            if (Array.IndexOf(TrueValues, lower) != -1)
                value = true;
            else if (Array.IndexOf(FalseValues, lower) != -1)
                value = false;
            else
            {
                error = String.Format("expected boolean value but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        public static ReturnCode GetBoolean2(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref bool? value, ref Result error)
        {
            return GetNullableBoolean2(text, flags, cultureInfo, ref value, ref error);
        }

        public static ReturnCode GetBoolean2(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref bool value, ref Result error)
        {
            bool? localValue = null;

            if (GetNullableBoolean2(text, flags, cultureInfo, ref localValue, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            value = (bool)localValue;
            return ReturnCode.Ok;
        }

        public static Result GetBoolean(bool value)
        {
            return value;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode GetWideInteger2(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref long value, ref Result error)
        {
            if (!Int64.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                error = String.Format("expected wide integer but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        public static ReturnCode GetInteger2(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref int value, ref Result error)
        {
            if (!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                error = String.Format("expected integer but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode TryGetUri(string text, UriKind uriKind, CultureInfo cultureInfo, ref Uri uri,
            ref Result error)
        {
            if (!Uri.TryCreate(text, uriKind, out uri))
            {
                error = String.Format("expected uri but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        public static ReturnCode GetUri(string text, UriKind uriKind, CultureInfo cultureInfo, ref Uri uri,
            ref Result error)
        {
            return TryGetUri(text, uriKind, cultureInfo, ref uri, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Reads value flags; the result tells whether the flag asked for is among them.
        /// </summary>
        public static ReturnCode TryParseValueFlags(string text, ValueFlags flag, CultureInfo cultureInfo,
            ref bool value, ref Result error)
        {
            object flags = EnumOps.TryParseFlags(null, typeof(ValueFlags), null, text, cultureInfo, false, false,
                false, ref error);

            if (!(flags is ValueFlags))
                return ReturnCode.Error;

            value = (((ValueFlags)flags & flag) == flag);
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static object GetEnum(object value)
        {
            return value as Enum;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Splits a list, whose length must lie within the bounds given (a negative bound is none).
        /// </summary>
        public static ReturnCode GetStringList(Interpreter interpreter, string text, int minimum, int maximum,
            bool unused, ref StringList list, ref Result error)
        {
            StringList localList = null;

            if (StringList.TryParse(text, ref localList, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            if ((localList.Count < minimum) || ((maximum >= 0) && (localList.Count > maximum)))
            {
                error = String.Format("list must have {0} to {1} elements", minimum, maximum);
                return ReturnCode.Error;
            }

            list = localList;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ValueOps
    {
        public static T GetEnumValue<T>(object value)
        {
            return (T)value;
        }

        public static ReturnCode GetTimeSpan(string text, ValueFlags flags, CultureInfo cultureInfo,
            ref TimeSpan? value, ref Result error)
        {
            TimeSpan localValue;

            if (!TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out localValue))
            {
                error = String.Format("expected time-span but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            value = localValue;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class EnumOps
    {
        /// <summary>
        /// Reads flags: names separated by white space, commas or "|", each of which may start with "+" (add to the
        /// old value) or "-" (take from it); without any sign the new names replace the old value. Returns the
        /// value, or null with the error set.
        /// </summary>
        public static object TryParseFlags(Interpreter interpreter, Type enumType, string oldValue, string newValue,
            CultureInfo cultureInfo, bool unused1, bool unused2, bool noCase, ref Result error)
        {
            ulong value = 0;

            if (!String.IsNullOrEmpty(oldValue) && (TryParse(enumType, oldValue, true, noCase, ref error) == null))
                return null;

            bool relative = false;

            foreach (string name in (newValue ?? String.Empty).Split(
                    new char[] { ' ', ',', '|', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                char sign = name[0];
                string localName = ((sign == '+') || (sign == '-')) ? name.Substring(1) : name;
                object one = TryParse(enumType, localName, true, noCase, ref error);

                if (one == null)
                    return null;

                if ((sign == '+') || (sign == '-'))
                {
                    if (!relative && !String.IsNullOrEmpty(oldValue))
                        value |= Convert.ToUInt64(TryParse(enumType, oldValue, true, noCase, ref error));

                    relative = true;
                }

                if (sign == '-')
                    value &= ~Convert.ToUInt64(one);
                else
                    value |= Convert.ToUInt64(one);
            }

            return Enum.ToObject(enumType, value);
        }

        public static object TryParse(Type enumType, string text, bool allowInteger, bool noCase, ref Result error)
        {
            try
            {
                object value = Enum.Parse(enumType, text.Trim(), noCase);

                if (!allowInteger && Char.IsDigit(text.Trim()[0]))
                    throw new ArgumentException();

                return value;
            }
            catch (Exception)
            {
                error = String.Format("bad {0} value \"{1}\", must be one of: {2}", enumType.Name, text,
                    String.Join(", ", Enum.GetNames(enumType)));

                return null;
            }
        }

        public static bool HasFlags(Enum value, Enum flags, bool all)
        {
            ulong localValue = Convert.ToUInt64(value);
            ulong localFlags = Convert.ToUInt64(flags);

            return all ? ((localValue & localFlags) == localFlags) : ((localValue & localFlags) != 0);
        }

        public static bool IsSet(Enum value, Enum flags, bool all)
        {
            return HasFlags(value, flags, all || (Convert.ToUInt64(flags) == 0));
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class FlagOps
    {
        public static bool HasFlags(Enum value, Enum flags, bool all)
        {
            return EnumOps.HasFlags(value, flags, all);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ObjectOps
    {
        public static object GetEnumMaybe(Interpreter interpreter, Type enumType, object oldValue, string text,
            CultureInfo cultureInfo, bool allowInteger, bool unused, bool noCase, ref Result error)
        {
            return EnumOps.TryParseFlags(interpreter, enumType, (oldValue != null) ? oldValue.ToString() : null, text,
                cultureInfo, allowInteger, unused, noCase, ref error);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ScriptOps
    {
        /// <summary>
        /// Reads an argument as the given type: an enumeration is read as flags; any other type takes the text.
        /// </summary>
        public static object MatchArgument(Interpreter interpreter, Type type, string oldValue, string text,
            CultureInfo cultureInfo, bool allowInteger, bool unused, bool noCase, ref Result error)
        {
            if (type.IsEnum)
                return EnumOps.TryParseFlags(interpreter, type, oldValue, text, cultureInfo, allowInteger, unused,
                    noCase, ref error);

            if (text == null)
                error = "invalid argument";

            return text;
        }

        public static string GetErrorInfo(Interpreter interpreter)
        {
            Result value = null;
            Result error = null;

            interpreter.GetVariableValue2(VariableFlags.None, "errorInfo", ref value, ref error);
            return value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ReferenceOps
    {
        public static object GetValue(object value)
        {
            return value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class TypeOps
    {
        public static PolicyType GetPolicyType(object value)
        {
            return (PolicyType)value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ConversionOps
    {
        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class VersionOps
    {
        /// <summary>
        /// Reads a version range, a list of one or two versions (the lowest and the highest).
        /// </summary>
        public static ReturnCode TryParsePair(string text, CultureInfo cultureInfo, ref Pair<Version> pair,
            ref Result error)
        {
            StringList list = null;

            if (Value.GetStringList(null, text, 1, 2, false, ref list, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            Version minimum;
            Version maximum;

            if (!Version.TryParse(list[0], out minimum) || !Version.TryParse(list[list.Count - 1], out maximum))
            {
                error = String.Format("expected version range but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            pair = new Pair<Version>(minimum, maximum);
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class StringOps
    {
        public static readonly StringComparison SystemStringComparisonType = StringComparison.Ordinal;

        public static bool Equals(string left, string right, StringComparison comparisonType)
        {
            return String.Equals(left, right, comparisonType);
        }

        public static bool IsNeutral(string value)
        {
            return String.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Matches text against a pattern where "*" stands for any text and "?" for any character.
        /// </summary>
        public static bool Match(string text, string pattern)
        {
            return Regex.IsMatch(text ?? String.Empty, "^" + Regex.Escape(pattern ?? String.Empty).Replace(
                "\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.Singleline);
        }

        /// <summary>
        /// Only "*" and "?" are wildcards here. Tcl-style matching also reads "[...]" as a set of
        /// characters and a backslash as an escape for the next character, so patterns that use
        /// either match differently in this stub.
        /// </summary>
        public static bool MatchTcl(string text, string pattern)
        {
            return Match(text, pattern);
        }

        public static Guid? ParseGuid(CultureInfo cultureInfo, string text, ref Result error)
        {
            Guid value;

            if (Guid.TryParse(text, out value))
                return value;

            error = String.Format("expected guid but got \"{0}\"", text);
            return null;
        }

        /// <summary>
        /// Re-encodes text read as UTF-8 into the given encoding.
        /// </summary>
        public static void Convert(Encoding encoding, ref byte[] bytes)
        {
            if ((encoding != null) && (bytes != null))
                bytes = encoding.GetBytes(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// Checks that an issuer names the given host; the issuer is returned in the host's spelling.
        /// </summary>
        public static ReturnCode VerifyHost(string host, string issuer, ref string verifiedIssuer, ref Result error)
        {
            if (!String.Equals(host, issuer, StringComparison.OrdinalIgnoreCase))
            {
                error = String.Format("issuer \"{0}\" does not match host \"{1}\"", issuer, host);
                return ReturnCode.Error;
            }

            verifiedIssuer = host;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class Glob
    {
        public static bool Match(Interpreter interpreter, string text, int textIndex, string pattern,
            int patternIndex, bool noCase)
        {
            text = text.Substring(textIndex);
            pattern = pattern.Substring(patternIndex);

            return noCase ? StringOps.Match(text.ToLowerInvariant(), pattern.ToLowerInvariant()) :
                StringOps.Match(text, pattern);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class SharedStringOps
    {
        /// <summary>
        /// No seal text is set in this stand-in.
        /// </summary>
        public static readonly string Seal = null;

        public static string QuoteTcl(object value)
        {
            return StringList.FormatElement((value != null) ? value.ToString() : null);
        }

        public static string QuoteBuilderTcl(StringBuilder builder)
        {
            return QuoteTcl(builder);
        }

        /// <summary>
        /// This stand-in creates no restricted (safe) interpreters.
        /// </summary>
        public static bool IsRestrictedInterpreter(Interpreter interpreter)
        {
            return false;
        }

        /// <summary>
        /// A certificate name is a simple name: letters, digits, ".", "-" and "_".
        /// </summary>
        public static bool VerifyCertificateName(string name, bool unused1, bool unused2, ref Result error)
        {
            if (!Regex.IsMatch(name ?? String.Empty, "^[A-Za-z0-9._-]+$"))
            {
                error = String.Format("invalid certificate name \"{0}\"", name);
                return false;
            }

            return true;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ResultOps
    {
        public static Result FromException(Exception e) { return e; }
        public static Result Error(string message) { return message; }
        public static Result Success(TimeSpan value) { return value.ToString(); }

        public static string FormatList(ReturnCode code, Result result)
        {
            return StringList.MakeList(code, result);
        }

        public static string FormatList(ReturnCode code1, Result result1, ReturnCode code2, Result result2)
        {
            return StringList.MakeList(code1, result1, code2, result2);
        }

        public static Result SetErrorAndCode(string message, ReturnCode code, object unused)
        {
            return message;
        }

        public static void SetErrorCodeOnly(Result result, int errorCode)
        {
            // do nothing: nothing here reads a result's error code.
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ListOps
    {
        public static ArgumentList GetOrCopyOrNewList(ArgumentList arguments, int startIndex)
        {
            ArgumentList list = new ArgumentList();

            for (int index = startIndex; (arguments != null) && (index < arguments.Count); index++)
                list.Add(arguments[index]);

            return list;
        }

        public static ReturnCode FixupIList(IList list, ref Result error)
        {
            if (list == null)
            {
                error = "invalid list";
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        /// <summary>
        /// Takes the trailing separators off every element from the index on.
        /// </summary>
        public static void TrimToEndAll(IList list, int startIndex, string separator)
        {
            for (int index = startIndex; index < list.Count; index++)
            {
                string value = list[index] as string ?? ((list[index] != null) ? list[index].ToString() : null);

                while ((value != null) && value.EndsWith(separator, StringComparison.Ordinal))
                    value = value.Substring(0, value.Length - separator.Length);

                list[index] = (Argument)value;
            }
        }

        public static string CreateList(object unused, IList list)
        {
            StringList localList = new StringList();

            foreach (object value in list)
                localList.Add((value != null) ? value.ToString() : null);

            return localList.ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ArgumentOps
    {
        /// <summary>
        /// Completes a sub-command name: the exact name, else the one name it is a prefix of.
        /// </summary>
        public static ReturnCode GetEnsembleDictionarySubCommandAndValidate(Interpreter interpreter,
            EnsembleDictionary subCommands, object unused1, bool strict, object unused2, ref string subCommand,
            ref Result error)
        {
            if ((subCommands != null) && (subCommand != null))
            {
                if (subCommands.ContainsKey(subCommand))
                    return ReturnCode.Ok;

                List<string> names = new List<string>();

                foreach (string name in subCommands.Keys)
                    if (name.StartsWith(subCommand, StringComparison.Ordinal))
                        names.Add(name);

                if (names.Count == 1)
                {
                    subCommand = names[0];
                    return ReturnCode.Ok;
                }
            }

            List<string> all = (subCommands != null) ? new List<string>(subCommands.Keys) : new List<string>();

            all.Sort(StringComparer.Ordinal);

            error = String.Format("bad option \"{0}\": must be {1}", subCommand, String.Join(", ", all.ToArray()));
            return ReturnCode.Error;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class Vars
    {
        public static class Core { public const string License = "license"; }

        public static class Fields
        {
            public const string SkipLicense = "skipLicense";
            public const string LicenseType = "licenseType";
        }

        public static class Options { public const string StorageType = "storageType"; }

        public static class Argument
        {
            /// <summary>
            /// Commands of this stand-in take no options before their arguments, so every word counts.
            /// </summary>
            public static int GetCountWithoutOptions(ArgumentList arguments)
            {
                return arguments.Count;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class Variable
    {
        public static string GlobalVariableName(string name, string element)
        {
            return String.Format("::{0}({1})", name, element);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class VariableOps
    {
        /// <summary>
        /// The name of a per-policy variable: the format is given the policy type.
        /// </summary>
        public static string BuildName(PolicyType policyType, string format)
        {
            return String.Format(format, policyType);
        }

        public static string GenericNotFoundError(string what, string name, bool unused1, bool unused2,
            bool unused3, bool unused4)
        {
            return String.Format("can't read \"{0}\": no such {1}", name, what);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class Characters { public const string GenericName = "*"; }
    public static class Count { public const int Invalid = -1; }
    public static class Length { public const int Invalid = -1; }
    public static class Limits { public const int Unlimited = 0; }
    public static class FeatureName { public const string Policy = "policy"; }
}
