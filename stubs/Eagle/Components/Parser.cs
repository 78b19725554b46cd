/*
 * Parser.cs --
 *
 * Part of the script engine stand-in (see Interpreter.cs): the plain script syntax. Commands end at a newline or
 * ";", words are split at white space, "{...}" groups a word literally, "\"...\"" groups it with substitution,
 * and "$name", "${name}", "[script]" and backslash escapes are substituted. A "#" at the start of a command starts
 * a comment.
 */

using System;
using System.Text;
using Eagle._Components.Public;
using Eagle._Containers.Public;

namespace Eagle._Components.Private
{
    internal static class Parser
    {
        #region Script Evaluation
        public static ReturnCode Evaluate(
            Interpreter interpreter,
            string text,
            ref int index,
            bool nested,
            ref Result result
            )
        {
            Result localResult = String.Empty;

            while (true)
            {
                while ((index < text.Length) && (Char.IsWhiteSpace(text[index]) || (text[index] == ';')))
                    index++;

                if (index >= text.Length)
                {
                    if (nested)
                    {
                        result = "missing close-bracket";
                        return ReturnCode.Error;
                    }

                    break;
                }

                if (nested && (text[index] == ']'))
                {
                    index++;
                    break;
                }

                if (text[index] == '#')
                {
                    // A comment ends at the first newline, even after a backslash. In Tcl syntax,
                    // a backslash-newline continues the comment onto the next line.
                    while ((index < text.Length) && (text[index] != '\n'))
                        index++;

                    continue;
                }

                ArgumentList arguments = new ArgumentList();
                ReturnCode code = ParseWords(interpreter, text, ref index, nested, arguments, ref localResult);

                if ((code == ReturnCode.Ok) && (arguments.Count > 0))
                    code = interpreter.Execute(arguments, ref localResult);

                if (code != ReturnCode.Ok)
                {
                    result = localResult;
                    return code;
                }
            }

            result = localResult;
            return ReturnCode.Ok;
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Words
        private static bool IsWordEnd(string text, int index, bool nested)
        {
            if (index >= text.Length)
                return true;

            char character = text[index];

            return Char.IsWhiteSpace(character) || (character == ';') || (nested && (character == ']'));
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Reads the words of one command, up to (not past) its end.
        /// </summary>
        private static ReturnCode ParseWords(
            Interpreter interpreter,
            string text,
            ref int index,
            bool nested,
            ArgumentList arguments,
            ref Result error
            )
        {
            while (true)
            {
                while ((index < text.Length) && ((text[index] == ' ') || (text[index] == '\t') || (text[index] == '\r') ||
                        ((text[index] == '\\') && (index + 1 < text.Length) && (text[index + 1] == '\n'))))
                {
                    index += (text[index] == '\\') ? 2 : 1;
                }

                if ((index >= text.Length) || (text[index] == '\n') || (text[index] == ';') || (nested && (text[index] == ']')))
                {
                    return ReturnCode.Ok;
                }

                StringBuilder word = new StringBuilder();
                char first = text[index];

                if (first == '{')
                {
                    int depth = 1;
                    int end = index + 1;

                    for (; end < text.Length; end++)
                    {
                        if (text[end] == '\\')
                            end++;
                        else if (text[end] == '{')
                            depth++;
                        else if ((text[end] == '}') && (--depth == 0))
                            break;
                    }

                    if (end >= text.Length)
                    {
                        error = "missing close-brace";
                        return ReturnCode.Error;
                    }

                    // Braced text is kept verbatim here, backslash-newlines included. Tcl syntax
                    // replaces a backslash-newline with a space even inside braces.
                    word.Append(text, index + 1, end - index - 1);
                    index = end + 1;
                }
                else if (first == '"')
                {
                    index++;

                    while (true)
                    {
                        if (index >= text.Length)
                        {
                            error = "missing \"";
                            return ReturnCode.Error;
                        }

                        if (text[index] == '"')
                        {
                            index++;
                            break;
                        }

                        if (Substitute(interpreter, text, ref index, word, ref error) != ReturnCode.Ok)
                            return ReturnCode.Error;
                    }
                }
                else
                {
                    while (!IsWordEnd(text, index, nested))
                    {
                        if (Substitute(interpreter, text, ref index, word, ref error) != ReturnCode.Ok)
                            return ReturnCode.Error;
                    }
                }

                if (((first == '{') || (first == '"')) && !IsWordEnd(text, index, nested))
                {
                    error = (first == '{') ? "extra characters after close-brace" : "extra characters after close-quote";
                    return ReturnCode.Error;
                }

                arguments.Add(word.ToString());
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Appends the character at index to the word, or what it starts: a backslash escape, a variable value or
        /// the result of a nested script.
        /// </summary>
        private static ReturnCode Substitute(
            Interpreter interpreter,
            string text,
            ref int index,
            StringBuilder word,
            ref Result error
            )
        {
            char character = text[index];

            if ((character == '\\') && (index + 1 < text.Length))
            {
                char next = text[index + 1];

                index += 2;
                // Only \n, \t, \r and backslash-newline are translated; any other escape gives its
                // next character, so "\x41" reads as "x41". Tcl syntax decodes hex, Unicode and
                // octal escapes, and its backslash-newline also swallows the next line's leading
                // white space, which stays here.
                word.Append((next == 'n') ? '\n' : (next == 't') ? '\t' : (next == 'r') ? '\r' : (next == '\n') ? ' ' : next);
                return ReturnCode.Ok;
            }

            if (character == '[')
            {
                Result result = null;

                index++;

                if (Evaluate(interpreter, text, ref index, true, ref result) != ReturnCode.Ok)
                {
                    error = result;
                    return ReturnCode.Error;
                }

                word.Append((string)result);
                return ReturnCode.Ok;
            }

            if (character == '$')
            {
                int start = index + 1;
                int end = start;
                string name;

                if ((start < text.Length) && (text[start] == '{'))
                {
                    end = text.IndexOf('}', start);

                    if (end == -1)
                    {
                        error = "missing close-brace for variable name";
                        return ReturnCode.Error;
                    }

                    name = text.Substring(start + 1, end - start - 1);
                    end++;
                }
                else
                {
                    while ((end < text.Length) && (Char.IsLetterOrDigit(text[end]) || (text[end] == '_') || (text[end] == ':')))
                        end++;

                    if ((end < text.Length) && (end > start) && (text[end] == '('))
                    {
                        int close = text.IndexOf(')', end);

                        if (close != -1)
                            end = close + 1;
                    }

                    name = text.Substring(start, end - start);
                }

                if (name.Length > 0)
                {
                    Result value = null;

                    if (interpreter.GetVariableValue(VariableFlags.None, name, ref value, ref error) != ReturnCode.Ok)
                        return ReturnCode.Error;

                    word.Append((string)value);
                    index = end;
                    return ReturnCode.Ok;
                }
            }

            word.Append(character);
            index++;
            return ReturnCode.Ok;
        }
        #endregion
    }
}
